/*
 * Lists the two banner kinds: Mobile and MobileSplash.
 */
namespace SybeDex
{
    public enum BannerType
    {
        Mobile,
        MobileSplash
    }
}
