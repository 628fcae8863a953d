using Android.OS;
using Android.Views;
using SybeDex.Droid.Common;
using SybeDex.Droid.Screens.Base;

namespace SybeDex
{
    /// <summary>
    /// Lets a tab strip ask for its own view for each tab position.
    /// </summary>
    public interface ICustomTabProvider
    {
        View GetCustomTabView(ViewGroup parent, int position);
    }

    public interface IOnTabReselectedListener
    {
        void OnTabReselected(int position);
    }
}
