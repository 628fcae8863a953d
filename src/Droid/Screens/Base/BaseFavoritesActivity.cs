/*
 * Builds a favorites screen inside a slide-out right panel: a two-tab pager of favorite matches,
 * an add menu listing teams whose rows toggle a favorite when tapped, and an HTML banner.
 * ToggleFavoritesActivity.Init wires its own buttons and touch strip, then calls InitFavorites and
 * then LoadBanner. The panel opens from a button or by dragging the strip, which shifts mainLayout
 * left by the panel width. Panel geometry is measured on the first window focus, and both opening
 * the panel and closing the add menu refresh the pager so that favorite changes show.
 */
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using SybeDex.BL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Adapters.Favorites;
using SybeDex.Droid.Library;
using SybeDex.Droid.Screens.Favorites;
using SybeDex.DAL;
using Lsjwzh.Widget.MaterialLoadingProgressBar;

namespace SybeDex.Droid.Screens.Base {
    /// <summary>
    /// Holds the favorites widgets and expects InitFavorites to be called with a view containing
    /// all the ids it looks up before any other member is used.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class BaseFavoritesActivity : BaseActivity {
        private FavoPagerAdapter favoPagerAdapter;
        private ViewPager favoPager;
        private PagerSlidingTabStrip favoIndicator;
        private RelativeLayout addMenuButton;
        private ImageView addMenuIcon;
        private bool isAddMenuOut = false;
        private RotateAnimation anim = null;
        private LinearLayout favoMenu;
        private TextView addFavoTitle;
        private ListView addFavoList;
        private List<FavoTabItem> favoTabItems;
        private List<Team> addFavoItems;
        private CircleProgressBar addFavoLoader;
        private WebView banner;
        private LinearLayout bannerHolder;

        /// <summary>
        /// Hides bannerHolder when banners are disabled or GetBanner returns no request. Otherwise
        /// it leaves the holder as it is and hands the HTML to ShowBanner on success.
        /// </summary>
        public void LoadBanner(bool bannerEnabled = true) {
            if (bannerEnabled) {
                var result = AppData.GetBanner(BannerType.Mobile, DeviceType.Android);
                if (result != null) {
                    // The WebView must be used on the UI thread, so ShowBanner is posted there
                    // rather than run inside the callback.
                    result.OnSuccess((data) => {
                        RunOnUiThread(() => {
                            RunOnUiThread(() => ShowBanner(data));
                        });
                    });
                } else {
                    RunOnUiThread(() => {
                        bannerHolder.Visibility = ViewStates.Gone;
                    });
                }
            } else {
                RunOnUiThread(() => {
                    bannerHolder.Visibility = ViewStates.Gone;
                });
            }
        }

        /// <summary>
        /// Loads the banner markup from the string itself rather than from a URL, as text/html in
        /// UTF-8.
        /// </summary>
        private void ShowBanner(string html) {
            banner.LoadDataWithBaseURL(null, html, "text/html", "utf-8", null);
        }

