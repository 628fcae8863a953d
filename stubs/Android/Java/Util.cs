// Stand-in for Java.Util.Date (Xamarin.Android's Java peer type).
namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        internal readonly System.DateTime Value = System.DateTime.Now;
    }
}
