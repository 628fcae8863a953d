/*
 * Fixes the values at 0, 1 and 3, which int casts yield.
 */
namespace SybeDex
{
    public enum MatchResult
    {
        Verloren = 0,
        Gelijk = 1,
        Winst = 3
    }
}