        /// <summary>
        /// Finds and styles every favorites widget, then builds the pager and starts the team load.
        /// SetFavorites needs favoPager and favoIndicator, and SetTeams needs addFavoList and
        /// addFavoLoader, so both calls must stay after those lookups.
        /// </summary>
        public void InitFavorites(View view) {
            addMenuButton = view.FindViewById<RelativeLayout>(Resource.Id.addMenuButton);
            addMenuIcon = view.FindViewById<ImageView>(Resource.Id.addMenuIcon);
            addMenuButton.Click += ToggleAddMenu;

            var title = view.FindViewById<TextView>(Resource.Id.subTitle);
            title.Text = "favorieten_title".Translate().ToUpper();
            title.SetTypeface(App.Bold, TypefaceStyle.Normal);

            favoPager = view.FindViewById<ViewPager>(Resource.Id.favoPager);
            favoIndicator = view.FindViewById<PagerSlidingTabStrip>(Resource.Id.favoIndicator);
            favoIndicator.SetBackgroundColor(Color.ParseColor("#000000"));
            favoIndicator.TabTextSize = AppUtils.DpToPx(10);
            favoIndicator.IndicatorColor = (int) Color.ParseColor(App.Color);
            favoIndicator.ShouldExpand = true;
            favoIndicator.SetTypeface(App.Bold, TypefaceStyle.Normal);

            favoMenu = view.FindViewById<LinearLayout>(Resource.Id.favoAddMenu);
            addFavoList = view.FindViewById<ListView>(Resource.Id.addFavoList);
            addFavoLoader = view.FindViewById<CircleProgressBar>(Resource.Id.addFavoLoader);
            // The loader cycles through these five colors, starting with the app color.
            addFavoLoader.SetColorSchemeColors(new int[] {(int) Color.ParseColor(App.Color), (int) AppUtils.GetColor(Resource.Color.red_primary), (int) AppUtils.GetColor(Resource.Color.green_primary), (int) AppUtils.GetColor(Resource.Color.teamitem_divider_color), (int) AppUtils.GetColor(Resource.Color.teamitem_header)});
            addFavoLoader.Visibility = ViewStates.Visible;
            addFavoTitle = view.FindViewById<TextView>(Resource.Id.addFavoTitle);
            addFavoTitle.Text = "favorieten_select".Translate().ToUpper();
            addFavoTitle.SetTypeface(App.Bold, TypefaceStyle.Normal);
            addMenuButton = view.FindViewById<RelativeLayout>(Resource.Id.addMenuButton);
            addMenuIcon = view.FindViewById<ImageView>(Resource.Id.addMenuIcon);
            // Removing the handler before adding it keeps ToggleAddMenu subscribed only once; two
            // subscriptions would toggle twice per tap and cancel each other out.
            addMenuButton.Click -= ToggleAddMenu;
            addMenuButton.Click += ToggleAddMenu;

            SetFavorites();
            SetTeams();

            bannerHolder = view.FindViewById<LinearLayout>(Resource.Id.bannerHolder);
            banner = view.FindViewById<WebView>(Resource.Id.banner);
            banner.Settings.JavaScriptEnabled = true;
            banner.SetWebViewClient(new BannerWebViewClient());
            // A scale of 1 combined with overview mode and a wide viewport fits the banner page to
            // the WebView's width.
            banner.SetInitialScale(1);
            banner.Settings.LoadWithOverviewMode = true;
            banner.Settings.UseWideViewPort = true;
            banner.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
            banner.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
            banner.Settings.JavaScriptEnabled = true;
            // An alpha of 0 makes the WebView background transparent, so the holder shows behind
            // the banner.
            banner.SetBackgroundColor(new Color(0, 0, 0, 0));
            banner.Visibility = ViewStates.Gone;
        }

        private class LoadListener : Java.Lang.Object {
            public void ProcessHTML(string html) {
                Console.WriteLine("result" + html);
            }
        }
        

        /// <summary>
        /// Does nothing until SetFavorites has created the pager adapter; after that it tells the
        /// adapter that its data changed.
        /// </summary>
        public void RefreshFavorites() {
            if (favoPagerAdapter != null) {
                favoPagerAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Flips the add menu between visible and gone and rotates the add icon from 0° to 45° when
        /// opening and back when closing, over 200 ms. FillAfter holds the icon at its final angle
        /// between taps. Closing notifies the pager so that favorites toggled in the list appear in
        /// the tabs, which requires SetFavorites to have run.
        /// </summary>
        private void ToggleAddMenu(object sender, EventArgs e) {
            Console.WriteLine("FAVO IS MENU OUT : "+isAddMenuOut);
            if (!isAddMenuOut) {
                anim = new RotateAnimation(0f, 45f, Dimension.RelativeToSelf, .5f, Dimension.RelativeToSelf, .5f) {
                    Interpolator = new LinearInterpolator(),
                    Duration = 200,
                    RepeatCount = 0,
                    FillEnabled = true,
                    FillAfter = true
                };
                favoMenu.Visibility = ViewStates.Visible;
                isAddMenuOut = true;
            } else {
                                
                favoPagerAdapter.NotifyDataSetChanged();
                anim = new RotateAnimation(45f, 0f, Dimension.RelativeToSelf, .5f, Dimension.RelativeToSelf, .5f) {
                    Interpolator = new LinearInterpolator(),
                    Duration = 200,
                    RepeatCount = 0,
                    FillEnabled = true,
                    FillAfter = true
                };
                favoMenu.Visibility = ViewStates.Gone;
                isAddMenuOut = false;
            }
            addMenuIcon.StartAnimation(anim);
        }

        /// <summary>
        /// Creates one tab per match state, results first and then program, gives them to
        /// FavoPagerAdapter, and attaches the tab strip to the pager once the pager has its
        /// adapter.
        /// </summary>
        private void SetFavorites() {
            favoTabItems = new List<FavoTabItem>{
                new FavoTabItem{Title=Extensions.Translate("cluboverzicht_tab_uitslagen"), Type=MatchState.Result},
                new FavoTabItem{Title=Extensions.Translate("cluboverzicht_tab_programma"), Type=MatchState.Program},
            };
            favoPagerAdapter = new FavoPagerAdapter(this, favoTabItems);
            favoPager.Adapter = favoPagerAdapter;
            favoIndicator.SetViewPager(favoPager);
            favoPager.PageSelected += OnPageSelected;
        }

        /// <summary>
        /// Shows the loader, requests the teams and, on success, copies them into a fresh list and
        /// binds a TeamsAdapter on the UI thread before hiding the loader. If AppData returns no
        /// request, the loader stays visible and the list stays empty.
        /// </summary>
        private void SetTeams() {
            addFavoLoader.Visibility = ViewStates.Visible;
            var result = AppData.GetTeamsCategorie("");
            if (result != null) {
                addFavoItems = new List<Team>();
                result.OnSuccess((data) => {
                    RunOnUiThread(() => {
                        foreach (var team in data) {
                            addFavoItems.Add(team);
                        }
                        var adapter = new TeamsAdapter(this, addFavoItems, true);
                        addFavoList.Adapter = adapter;
                        // Removing before adding keeps a single AddFavorite handler even if this
                        // callback runs more than once.
                        addFavoList.ItemClick -= AddFavorite;
                        addFavoList.ItemClick += AddFavorite;
                        addFavoLoader.Visibility = ViewStates.Gone;
                    });
                });
            }
        }

        /// <summary>
        /// Because the method is static, it reaches the team through the adapter of the ListView
        /// that raised the click. It toggles that team's favorite state by TeamId and redraws the
        /// rows so their marks follow.
        /// </summary>
        private static void AddFavorite(object sender, AdapterView.ItemClickEventArgs e) {
            Console.WriteLine("Sender : "+sender);
            var adapter = (sender as ListView).Adapter as TeamsAdapter;
            DataManager.FavoriteToggle(adapter[e.Position].TeamId);
            adapter.NotifyDataSetChanged();
        }

        private void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e) {
        }

    }

}

