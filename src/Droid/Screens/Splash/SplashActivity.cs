/*
 * Startup screen that settles the club code, refreshes data and then hands off to the next screen.
 * OnCreate binds the views and sets App.ClubCode and App.IsUniversal. Load then checks
 * connectivity on a pool thread and runs UpdateManager.Update, whose UpdateFinished event leads to
 * LoadUi. LoadUi either opens club selection, or initialises AppData for the club, shows the logo
 * or splash image, fills up to three sponsor banners and calls LoadMain. LoadMain builds the cache
 * and routes to the conditions screen, a banner screen or the main screen, and OnActivityResult
 * continues after conditions or club selection. Every failure shows a non-cancelable dialog whose
 * button retries that step.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Support.V7.App;
using Android.Content;
using Android.Runtime;
using System.Reactive.Linq;
using Android.Content.PM;
using Android.Views;
using SybeDex.Droid.Screens.Base;
using System.Threading;
using Lsjwzh.Widget.MaterialLoadingProgressBar;
using Square.Picasso;
using Android.Support.V7.Widget;
using SybeDex.Droid.Screens.Login;
using System.Linq;
using System.Collections.Generic;
using System;
using System.IO;
using Android.Graphics;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.DAL.Data;
using SybeDex.DL;
using SybeDex.BL.Managers;
using Android.Graphics.Drawables;
using SybeDex.Droid.Screens.Conditions;
using Android.Webkit;
using Android.Preferences;

namespace SybeDex.Droid.Screens.Splash
{
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait, MainLauncher = true, NoHistory = false)]
    public class SplashActivity : AppCompatActivity
    {
        /// <summary>
        /// logo and logoView are looked up with the same view id, so both refer to the same
        /// ImageView.
        /// </summary>
        private ImageView logo;
        private CircleProgressBar loader;
        private ImageView banner1;
        private ImageView banner2;
        private ImageView banner3;
        /// <summary>
        /// The three banner views in order, indexed by LoadSponsors; their count caps how many
        /// sponsors are shown.
        /// </summary>
        private List<ImageView> banners;

        private ImageView splashView;
        private ImageView logoView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SplashScreen);

            System.Console.WriteLine("### SHOW SPLASH ###");
            logo = FindViewById<ImageView>(Resource.Id.logo);
            loader = FindViewById<CircleProgressBar>(Resource.Id.loader);
            loader.SetColorSchemeColors(AppUtils.GetColor(Resource.Color.loading_colour_1), AppUtils.GetColor(Resource.Color.loading_colour_2), AppUtils.GetColor(Resource.Color.loading_colour_3), AppUtils.GetColor(Resource.Color.loading_colour_4));
            loader.Visibility = ViewStates.Visible;

            logoView = FindViewById<ImageView>(Resource.Id.logo);
            splashView = FindViewById<ImageView>(Resource.Id.splash);
            // The splash image and all banners start hidden; LoadUi and LoadSponsor make them
            // visible once data is known.
            splashView.Visibility = ViewStates.Gone;

            banners = new List<ImageView>();
            banner1 = FindViewById<ImageView>(Resource.Id.banner1);
            banner2 = FindViewById<ImageView>(Resource.Id.banner2);
            banner3 = FindViewById<ImageView>(Resource.Id.banner3);
            banner1.Visibility = ViewStates.Gone;
            banner2.Visibility = ViewStates.Gone;
            banner3.Visibility = ViewStates.Gone;

            banners.Add(banner1);
            banners.Add(banner2);
            banners.Add(banner3);

            // A saved club code takes priority. On this path App.IsUniversal is left at whatever
            // value it already has.
            if (!string.IsNullOrEmpty(AppUtils.LoadSetting(AppConstants.CLUBCODE, "")))
            {
                App.ClubCode = AppUtils.LoadSetting(AppConstants.CLUBCODE, "");
            }
            else
            {
                // A branded build derives its club code from the package identifier: the last
                // dot-separated segment with underscores turned into hyphens, so "a.b.my_club"
                // gives "my-club". The code is saved so later starts take the first branch. Only
                // the single identifier compared here marks the universal app, which picks its
                // club later.
                if (AppUtils.AppIdentifier() != "nl.example.clubapp2")
                {
                    var segments = AppUtils.AppIdentifier().Split('.');
                    App.ClubCode = segments[segments.Length - 1];
                    App.ClubCode = App.ClubCode.Replace('_','-');
                    AppUtils.SaveSetting(AppConstants.CLUBCODE, App.ClubCode);
                    App.IsUniversal = false;
                }
                else
                {
                    App.IsUniversal = true;
                }
            }

            Load();
        }

        private void Load()
        {
            System.Console.WriteLine("### CHECK NETWORK ###");
            // The network check and update run on a pool thread so the UI thread stays free, and
            // dialogs are shown through RunOnUiThread.
            ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(async (a) =>
            {
                if (AppUtils.CheckIfHostsReachable("google.com"))
                {
                    System.Console.WriteLine("### HOST REACHABLE ###");

                    // The universal app has no club code yet: it updates the shared tables without
                    // one, and LoadUi then opens club selection.
                    if (!string.IsNullOrEmpty(App.ClubCode) || App.IsUniversal)
                    {
                        // Removing before adding keeps exactly one subscription when Load runs
                        // again after a retry, so the handler runs once per update.
                        UpdateManager.UpdateFinished -= UpdateFinished;
                        UpdateManager.UpdateFinished += UpdateFinished;
                        await UpdateManager.Update(App.ClubCode, false);
                    }
                }
                else
                {
                    // When no host is reachable, a retry dialog is shown; its button reruns the
                    // whole of Load, including the reachability check.
                    System.Console.WriteLine("### HOST NOT REACHABLE SHOW ALERT ###");

                    var alertDialogBuilder1 = new Android.Support.V7.App.AlertDialog.Builder(this);
                    alertDialogBuilder1.SetMessage(Extensions.Translate("error_geen_verbinding"));
                    alertDialogBuilder1.SetCancelable(false);
                    alertDialogBuilder1.SetPositiveButton(Extensions.Translate("error_opnieuw_proberen"), (c, b) =>
                    {
                        Load();
                    });

                    RunOnUiThread(() => 
                    { 
                        // Skips the dialog when the activity is already closing.
                        if (!IsFinishing)
                        {
                            alertDialogBuilder1.Show();
                        }
                    });
                }
            }));
        }

        private void UpdateFinished(object sender, System.EventArgs e)
        {
            // Unsubscribing at once means this handler reacts only to the update started by this
            // Load; a retry subscribes afresh.
            UpdateManager.UpdateFinished -= UpdateFinished;

            // Anything other than UpdateFinishedEventArgs with Success set counts as a failure and
            // offers a retry of Load.
            if (e is UpdateFinishedEventArgs args && args.Success)
            {
                // App.StartTimer runs only after a successful update, before the UI data is
                // loaded.
                App.StartTimer();
                LoadUi();
            }
            else
            {
                RunOnUiThread(() => {
                    var alertDialogBuilder1 = new Android.Support.V7.App.AlertDialog.Builder(this);
                    alertDialogBuilder1.SetTitle(Extensions.Translate("error_onbekend"));
                    alertDialogBuilder1.SetMessage("");
                    alertDialogBuilder1.SetCancelable(false);
                    alertDialogBuilder1.SetPositiveButton(Extensions.Translate("error_opnieuw_proberen"), (a, b) =>
                    {
                        Load();
                    });

                    RunOnUiThread(() => {
                        if (!IsFinishing)
                        {
                            alertDialogBuilder1.Show();
                        }
                    });
                });
            }
        }

        private void LoadUi()
        {
            // With no club code, as on a first universal start or after a rejected code was
            // cleared, the user goes to club selection. OnActivityResult calls LoadUi again when
            // that screen returns Ok.
            if (string.IsNullOrEmpty(App.ClubCode))
            {
                LoadClubScreen();
                return;
            }

            // A null result from AppData.Init is treated like an error and shown with a retry
            // dialog; otherwise the outcome arrives through the OnSuccess or OnError callbacks.
            var updateResult = AppData.Init(App.ClubCode, true);

            if (updateResult != null)
            {
                updateResult.OnSuccess(response =>
                {
                    RunOnUiThread(() => 
                    {
                        // A false response.Result means the club code was refused, and the dialog
                        // shows the response's own title and message.
                        if (response.Result)
                        {
                            System.Console.Write(AppData.Config.Clubnaam);
                            System.Console.WriteLine("CHECK LOGO : " + logo);

                            RunOnUiThread(() => {
                                // The universal app shows the club logo from config in the logo
                                // view, while a branded build shows its built-in splash image
                                // instead.
                                if (App.IsUniversal)
                                {
                                    logoView.Visibility = ViewStates.Visible;
                                    splashView.Visibility = ViewStates.Gone;

                                    if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.LogoUrl)) 
                                    {
                                        // Fit with CenterInside scales the logo to the view bounds
                                        // without cropping it.
                                        Picasso.With(this).Load(AppData.Config.LogoUrl).Fit().CenterInside().Into(logo);
                                    }
                                }
                                else
                                {
                                    logoView.Visibility = ViewStates.Gone;
                                    splashView.Visibility = ViewStates.Visible;
                                }
                            });

                            // Sponsors load on pool threads and do not hold up LoadMain, which
                            // starts straight after.
                            LoadSponsors();

                            LoadMain();
                        }
                        else
                        {
                            var alertDialogBuilder1 = new Android.Support.V7.App.AlertDialog.Builder(this);
                            alertDialogBuilder1.SetTitle(response.MessageTitle);
                            alertDialogBuilder1.SetMessage(response.Message);
                            alertDialogBuilder1.SetCancelable(false);
                            alertDialogBuilder1.SetPositiveButton(Extensions.Translate("knop_oke"), (a, b) => 
                            {
                                // A rejected club code is cleared, in the setting and in
                                // App.ClubCode, so that the next LoadUi falls back to club selection.
                                AppUtils.SaveSetting(AppConstants.CLUBCODE,string.Empty);
                                App.ClubCode = string.Empty;
                                LoadUi();
                            });

                            if (!IsFinishing)
                            {
                                alertDialogBuilder1.Show();
                            }
                        }
                    });
                });

                // An error from Init offers to run LoadUi again, not the network update.
                updateResult.OnError(a => 
                {
                    RunOnUiThread(() => 
                    {
                        var alertDialogBuilder1 = new Android.Support.V7.App.AlertDialog.Builder(this);
                        alertDialogBuilder1.SetTitle(Extensions.Translate("error_onbekend"));
                        alertDialogBuilder1.SetMessage("");
                        alertDialogBuilder1.SetCancelable(false);
                        alertDialogBuilder1.SetPositiveButton(Extensions.Translate("error_opnieuw_proberen"), (c, b) =>
                        {
                            LoadUi();
                        });

                        if (!IsFinishing)
                        {
                            alertDialogBuilder1.Show();
                        }
                    });
                });
            }
            else
            {
                RunOnUiThread(() => {
                    var alertDialogBuilder1 = new Android.Support.V7.App.AlertDialog.Builder(this);
                    alertDialogBuilder1.SetTitle(Extensions.Translate("error_onbekend"));
                    alertDialogBuilder1.SetMessage("");
                    alertDialogBuilder1.SetCancelable(false);
                    alertDialogBuilder1.SetPositiveButton(Extensions.Translate("error_opnieuw_proberen"), (a, b) =>
                    {
                        LoadUi();
                    });

                    if (!IsFinishing)
                    {
                        alertDialogBuilder1.Show();
                    }
                });
            }
        }

        /// <summary>
        /// Takes the sponsors in RandomList order and shows at most three, one per banner view.
        /// With five sponsors, count becomes 3; with two, only banner1 and banner2 are filled and
        /// banner3 stays hidden. A null or empty list shows none.
        /// </summary>
        private void LoadSponsors()
        {
            if (AppData.Config.Appsponsors != null && AppData.Config.Appsponsors.Count > 0)
            {
                var randomSponsors = AppData.Config.Appsponsors.RandomList().ToArray();
                var count = randomSponsors.Length;
                if (randomSponsors.Length > 3)
                {
                    count = 3;
                }

                System.Console.WriteLine("SPONSORCOUNT : " + count);

                for (var i = 0; i < count; i++)
                {
                    LoadSponsor(randomSponsors[i], banners[i]);
                }
            }
        }

        /// <summary>
        /// Decodes the sponsor image off the UI thread. Cached bytes are used when present;
        /// otherwise the banner URL is downloaded and the bytes are stored on the sponsor and
        /// saved, so later starts skip the download. A failed download or a bitmap that fails to
        /// decode leaves the view hidden.
        /// </summary>
        public void LoadSponsor(Sponsor sponsor, ImageView img)
        {
            ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback((a) => 
            {
                Bitmap bmp = null;

                if (sponsor.Image != null)
                {
                    bmp = BitmapFactory.DecodeByteArray(sponsor.Image, 0, sponsor.Image.Length);
                }
                else
                {
                    try
                    {
                        var imageUrl = new Java.Net.URL(sponsor.Banner);

                        using (var stream = imageUrl.OpenConnection().InputStream)
                        {
                            bmp = BitmapFactory.DecodeStream(stream);
                        }
                    }
                    catch (Exception) { }
                    // Only a decoded bitmap is cached. After a failed download sponsor.Image stays
                    // null, so the next start tries the URL again.
                    if (bmp != null)
                    {
                        var ms = new MemoryStream();
                        // PNG is lossless, so the quality argument 0 is ignored and the stored
                        // bytes keep full quality.
                        bmp.Compress(Bitmap.CompressFormat.Png, 0, ms);
                        sponsor.Image = ms.ToArray();
                        Database.SaveItem(sponsor);
                    }
                }

                // Views may only be touched on the UI thread, so the bitmap is applied there; a
                // null bitmap leaves the banner hidden.
                RunOnUiThread(() => {
                    if (bmp != null)
                    {
                        img.SetImageBitmap(bmp);
                        img.Visibility = ViewStates.Visible;
                    }
                });
            }));
        }

        /// <summary>
        /// Request code 0 identifies the conditions screen in OnActivityResult.
        /// </summary>
        private void LoadDisclaimer()
        {
            var intent = new Intent(this, typeof(ConditionsActivity));
            StartActivityForResult(intent, 0);
        }

        /// <summary>
        /// Request code 1 identifies club selection, which is started with backenabled set to
        /// false.
        /// </summary>
        private void LoadClubScreen()
        {
            var intent = new Intent(this, typeof(ClubSelectScreen));
            intent.PutExtra("backenabled", false);
            StartActivityForResult(intent, 1);
        }

        /// <summary>
        /// Any other code, or a result other than Ok, does nothing and leaves the splash screen as
        /// it is.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            AppUtils.Log("requestCode : " + requestCode + " resultCode : " + resultCode + "\n");

            if (requestCode == 0 && resultCode == Result.Ok)
            {
                LoadMainScreen();
            }
            else if (requestCode == 1 && resultCode == Result.Ok)
            {
                LoadUi();
            }
        }

        /// <summary>
        /// Finish removes the splash screen from the back stack, so pressing Back in the main
        /// screen does not return here.
        /// </summary>
        private void LoadMainScreen()
        {
            var intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Unlike LoadMainScreen, this does not finish the splash screen; the banner screen opens
        /// MainActivity itself.
        /// </summary>
        private void LoadSplashBanner(string html)
        {
            var intent = new Intent(this, typeof(SplashBannerScreen));
            intent.PutExtra("banner", html);
            StartActivity(intent);
        }

        /// <summary>
        /// A '#' is prefixed to Background1 to form a colour string such as "#1A2B3C", which
        /// SplashBannerScreen parses with Color.ParseColor. If Config is null or the value is
        /// empty, App.Color keeps its earlier value.
        /// </summary>
        private void LoadMain()
        {
            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Kleuren.Background1))
            {
                App.Color = "#" + AppData.Config.Kleuren.Background1;
            }

            System.Console.WriteLine("### COLOR IS SET TO : " + App.Color);

            AppData.CreateCache().OnSuccess(response =>
            {
                // An empty VIEWEDCONDITIONS setting means the conditions screen comes first, and
                // the main screen opens only when that screen returns Ok.
                if (string.IsNullOrEmpty(AppUtils.LoadSetting(AppConstants.VIEWEDCONDITIONS, "")))
                {
                    RunOnUiThread(() =>
                    {
                        LoadDisclaimer();
                    });
                }
                else
                {
                    // When the conditions have been viewed, a non-empty Android splash banner goes
                    // through the banner screen first; otherwise the main screen opens directly.
                    var bannerHTML = AppData.ApiGetBanner(BannerType.MobileSplash, DeviceType.Android);
                    System.Console.WriteLine("HTML SPLASH : " + bannerHTML);

                    if (!string.IsNullOrEmpty(bannerHTML))
                    {
                        LoadSplashBanner(bannerHTML);
                    }
                    else
                    {
                        LoadMainScreen();
                    }
                }
            });
        }
    }
}
