/*
 * Fills the terms screen with translated text and a button in the app colour. Only the button's
 * handler sets a result. Leaving by back, which this class does not override, ends the activity
 * without Result.Ok, so the flag is not saved.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Screens.Conditions
{
    /// <summary>
    /// Terms shown on the first run. Accepting stores VIEWEDCONDITIONS, so later starts skip this
    /// screen, and reports Result.Ok to the splash.
    /// </summary>
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ConditionsActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Conditions);

            var text = FindViewById<TextView>(Resource.Id.text);
            text.Text = Extensions.Translate("voorwaarden");
            text.SetTypeface(App.Regular, TypefaceStyle.Normal);

            var button = FindViewById<TextView>(Resource.Id.button);
            button.SetBackgroundColor(Color.ParseColor(App.Color));
            button.SetTypeface(App.Bold, TypefaceStyle.Normal);
            button.Text = Extensions.Translate("knop_oke").ToUpper();
            button.Click += Accept;
        }

        private void Accept(object sender, EventArgs e)
        {
            // The flag is saved before Finish, so it is already stored when the caller handles the
            // result.
            AppUtils.SaveSetting(AppConstants.VIEWEDCONDITIONS, "true");
            // SetResult has to come before Finish for the caller to receive Result.Ok.
            SetResult(Result.Ok);
            Finish();
        }
    }
}
