/*
 * Numbers the media kinds 0 to 2, with Alles apart at 99.
 */
namespace SybeDex
{
    public enum MediaType
    {
        Afbeelding = 0,
        Video = 1,
        Verslag = 2,
        Alles = 99
    }
}
