/*
 * Declares four competition kinds, with Onbekend as the last value.
 */
using SybeDex.BL;
using SybeDex.DAL;

namespace SybeDex
{
    public enum CompetitieType
    {
        Regulier,
        Beker,
        Vriendschappelijk,
        Onbekend
    }
}
