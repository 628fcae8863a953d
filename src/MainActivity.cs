/*
 * Defines two tab callback interfaces and the main activity. OnCreate builds the left menu from
 * DataManager's items plus a fixed club-overview entry, wires the menu and page-list clicks, and
 * shows the home fragment. A menu click closes the menu. It then runs the item's own Action, or
 * dispatches on its ScreenType to a fragment, another activity, a page list, or a share or mail
 * chooser. Fragments replace one another in a single container, and ShowFragment hides any page
 * list left over from a page overview.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Common;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Club;
using SybeDex.Droid.Screens.Fragments;
using SybeDex.Droid.Screens.Teams;

namespace SybeDex
{
    /// <summary>
    /// Lets a tab strip ask for a custom view for the tab at a given position.
    /// </summary>
    public interface ICustomTabProvider
    {
        View GetCustomTabView(ViewGroup parent, int position);
    }

    public interface IOnTabReselectedListener
    {
        void OnTabReselected(int position);
    }

    /// <summary>
    /// Main screen: the favourites panel of ToggleFavoritesActivity on the right, and on the left
    /// the menu, whose items open a fragment in the container or another screen. Home is shown
    /// first.
    /// </summary>
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : ToggleFavoritesActivity
    {
        /// <summary>
        /// Select marks the current menu item; ShowFragment and ShowPages both call it.
        /// </summary>
        private MenuAdapter menuAdapter;
        private RelativeLayout leftMenu;
        private ListView pageList;
        /// <summary>
        /// Stays null until ShowPages sets it, and ShowPages is also the call that makes pageList
        /// visible.
        /// </summary>
        private DefaultAdapter pageAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Main);
            Init(FindViewById(Resource.Id.mainRoot));

            // Init hides the left button; on this screen it opens and closes the menu.
            leftMenu = FindViewById<RelativeLayout>(Resource.Id.leftMenu);
            var leftMenuButton = FindViewById<RelativeLayout>(Resource.Id.leftMenuButton);
            leftMenuButton.Visibility = ViewStates.Visible;
            leftMenuButton.Clickable = true;
            // Each tap toggles the menu: visible hides it, and anything else shows it.
            leftMenuButton.Click += (sender, e) => ShowLeftMenu(leftMenu.Visibility != ViewStates.Visible);

            pageList = FindViewById<ListView>(Resource.Id.pageList);
            // Each page's Action, bound in ShowPages, opens that page's HTML.
            pageList.ItemClick += (sender, e) => pageAdapter[e.Position].Action();

            // The club overview has no ScreenType, so it is a fixed entry of this screen.
            var menuItems = DataManager.GetMenuItems();
            // Because this entry has an Action, OnMenuItemClick runs it before the type switch.
            menuItems.Add(new MenuItem { Titel = "Cluboverzicht", Action = () => StartActivity(new Intent(this, typeof(ClubScreen))) });
            menuAdapter = new MenuAdapter(this, menuItems);
            var menuList = FindViewById<ListView>(Resource.Id.menuList);
            menuList.Adapter = menuAdapter;
            menuList.ItemClick += OnMenuItemClick;

            // Marks the first HOME item as selected; if there is none, FindIndex gives -1 and that
            // value is passed on.
            ShowFragment(new HomeFragment(), menuItems.FindIndex(item => item.Type == ScreenType.HOME));
        }

        private void ShowLeftMenu(bool show)
        {
            leftMenu.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OnMenuItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = menuAdapter[e.Position];
            ShowLeftMenu(false);

            // Items carrying an Action skip the type dispatch completely.
            if (item.Action != null)
            {
                item.Action();
                return;
            }

            // TEAMS opens another activity and leaves the selection unchanged. Types not listed
            // here only close the menu.
            switch (item.Type)
            {
                case ScreenType.HOME:
                    ShowFragment(new HomeFragment(), e.Position);
                    break;
                case ScreenType.FEED:
                    ShowFeed(false, e.Position);
                    break;
                case ScreenType.MEDIA:
                    ShowFeed(true, e.Position);
                    break;
                case ScreenType.TEAMS:
                    StartActivity(new Intent(this, typeof(TeamsScreen)));
                    break;
                case ScreenType.HTMLPAGINA:
                case ScreenType.ABOUTCLUB:
                case ScreenType.FAQ:
                    // Only the first page is shown; an item with no pages shows empty HTML.
                    var pagina = item.Paginas.FirstOrDefault();
                    ShowHtml(pagina != null ? pagina.Html : "", e.Position);
                    break;
                case ScreenType.PAGINAOVERZICHT:
                    ShowPages(item, e.Position);
                    break;
                case ScreenType.DELEN:
                    ShareApp();
                    break;
                case ScreenType.MELDPROBLEEM:
                    ReportProblem(item.Titel);
                    break;
            }
        }

        /// <summary>
        /// Replaces the fragment in the container and marks the menu item at position.
        /// </summary>
        private void ShowFragment(Fragment fragment, int position)
        {
            menuAdapter.Select(position);
            // Hides a page list from an earlier PAGINAOVERZICHT, which would otherwise stay over
            // the new fragment.
            pageList.Visibility = ViewStates.Gone;
            FragmentManager.BeginTransaction().Replace(Resource.Id.fragmentContainer, fragment).Commit();
        }

        /// <summary>
        /// One FeedFragment class serves both entries; the "media" flag in its arguments tells them
        /// apart.
        /// </summary>
        private void ShowFeed(bool media, int position)
        {
            var bundle = new Bundle();
            bundle.PutBoolean("media", media);
            var fragment = new FeedFragment();
            fragment.Arguments = bundle;
            ShowFragment(fragment, position);
        }

        private void ShowHtml(string html, int position)
        {
            var bundle = new Bundle();
            bundle.PutString("html", html);
            var fragment = new HtmlFragment();
            fragment.Arguments = bundle;
            ShowFragment(fragment, position);
        }

        /// <summary>
        /// Lists the pages of the menu item over the container; a tapped page opens in HtmlFragment.
        /// </summary>
        private void ShowPages(MenuItem item, int position)
        {
            var pages = new List<DefaultItem>();
            foreach (var pagina in item.Paginas)
            {
                // Each loop pass has its own pagina variable, so every Action opens its own page
                // and keeps the menu item at position selected.
                pages.Add(new DefaultItem { Title = pagina.Naam, Action = () => ShowHtml(pagina.Html, position) });
            }
            pageAdapter = new DefaultAdapter(this, pages);
            pageList.Adapter = pageAdapter;
            // The current fragment stays underneath; only the list becomes visible.
            menuAdapter.Select(position);
            pageList.Visibility = ViewStates.Visible;
        }

        private void ShareApp()
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraSubject, AppData.Config.ShareMailTitle);
            intent.PutExtra(Intent.ExtraText, AppData.Config.ShareMail);
            // The chooser uses the share subject as its title as well.
            StartActivity(Intent.CreateChooser(intent, AppData.Config.ShareMailTitle));
        }

        /// <summary>
        /// Opens a mail with the device data and app version, for the user to describe the problem.
        /// </summary>
        private void ReportProblem(string title)
        {
            var intent = new Intent(Intent.ActionSend);
            // The message/rfc822 type makes the chooser offer mail apps.
            intent.SetType("message/rfc822");
            intent.PutExtra(Intent.ExtraSubject, title);
            // Two leading newlines leave empty space at the top of the body, with the device data
            // and version name below it.
            intent.PutExtra(Intent.ExtraText, "\n\n" + AppUtils.GetDeviceData() + " versie : " + AppUtils.GetAppVersionName(this));
            StartActivity(Intent.CreateChooser(intent, title));
        }
    }
}
