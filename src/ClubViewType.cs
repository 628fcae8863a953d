/*
 * Lists four club view kinds, from Overzicht to Uitslagen.
 */
namespace SybeDex
{
    public enum ClubViewType
    {
        Overzicht,
        Afgelastingen,
        Programma,
        Uitslagen
    }
}
