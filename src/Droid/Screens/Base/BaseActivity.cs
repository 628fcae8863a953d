/*
 * Base activity for screens that tracks each screen as it starts and runs the runtime-permission
 * flow for location, camera and media storage. Each group follows one path. A public RequestX
 * method checks the grants. The private RequestXPermissions then either asks the system directly
 * or first shows an explanation dialog whose Ok button makes the request.
 * OnRequestPermissionsResult routes the answer by request code. A denied camera or storage request
 * leads to a dialog that can open the app settings, while a denied location request is only
 * logged. ScoreItem at the end pairs a match with its statistics.
 */
using Android;
using Android.App;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using System;
using SybeDex.BL;
using Android.Content;
using Android.Gms.Analytics;
using Android.Views;
using Android.Graphics;
using SybeDex.DAL.Data;
using Android.OS;
using Android.Support.V4.Content.PM;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Android.Content.PM;
using Android.Widget;
using Android.Runtime;
using Android.Graphics.Drawables;

namespace SybeDex.Droid.Screens.Base
{
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// The three request codes tell which permission group a system answer belongs to.
        /// ShowAlert and OnRequestPermissionsResult switch on them, so they must stay distinct, and
        /// any other code is passed to the base class.
        /// </summary>
        private const int REQUEST_LOCATION = 1002;
        private const int REQUEST_CAMERA = 1003;
        private const int REQUEST_LIBRARY = 1004;

        /// <summary>
        /// Each array is the full set asked for in one request for its group, so a single system
        /// prompt covers both permissions of a pair.
        /// </summary>
        private static readonly string[] REQUESTLOCATIONPERMISSIONS =
        {
            Manifest.Permission.AccessFineLocation,
            Manifest.Permission.AccessCoarseLocation
        };

        private static readonly string[] REQUESTCAMERAPERMISSIONS =
        {
            Manifest.Permission.Camera
        };

        private static readonly string[] REQUESTLIBRARYPERMISSIONS =
        {
            Manifest.Permission.WriteExternalStorage,
            Manifest.Permission.ReadExternalStorage
        };

