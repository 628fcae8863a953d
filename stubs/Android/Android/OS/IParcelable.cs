// Stand-in for Android.OS.IParcelable (marker only; nothing is parcelled headless).
namespace Android.OS
{
    public interface IParcelable
    {
    }
}
