// Stand-in for namespaces the app only imports (Android.Renderscripts, Android.Preferences); one placeholder type each so the namespaces exist.
namespace Android.Renderscripts
{
    public class RenderScript : Java.Lang.Object
    {
    }
}

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
    }
}
