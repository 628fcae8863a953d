/*
 * Lists the dialog kinds; LOCATION is the only value.
 */
namespace SybeDex.Common
{
public enum DialogType
{
    LOCATION
}
}