        /// <summary>
        /// True only when both fine and coarse location are granted; if only one of them is granted
        /// the result is false.
        /// </summary>
        public bool HasLocationPermission()
        {
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) == Permission.Granted && ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessCoarseLocation) == Permission.Granted)
            {
                return true;
            }

            return false;
        }

        public bool HasCameraPermission()
        {
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Permission.Granted)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both read and write storage are needed; if either is missing the result is false.
        /// </summary>
        public bool HasLibraryPermission()
        {
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) == Permission.Granted && ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) == Permission.Granted)
            {
                return true;
            }

            return false;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Java's Class.toString returns "class " followed by the qualified name, so stripping
            // that prefix leaves only the name that is sent to tracking. A subclass therefore
            // reports under its own class name.
            AppUtils.Track(Class.ToString().Replace("class ", ""));
        }

        public void RequestLocation()
        {
            // Asks when either location permission is missing. When both are already granted,
            // nothing is requested and only a log line is written.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) != Permission.Granted || ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessCoarseLocation) != Permission.Granted)
            {
                Console.WriteLine("LOCATION permissions has NOT been granted. Requesting permissions.");
                RequestLocationPermissions();
            }
            else
            {
                Console.WriteLine("LOCATION permissions have already been granted. show location");
            }
        }

        private void RequestLocationPermissions()
        {
            // ShouldShowRequestPermissionRationale returns true after an earlier denial that did
            // not opt out of future prompts. In that case the explanation dialog comes first and
            // its Ok button makes the request; otherwise the system prompt appears at once.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.AccessFineLocation) || ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.AccessCoarseLocation))
            {
                ShowAlert("Locatie", "Uw locatie wordt gebruikt voor de kaart en om afstanden te bepalen", REQUEST_LOCATION);
            }
            else
            {
                ActivityCompat.RequestPermissions(this, REQUESTLOCATIONPERMISSIONS, REQUEST_LOCATION);
            }
        }

        public void RequestCamera()
        {
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) != Permission.Granted)
            {
                Console.WriteLine("CAMERA permissions has NOT been granted. Requesting permissions.");
                RequestCameraPermissions();
            }
            else
            {
                Console.WriteLine("CAMERA permissions have already been granted. show location");
            }
        }

        private void RequestCameraPermissions()
        {
            // Same rationale-then-request pattern as location, with the single camera permission.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera))
            {
                ShowAlert("Camera", "Om foto's & videos te maken heeft deze app de camera nodig", REQUEST_CAMERA);
            }
            else
            {
                ActivityCompat.RequestPermissions(this, REQUESTCAMERAPERMISSIONS, REQUEST_CAMERA);
            }
        }

        public void RequestLibrary()
        {
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) != Permission.Granted || ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) != Permission.Granted)
            {
                Console.WriteLine("LIBRARY permissions has NOT been granted. Requesting permissions.");
                RequestLibraryPermissions();
            }
            else
            {
                Console.WriteLine("LIBRARY permissions have already been granted. show location");
            }
        }

        private void RequestLibraryPermissions()
        {
            // If either storage permission needs a rationale, the explanation is shown before the
            // request.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.WriteExternalStorage) || ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.ReadExternalStorage))
            {
                ShowAlert("Media", "Om foto's & videos selecteren heeft deze app toegang nodig tot uw mediabibliotheek", REQUEST_LIBRARY);
            }
            else
            {
                ActivityCompat.RequestPermissions(this, REQUESTLIBRARYPERMISSIONS, REQUEST_LIBRARY);
            }
        }

        /// <summary>
        /// requestCode must be one of the three request codes. Any other value means tapping
        /// Ok requests nothing.
        /// </summary>
        private void ShowAlert(string title, string message, int requestCode)
        {
            var alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle(title);
            alert.SetMessage(message);
            // The dialog is not cancelable, so it can only close through Ok, which goes on to the
            // system request for the three known codes.
            alert.SetCancelable(false);
            alert.SetPositiveButton("Ok", (a, b) =>
            {
                // The lambda captures requestCode and maps it back to its permission array; for
                // example, REQUEST_CAMERA (1003) requests only the camera permission.
                switch (requestCode)
                {
                    case REQUEST_LIBRARY:
                        ActivityCompat.RequestPermissions(this, REQUESTLIBRARYPERMISSIONS, REQUEST_LIBRARY);
                        break;
                    case REQUEST_CAMERA:
                        ActivityCompat.RequestPermissions(this, REQUESTCAMERAPERMISSIONS, REQUEST_CAMERA);
                        break;
                    case REQUEST_LOCATION:
                        ActivityCompat.RequestPermissions(this, REQUESTLOCATIONPERMISSIONS, REQUEST_LOCATION);
                        break;
                }
            });
            alert.Show();
        }

        /// <summary>
        /// Shown after a denial. Annuleren just closes the dialog, and Instellingen hands off to
        /// AppUtils.ShowSettings so the user can switch the permission on by hand.
        /// </summary>
        private void ShowRationale(string title, string message)
        {
            var alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle(title);
            alert.SetMessage(message);
            alert.SetCancelable(false);
            alert.SetNegativeButton("Annuleren", (a, b) => { });
            alert.SetPositiveButton("Instellingen", (a, b) =>
            {
                AppUtils.ShowSettings(this);
            });
            alert.Show();
        }

        /// <summary>
        /// Results for every request made by this class arrive here. AppUtils.VerifyPermissions
        /// judges success from grantResults alone, and the permissions array is only used when an
        /// unknown code is passed on.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == REQUEST_LOCATION)
            {
                Console.WriteLine("LOCATION Received response for permission request.");

                // Check if the only required permission has been granted
                if (AppUtils.VerifyPermissions(grantResults))
                {
                    Console.WriteLine("LOCATION permission has now been granted.");
                }
                else
                {
                    // A location denial ends here with a log line; unlike camera and storage, no
                    // settings dialog follows.
                    Console.WriteLine("LOCATION permission has NOT been granted.");
                }
            }
            else if (requestCode == REQUEST_CAMERA)
            {
                Console.WriteLine("CAMERA Received response for permission request.");

                // Check if the only required permission has been granted
                if (AppUtils.VerifyPermissions(grantResults))
                {
                    Console.WriteLine("CAMERA permission has now been granted.");
                }
                else
                {
                    Console.WriteLine("CAMERA permission has NOT been granted.");

                    // Every camera denial shows this settings dialog, whatever the reason for the
                    // denial.
                    ShowRationale("Camera", "Om foto's en video's te maken dient u bij machtigingen Camera aan te zetten.");
                }
            }
            else if (requestCode == REQUEST_LIBRARY)
            {
                Console.WriteLine("LIBRARY Received response for permission request.");

                // Check if the only required permission has been granted
                if (AppUtils.VerifyPermissions(grantResults))
                {
                    Console.WriteLine("LIBRARY permission has now been granted.");
                }
                else
                {
                    Console.WriteLine("LIBRARY permission has NOT been granted.");

                    ShowRationale("Media", "Om foto's & videos selecteren uit uw bibliotheek dient u bij machtigingen Opslag aan te zetten.");
                }
            }
            else
            {
                // Codes other than the three above go to the base implementation unchanged.
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }
    }

    /// <summary>
    /// Pairs a match with its statistics so that both travel together as one item.
    /// </summary>
    public class ScoreItem
    {
        public SybeDex.BL.Match Match { get; set; }

        public MatchStatistics MatchStats { get; set; }
    }
}
