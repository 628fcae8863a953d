/*
 * Sets up process-wide state when the Android app starts: OnCreate loads three shared typefaces
 * and starts App Center analytics and crash reporting. It also offers a Google Analytics tracker
 * factory and a static timer that, once StartTimer is called, asks UpdateManager to refresh data
 * every ten minutes.
 */
using Android.App;
using Android.Gms.Analytics;
using Android.Graphics;
using SybeDex.BL.Managers;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Square.Picasso;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Timers;

namespace SybeDex.Droid.Screens.Base
{
	[Application]
	public class App : Application
	{
		// application-wide fonts
		public static Typeface Bold;
		public static Typeface Medium;
		public static Typeface Regular;
        public static bool IsUniversal = false;
        public static string ClubCode;

		public static Tracker GetTracker()
		{
			// Each call builds a new tracker rather than caching one.
			var analytics = GoogleAnalytics.GetInstance(Application.Context);
            return analytics.NewTracker("UA-TRACKING-ID");
        }

		public App(IntPtr handle, Android.Runtime.JniHandleOwnership transfer): base (handle, transfer) {}

		public override void OnCreate()
		{
			base.OnCreate();

			// fonts
			Bold = AppUtils.GetFonts(this)["bold"];
			// These are static, so screens read them only after OnCreate has run; until then they
			// are null.
			Medium = AppUtils.GetFonts(this)["medium"];
			Regular = AppUtils.GetFonts(this)["regular"];

            Console.WriteLine("### MAIN INIT ###");
            AppCenter.Start("APPCENTER_APP_SECRET",
                   typeof(Analytics), typeof(Crashes));
        }

        private static Timer UpdateTimer;
        public static void StartTimer()
        {
            Console.WriteLine("### START UPDATE TIMER ###");
            // Ten minutes gives an interval of 600000 ms, and AutoReset makes Elapsed fire
            // repeatedly rather than once.
            UpdateTimer = new Timer(TimeSpan.FromMinutes(10).TotalMilliseconds);
            UpdateTimer.AutoReset = true;
            UpdateTimer.Elapsed += UpdateData;
            UpdateTimer.Start();
        }

        public static String Color = "#000000";

        private static async void UpdateData(Object sender, ElapsedEventArgs e)
        {
            Console.WriteLine("### UPDATE DATA ###");
            // The club code is re-read from settings on every tick, with an empty string when none
            // has been saved.
            await UpdateManager.Update(AppUtils.LoadSetting(AppConstants.CLUBCODE, ""), false);
        }
	}
}
