/*
 * Lists seven news item kinds, with Unknown as the last.
 */
namespace SybeDex.BL
{
    public enum NewsItemType
    {
        Twitter,
        Match,
        Rss,
        MediaPhoto,
        MediaVideo,
        Facebook,
        Unknown
    }
}
