/*
 * Lists four element kinds: First, Normal, Last and FirstLast.
 */
namespace SybeDex
{
    public enum ElementType
    {
        First,
        Normal,
        Last,
        FirstLast
    }
}
