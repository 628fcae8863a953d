/*
 * Shows one match: it reads the match, club team and competition ids from the launching intent,
 * loads the match off the UI thread, and then fills a score pager and a three-tab pager. It also
 * lets the user take or pick a photo or video and upload it as base64 after a confirmation dialog.
 * The media file being worked on is kept in the file field. OnSaveInstanceState and
 * OnRestoreInstanceState carry that field across activity recreation, so OnActivityResult can
 * still find a captured file. Once the tab adapter exists, the lifecycle callbacks forward to it
 * with the index of the current page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Adapters.Match;
using SybeDex.Droid.Common;
using SybeDex.Droid.Screens.Base;
using SybeDex.DAL;
using SybeDex.SAL;
using Square.Picasso;
using Java.Util;
using Android.Support.V4.View;
using static Android.Support.V4.View.ViewPager;
using Android.Provider;
using Android.Graphics;
using Android.Support.V4.Content;
using Lsjwzh.Widget.MaterialLoadingProgressBar;
using SybeDex.Droid.Screens.Feed;
using Android.Views.InputMethods;

namespace SybeDex.Droid.Screens.Match
{
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MatchDetailScreen : BaseActivity
    {
        /// <summary>
        /// Set by GetData's success callback on a background thread. ShowPages and UploadMedia read
        /// it, and it stays null until a load succeeds.
        /// </summary>
        private SybeDex.BL.Match match;

        private CircleProgressBar matchLoader;
        private List<MatchTabItem> tabItems;

        private MatchPagerAdapter pagerAdapter;
        private TextView titleText;
        private ViewPager pager;
        private SybeDex.Droid.Library.PagerSlidingTabStrip indicator;
        /// <summary>
        /// Either the saved instance state or a fresh empty bundle, so it is never null. ShowPages
        /// passes it to MatchPagerAdapter.
        /// </summary>
        private Bundle bundle;
        private ViewPager scorePager;
        private DK.Ostebaronen.Droid.ViewPagerIndicator.LinePageIndicator scoreIndicator;
        private ScorePagerAdapter scorePagerAdapter;
        /// <summary>
        /// shareText starts empty and ShareMatch does nothing while it is empty. It is only filled
        /// after the match has loaded.
        /// </summary>
        private string matchId, clubTeamId, compId, shareText = "";

        /// <summary>
        /// The order of these four entries must match the case numbers in OnOptionSelected: 0 takes
        /// a photo, 1 picks a photo, 2 records a video and 3 picks a video.
        /// </summary>
        private string[] options;

        /// <summary>
        /// Holds the capture target created before the camera is launched, or the path of a picked
        /// file. OnActivityResult reads it, and OnSaveInstanceState keeps it under "mediaUri".
        /// </summary>
        private Java.IO.File file;
        private Java.IO.File directory;

        public bool LocationPermission;
        public bool CameraPermission;
        public bool LibraryPermission;
        

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Reusing the saved state lets the tab adapter get back its earlier state when the
            // activity is recreated.
            if (savedInstanceState != null)
                bundle = savedInstanceState;
            else
                bundle = new Bundle();

            directory = ExternalCacheDir;

            Console.WriteLine("### MATCH DETAIL INIT BUNDLE : " + savedInstanceState);

            SetContentView(Resource.Layout.PageLayout);

            options = new string[] {"maak foto".ToUpper(), "kies bestaande foto".ToUpper(), "maak video".ToUpper(), "kies bestaande video".ToUpper() };

            var backButton = this.FindViewById<RelativeLayout>(Resource.Id.ToolbarButtonBack);
            // The toolbar's back, share and add buttons are hidden, and the page-level share
            // button is shown in their place, tinted with the app color.
            backButton.Visibility = ViewStates.Gone;
            var shareButton = this.FindViewById<RelativeLayout>(Resource.Id.ToolbarButtonShare);
            shareButton.Visibility = ViewStates.Gone;
            var addButton = this.FindViewById<RelativeLayout>(Resource.Id.ToolbarButtonAdd);
            addButton.Visibility = ViewStates.Gone;
            var pageShareButton = this.FindViewById<RelativeLayout>(Resource.Id.pageShareBtn);
            pageShareButton.Visibility = ViewStates.Visible;
            this.FindViewById<ImageView>(Resource.Id.pageShareImage).SetColorFilter(Android.Graphics.Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);

            pageShareButton.Click += ShareMatch;

            // If any of these three extras is null or empty, GetData loads nothing and the loader
            // keeps spinning.
            matchId = Intent.GetStringExtra("matchId");
            clubTeamId = Intent.GetStringExtra("clubTeamId");
            compId = Intent.GetStringExtra("compId");
            
            titleText = this.FindViewById<TextView>(Resource.Id.toolbarTitle);
            titleText.SetTypeface(App.Bold, TypefaceStyle.Normal);
            titleText.SetTextColor(Color.ParseColor(App.Color));
            titleText.Text = "match_titel".Translate();

            var header = this.FindViewById<RelativeLayout>(Resource.Id.toolbarLayout);
            header.SetBackgroundColor(Color.ParseColor(App.Color));

            var toolbarIcon = this.FindViewById<ImageView>(Resource.Id.toolbarIcon);
            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
                Picasso.With(this).Load(AppData.Config.Logo).Into(toolbarIcon);

            pager = this.FindViewById<ViewPager>(Resource.Id.pageViewPager);
            indicator = this.FindViewById<SybeDex.Droid.Library.PagerSlidingTabStrip>(Resource.Id.pageViewPagerIndicator);
            indicator.SetBackgroundColor(Color.ParseColor("#444444"));
            indicator.TabTextSize = AppUtils.DpToPx(10);
            indicator.IndicatorColor = (int)Color.ParseColor(App.Color);
            indicator.ShouldExpand = true;
            indicator.SetTypeface(App.Bold, TypefaceStyle.Normal);

            matchLoader = FindViewById<CircleProgressBar>(Resource.Id.matchScoreLoader);
            matchLoader.SetColorSchemeColors((int)Color.ParseColor(App.Color), AppUtils.GetColor(Resource.Color.mlp_spot_1), AppUtils.GetColor(Resource.Color.mlp_spot_2), AppUtils.GetColor(Resource.Color.mlp_spot_3), AppUtils.GetColor(Resource.Color.mlp_spot_4));
            // The loader stays visible until ScoreBuilderCompleted hides it after a successful
            // build.
            matchLoader.Visibility = ViewStates.Visible;

            scorePager = this.FindViewById<ViewPager>(Resource.Id.matchScorePager);
            scoreIndicator = this.FindViewById<DK.Ostebaronen.Droid.ViewPagerIndicator.LinePageIndicator>(Resource.Id.matchScorePagerIndicator);
            // RequestLocation is called before the match load begins.
            RequestLocation();
            GetData();
        }

        /// <summary>
        /// GetData is async void, so callers cannot await it. It runs AppData.GetMatch on the
        /// thread pool. The OnSuccess callback stores the match and then moves to the UI thread to
        /// set the share text and build the score and tab views. If the result or the data is null,
        /// nothing further happens and the loader stays visible.
        /// </summary>
        private async void GetData()
        {
            await Task.Run(() =>
            {
                if(!string.IsNullOrEmpty(matchId) && !string.IsNullOrEmpty(clubTeamId) && !string.IsNullOrEmpty(compId))
                {
                    var result = AppData.GetMatch(matchId, clubTeamId, compId);
                    if (result != null)
                    {
                        result.OnSuccess(data =>
                        {                           
                            if (data != null)
                            {                                
                                match = data;
                                // ScoreBuilder takes a list, so the single match is wrapped in a
                                // one-element list.
                                var matches = new List<SybeDex.BL.Match>() { match };
                                RunOnUiThread(() => {
                                    // shareText is reset before the optional assignment, so a
                                    // match without share text leaves sharing inactive.
                                    shareText = "";
                                    if (!string.IsNullOrEmpty(data.ShareMatchText))
                                        shareText = data.ShareMatchText;
                                    ShowScore(matches);
                                    ShowPages();
                                });
                            }
                        });
                    }                    
                }
            });
        }

        /// <summary>
        /// Shows a dialog listing the four options. The tapped index is passed to OnOptionSelected.
        /// </summary>
        public void ShowOptions()
        {
            var builder = new AlertDialog.Builder(this);
            builder.SetTitle("Media toevoegen");
            builder.SetItems(options, OnOptionSelected);
            // The cancel button uses the same handler. Its Which value is negative, so it matches
            // no option and OnOptionSelected does nothing.
            builder.SetNegativeButton("Annuleren".ToUpper(), OnOptionSelected);

            builder.Create().Show();
        }

        private void OnOptionSelected(object sender, DialogClickEventArgs e)
        {
            // The case values follow the order of the entries in the options array.
            switch (e.Which)
            {
                case 0:
                    TakePhoto();
                    break;
                case 1:
                    SelectPhoto();
                    break;
                case 2:
                    TakeVideo();
                    break;
                case 3:
                    SelectVideo();
                    break;
            }
        }

        /// <summary>
        /// With library permission, this opens a chooser for any app that returns an image through
        /// GET_CONTENT, and the result comes back under SELECTPHOTO. Without permission, it only
        /// calls RequestLibrary and does not open the picker.
        /// </summary>
        private void SelectPhoto()
        {
            if (HasLibraryPermission())
            {
                // SetAction below replaces the action given to this constructor, so the intent is
                // sent as ActionGetContent.
                var galleryIntent = new Intent("android.intent.extra.album");
                galleryIntent.SetType("image/*");
                galleryIntent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(galleryIntent, "Kies uit galerie..."), AppConstants.SELECTPHOTO);
            }
            else
            {
                RequestLibrary();
            }
        }

        private void SelectVideo()
        {
            if (HasLibraryPermission())
            {
                var galleryIntent = new Intent("android.intent.extra.album");
                galleryIntent.SetType("video/*");
                galleryIntent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(galleryIntent, "Kies uit galerie..."), AppConstants.SELECTVIDEO);
            }
            else
            {
                RequestLibrary();
            }
        }

        /// <summary>
        /// Needs camera permission and an app that can handle video capture. It creates an empty
        /// .mp4 file in the cache and exposes it through the FileProvider authority PackageName +
        /// ".fileprovider", so the camera app can write into it. The result returns under
        /// TAKEVIDEO. If the file cannot be created, nothing is launched.
        /// </summary>
        private void TakeVideo()
        {
            if (HasCameraPermission())
            {
                var takeVideoIntent = new Intent(MediaStore.ActionVideoCapture);

                if (takeVideoIntent.ResolveActivity(PackageManager) != null)
                {
                    // file is cleared first, so a failed creation does not leave an earlier file
                    // for OnActivityResult to upload.
                    file = null;
                    try
                    {
                        file = CreateMediaFile(this, AppConstants.VIDEO);
                    }
                    catch (Java.IO.IOException e)
                    {
                        Console.WriteLine(e);
                    }

                    if (file != null)
                    {
                        var videoURI = FileProvider.GetUriForFile(this, this.PackageName + ".fileprovider", file);
                        takeVideoIntent.PutExtra(MediaStore.ExtraOutput, videoURI);
                        StartActivityForResult(takeVideoIntent, AppConstants.TAKEVIDEO);
                    }
                }
            }
            else
            {
                RequestCamera();
            }
        }

        /// <summary>
        /// Works the same way as TakeVideo, but uses a .png target and ActionImageCapture, and the
        /// result returns under TAKEPHOTO.
        /// </summary>
        private void TakePhoto()
        {
            if (HasCameraPermission())
            {
                var takePictureIntent = new Intent(MediaStore.ActionImageCapture);

                if (takePictureIntent.ResolveActivity(PackageManager) != null)
                {
                    file = null;
                    try
                    {
                        file = CreateMediaFile(this, AppConstants.IMAGE);
                    }
                    catch (Java.IO.IOException e)
                    {
                        Console.WriteLine(e);
                    }

                    if (file != null)
                    {
                        var photoURI = FileProvider.GetUriForFile(this, this.PackageName + ".fileprovider", file);
                        takePictureIntent.PutExtra(MediaStore.ExtraOutput, photoURI);
                        StartActivityForResult(takePictureIntent, AppConstants.TAKEPHOTO);
                    }
                }
            }
            else
            {
                RequestCamera();
            }
        }

        /// <summary>
        /// The file name prefix is the club name in upper case, then "_", a yyyyMMdd_HHmmss
        /// timestamp and another "_", for example "CLUB_yyyyMMdd_HHmmss_". CreateTempFile appends
        /// its own unique part and then the suffix. A type other than IMAGE or VIDEO returns null,
        /// and so does any exception inside the try.
        /// </summary>
        private Java.IO.File CreateMediaFile(Context context, int type)
        {
            var timeStamp = new Java.Text.SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Java.Util.Date());
            var fileName = AppData.Config.Clubnaam.ToUpper()  + "_" + timeStamp + "_";

            Java.IO.File storageDir = context.ExternalCacheDir;
            Java.IO.File mediaFile = null;
            try
            {                
                // Makes sure the cache directory exists before the temp file is created. The
                // boolean result is ignored.
                storageDir.Mkdirs();

                if(type == AppConstants.IMAGE)
                    mediaFile = Java.IO.File.CreateTempFile(fileName, ".png", storageDir);
                else if (type == AppConstants.VIDEO)
                    mediaFile = Java.IO.File.CreateTempFile(fileName, ".mp4", storageDir);
            }
            catch (Exception) { }
            return mediaFile;
        }

        /// <summary>
        /// Broadcasts a media-scanner request for the file URI, so the captured file appears in the
        /// device's media library.
        /// </summary>
        private void AddToGallery(Java.IO.File mediaFile)
        {
            var mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
            var contentUri = Android.Net.Uri.FromFile(mediaFile);
            mediaScanIntent.SetData(contentUri);
            SendBroadcast(mediaScanIntent);
        }

        /// <summary>
        /// Capture results arrive with file already pointing at the target created in TakePhoto or
        /// TakeVideo. Pick results carry their own URI in data. A canceled capture or pick is only
        /// logged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            AppUtils.Log("### REQUESTCODE : " + requestCode + " RESULTCODE : " + resultCode + "###");

            if ((requestCode == AppConstants.TAKEPHOTO && resultCode == Result.Ok) || (requestCode == AppConstants.TAKEVIDEO && resultCode == Result.Ok))
            {
                // If the activity was recreated while the camera app was open, file here comes
                // from OnRestoreInstanceState.
                if (file != null)
                {
                    Console.WriteLine("### VIDEO/IMAGE CAPTURE : " + file.AbsolutePath + " ###");
                    AddToGallery(file);

                    // Only TAKEVIDEO passes "videos". A photo uses the default type, "photos".
                    if (requestCode == AppConstants.TAKEVIDEO)
                        UploadMedia(match, file, "videos");
                    else
                        UploadMedia(match, file);
                }
            }
            else if ((requestCode == AppConstants.TAKEPHOTO && resultCode == Result.Canceled) || (requestCode == AppConstants.TAKEVIDEO && resultCode == Result.Canceled))
            {
                Console.WriteLine("### IMAGE/VIDEO CAPTURE CANCELED ###");
            }
            else if ((requestCode == AppConstants.SELECTPHOTO && resultCode == Result.Ok) || (requestCode == AppConstants.SELECTVIDEO && resultCode == Result.Ok))
            {
                // For picking, the returned content URI is turned into a file path by
                // FileUtils.GetPath, and that path replaces the file field; a URI it cannot
                // resolve uploads nothing.
                if (data != null)
                {
                    Console.WriteLine("### SELECT IMAGE/VIDEO  : " + data.Data.Path + "###");
                    var path = FileUtils.GetPath(this, data.Data);              
                    if (path == null)
                        return;
                    file = new Java.IO.File(path);                    
                    
                    if (requestCode == AppConstants.SELECTVIDEO)
                        UploadMedia(match, file, "videos");
                    else
                        UploadMedia(match, file);
                }
            }
            else if ((requestCode == AppConstants.SELECTPHOTO && resultCode == Result.Canceled) || (requestCode == AppConstants.SELECTVIDEO && resultCode == Result.Canceled))
            {
                Console.WriteLine("### IMAGE/VIDEO SELECT CANCELED ###");
            }            
        }

        /// <summary>
        /// Asks for confirmation in a dialog that cannot be dismissed with back or an outside tap.
        /// Cancel does nothing. Confirming builds a MediaFile titled "home club - away club" and
        /// passes it, with the type string, to ApiParserDWS.Default.SendMedia.
        /// </summary>
        private void UploadMedia(MatchBase match, Java.IO.File file, string type = "photos")
        {
            var builder = new AlertDialog.Builder(this);
            builder.SetTitle("Media uploaden");
            builder.SetMessage("Weet u zeker dat u het geselecteerde bestand wil uploaden");            
            builder.SetCancelable(false);           
            builder.SetNegativeButton("Annuleren", (s, e) => {
                return;
            });
            // This handler runs on the UI thread when the button is tapped, so the base64
            // conversion and the SendMedia call both start there.
            builder.SetPositiveButton("Uploaden", (s, e) => {
                Console.WriteLine("#### MEDIATYPE : " + type);
                var mediaFile = new MediaFile
                {
                    Title = match.ThuisClub + " - " + match.UitClub
                };

                if(type == "videos")
                {
                    // A video is encoded from the whole file and named "<MatchId>.mp4".
                    var base64 = AppUtils.ConvertVideoToBase64String(file);
                    Console.WriteLine("### BASE 64 VIDEO : " + base64);
                    mediaFile.Description = "upload_video_omschrijving".Translate();
                    mediaFile.Filename = match.MatchId + ".mp4";
                    mediaFile.Filetype = "video/mp4";
                    mediaFile.File = base64;
                }
                else
                {
                    // An image goes through ConvertImageToBase64String with 800 and 800, and is
                    // sent as "<MatchId>.jpg" with type image/jpeg.
                    var base64 = AppUtils.ConvertImageToBase64String(file, 800, 800);
                    Console.WriteLine("### BASE 64 IMAGE : " + base64);
                    mediaFile.Description = "upload_foto_omschrijving".Translate();
                    mediaFile.Filename = match.MatchId + ".jpg";
                    mediaFile.Filetype = "image/jpeg";
                    mediaFile.File = base64;
                }

                Console.WriteLine("START UPLOAD!");                
                ApiParserDWS.Default.SendMedia(match.MatchId, mediaFile, type);
            });
            builder.Show();
        }

        /// <summary>
        /// Only the path is stored, and only when a file is set. This lets a capture that outlives
        /// the activity instance still be found afterwards.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (file != null)
            {
                outState.PutString("mediaUri", file.Path);
                AppUtils.Log("### on save instance file saved : " + file.Path);
            }
        }

        /// <summary>
        /// Rebuilds file from the stored path, so OnActivityResult can scan and upload a capture
        /// after recreation.
        /// </summary>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            if (savedInstanceState.ContainsKey("mediaUri"))
            {                
                file = new Java.IO.File(savedInstanceState.GetString("mediaUri"));
                AppUtils.Log("### on restore instance : file loaded : " + file.Path);
            }
        }

        /// <summary>
        /// Sends the share text as a plain-text ACTION_SEND. It does nothing until a loaded match
        /// has supplied non-empty share text.
        /// </summary>
        private void ShareMatch(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(shareText))
            {
                var sharingIntent = new Intent();
                sharingIntent.SetAction(Intent.ActionSend);
                sharingIntent.PutExtra(Intent.ExtraText, shareText);
                sharingIntent.SetType("text/plain");
                StartActivity(sharingIntent);
            }
        }

        /// <summary>
        /// On success this moves to the UI thread. When there are items, it binds a new
        /// ScorePagerAdapter and the line indicator, hides the indicator if there is only one item,
        /// and calls Update(0) for the first page. The loader is hidden on any success, even with
        /// zero items. On failure the loader stays visible.
        /// </summary>
        private void ScoreBuilderCompleted(object sender, EventArgs e)
        {
            if(e != null)
            {
                var args = e as ScoreBuilder.CompletedEventArgs;
                System.Console.WriteLine(args.Success.ToString() + " | " + args.Message);

                if (args.Success) {
                    RunOnUiThread(() =>
                    {
                        if (args.Items.Count > 0)
                        {
                            scorePagerAdapter = new ScorePagerAdapter(this, args.Items, false);
                            scorePager.Adapter = scorePagerAdapter;
                            scoreIndicator.SetViewPager(scorePager);

                            scorePagerAdapter.NotifyDataSetChanged();

                            if (args.Items.Count == 1)
                                scoreIndicator.Visibility = ViewStates.Gone;

                            scorePagerAdapter.Update(0);
                        }                        
                        matchLoader.Visibility = ViewStates.Gone;
                    });
                }
            }
        }

        /// <summary>
        /// Start begins the build, and the result arrives through Completed. The handler moves to
        /// the UI thread on its own.
        /// </summary>
        private void ShowScore(List<SybeDex.BL.Match> matches)
        {
            ScoreBuilder builder = new ScoreBuilder(matches);
            builder.Completed -= ScoreBuilderCompleted;
            builder.Completed += ScoreBuilderCompleted;
            builder.Start();
        }
        
        /// <summary>
        /// Builds three tabs (details, location, media) that all share the loaded match, with Index
        /// equal to their pager position.
        /// </summary>
        private void ShowPages()
        {
            tabItems = new List<MatchTabItem>
            {
                new MatchTabItem{
                    Index = 0,
                    Title = "match_tab_details".Translate(),
                    Match = match
                },
                new MatchTabItem{
                    Index = 1,
                    Title = "match_tab_locatie".Translate(),
                    Match = match
                },
                new MatchTabItem{
                    Index = 2,
                    Title = "match_tab_media".Translate(),
                    Match = match
                }
            };

            Console.WriteLine("### MATCH DETAIL : " + bundle);
            pagerAdapter = new MatchPagerAdapter(this, tabItems, bundle);

            if (pager != null)
            {
                pager.Adapter = pagerAdapter;
                pager.PageSelected += OnPageSelected;
                // With three tabs the limit is 2, so all pages stay alive while the user swipes
                // between them.
                pager.OffscreenPageLimit = tabItems.Count - 1;
            }

            if (indicator != null)
                indicator.SetViewPager(pager);
        }

        /// <summary>
        /// Asks the adapter to reload the page at the newly selected position.
        /// </summary>
        private void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            if (pagerAdapter != null)
                pagerAdapter.Reload(e.Position);
        }

        /// <summary>
        /// Before the first load finishes, pagerAdapter is null and only the base callback runs.
        /// The same holds for the three callbacks below.
        /// </summary>
        protected override void OnResume()
        {
            if (pagerAdapter != null)
                pagerAdapter.OnResume(pager.CurrentItem);
            base.OnResume();
        }

        protected override void OnPause()
        {
            if (pagerAdapter != null)
                pagerAdapter.OnPause(pager.CurrentItem);
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            if (pagerAdapter != null)
                pagerAdapter.OnDestroy(pager.CurrentItem);
            base.OnDestroy();
        }

        public override void OnLowMemory()
        {
            if (pagerAdapter != null)
                pagerAdapter.OnLowMemory(pager.CurrentItem);
            base.OnLowMemory();
        }
    }
}