namespace SybeDex.Droid.Screens.Base {

    /// <summary>
    /// Adds a right slide-out panel that holds the favorites. The panel can only be positioned
    /// correctly after OnWindowFocusChanged has set rightMenuWidth.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class ToggleFavoritesActivity : BaseFavoritesActivity, View.IOnTouchListener {

        private RelativeLayout rightMenuButton;
        private RelativeLayout leftMenuButton;
        private ImageView logo;

        private RelativeLayout mainLayout;
        private RelativeLayout rightMenu;
        private ImageView rightMenuIcon;
        private int rightMenuWidth;

        private const int layoutSpeed = 150;

        private bool rightMenuOut;

        private RelativeLayout touchAreaRight;

        /// <summary>
        /// Hides the left button and the logo and wires the right button and touch strip.
        /// InitFavorites must run before LoadBanner, because the hide branches of LoadBanner use
        /// bannerHolder, which InitFavorites assigns.
        /// </summary>
        public void Init(View view, bool bannerEnabled = true) {
            rightMenuButton = view.FindViewById<RelativeLayout>(Resource.Id.rightMenuButton);
            rightMenuIcon = view.FindViewById<ImageView>(Resource.Id.rightMenuIcon);
            rightMenuIcon.SetColorFilter(Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
            mainLayout = view.FindViewById<RelativeLayout>(Resource.Id.mainLayout);
            rightMenu = view.FindViewById<RelativeLayout>(Resource.Id.rightMenu);
            touchAreaRight = view.FindViewById<RelativeLayout>(Resource.Id.touchAreaRight);
            // OnTouch tells the strips apart by this Tag, and only a strip tagged "right" moves
            // the panel.
            touchAreaRight.Tag = "right";
            rightMenuButton.Click += toggleRightMenu;
            touchAreaRight.SetOnTouchListener(this);

            leftMenuButton = view.FindViewById<RelativeLayout>(Resource.Id.leftMenuButton);
            leftMenuButton.Visibility = ViewStates.Invisible;
            leftMenuButton.Clickable = false;

            logo = view.FindViewById<ImageView>(Resource.Id.logo);
            logo.Visibility = ViewStates.Gone;

            InitFavorites(view);
            LoadBanner(bannerEnabled);
        }

        /// <summary>
        /// Drag state for OnTouch: the x where the finger went down, the latest x, and the
        /// translation applied to mainLayout; all are in pixels relative to the touched strip.
        /// </summary>
        float startpos;
        float move;
        float dif;
        /// <summary>
        /// Drag distance in pixels that a release must exceed to change the panel's state.
        /// </summary>
        const int maxX = 80;

        /// <summary>
        /// Down records the start, Move drags mainLayout by dif, and Up snaps the panel open or
        /// closed with showRightMenu.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e) {

            Console.WriteLine(e);

            switch (e.Action) {
                case MotionEventActions.Down:
                    startpos = e.GetX();
                    dif = 0;
                    move = 0;
                    break;

                case MotionEventActions.Move:

                    move = e.GetX();
                    if (v.Tag.ToString() == "right") {
                        rightMenu.Visibility = ViewStates.Visible;
                        if (!rightMenuOut) {
                            // While closed, the offset is the finger's x relative to the strip, so
                            // it only turns negative once the finger moves left of the strip's
                            // left edge.
                            dif = move;
                        } else {
                            // While open, dragging right by move - startpos raises the offset
                            // toward 0: with rightMenuWidth 960, startpos 50 and move 150, dif is
                            // -960 + 100 = -860.
                            dif = -rightMenuWidth - (startpos - move);
                        }
                        // The clamp keeps mainLayout between fully open (-rightMenuWidth) and
                        // closed (0).
                        if (dif < -rightMenuWidth) {
                            dif = -rightMenuWidth;
                        } else if (dif > 0) {
                            dif = 0;
                        }
                    }

                    mainLayout.TranslationX = dif;

                    break;

                case MotionEventActions.Cancel:

                    break;

                case MotionEventActions.Up:
                case MotionEventActions.Pointer1Up:

                    Console.WriteLine("DIF : " + dif);
                    if (v.Tag.ToString() == "right") {
                        rightMenu.Visibility = ViewStates.Visible;
                        if (!rightMenuOut) {
                            // From closed, a release opens the panel only if the finger ended more
                            // than 80 px left of the strip; for example, dif -120 opens it and dif
                            // -60 snaps it shut.
                            if (dif < -maxX) {
                                showRightMenu(true);
                            } else {
                                showRightMenu(false);
                            }
                        } else {
                            // While open, a drag of no more than maxX (80 px) back to the right
                            // of the open offset leaves the panel open. A tap leaves dif at 0 from
                            // the Down, so it closes the panel.
                            if (dif < maxX - rightMenuWidth) {
                                showRightMenu(true);
                            } else {
                                showRightMenu(false);
                            }
                        }
                    }

                    break;
            }
            // Returning true consumes the gesture, so the strip keeps receiving Move and Up events
            // after Down; any other tag returns false.
            return (v.Tag.ToString() == "right" || v.Tag.ToString() == "left");
        }





