/*
 * Lists the two match states: Result and Program.
 */
namespace SybeDex
{
    public enum MatchState
    {
        Result,
        Program
    }
}
