/*
 * Lists the two device platforms: iOS and Android.
 */
namespace SybeDex
{
    public enum DeviceType
    {
        iOS,
        Android
    }
}