        private bool firstInit = true;

        /// <summary>
        /// Widths are known only after layout, so the geometry is set on the first focus gain and
        /// skipped afterwards. For example, a 1080 px screen and a 120 px button give a 960 px
        /// panel placed at x 120, and the strip is placed at the screen's right edge.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus) {
            if (!hasFocus || !firstInit) return;
            Console.WriteLine("ON WINDOW FOCUS");
            rightMenuWidth = AppUtils.GetScreenWidth(this) - rightMenuButton.Width;
            var rightParams = new RelativeLayout.LayoutParams(rightMenuWidth, RelativeLayout.LayoutParams.FillParent);
            rightMenu.SetX(rightMenuButton.Width);
            rightMenu.LayoutParameters = rightParams;

            touchAreaRight.TranslationX = AppUtils.GetScreenWidth(this) - touchAreaRight.Width;
            firstInit = false;
        }



        /// <summary>
        /// Animates mainLayout from its current x, so a release partway through a drag continues
        /// from where the finger stopped, to -rightMenuWidth when showing or 0 when hiding. It also
        /// moves the strip to the panel's left edge or back to the right edge: with a 1080 px
        /// screen, a 960 px panel and a 40 px strip, the strip goes to 80 when open and 1040 when
        /// closed.
        /// </summary>
        private void showRightMenu(bool show) {
            rightMenu.Visibility = ViewStates.Visible;
            if (show) {
                RefreshFavorites();
                Animator.AnimateLayout(this, mainLayout, mainLayout.GetX(), -rightMenuWidth, AppConstants.MENUSPEED);
                rightMenuOut = true;
                touchAreaRight.TranslationX = AppUtils.GetScreenWidth(this) - rightMenuWidth - touchAreaRight.Width;
                touchAreaRight.Visibility = ViewStates.Visible;
            } else {
                Animator.AnimateLayout(this, mainLayout, mainLayout.GetX(), 0, AppConstants.MENUSPEED);
                rightMenuOut = false;
                touchAreaRight.TranslationX = AppUtils.GetScreenWidth(this) - touchAreaRight.Width;
                touchAreaRight.Visibility = ViewStates.Visible;
            }
        }
        #region rightmenu
        /// <summary>
        /// Lets the button open or close the panel without a drag, using the same state flag as the
        /// touch path.
        /// </summary>
        private void toggleRightMenu(object sender, EventArgs e) {
            if (rightMenuOut) {
                showRightMenu(false);
            } else {
                showRightMenu(true);
            }
        }

        #endregion
    }
}
