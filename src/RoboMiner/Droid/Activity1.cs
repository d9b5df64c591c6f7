/*
 * Hosts the game on Android. It builds a full-screen layout with the game view and a banner ad
 * above it, wires the game's ad, purchase, finish, keyboard and vibration hooks to platform
 * services, then runs the game. At startup a background task asks in-app billing whether the
 * adfree item is owned, stores the answer on World.Current and shows or hides the banner on the UI
 * thread. Key-downs on the game view drive music volume and, while a modal is open, feed Enter,
 * Delete and single-letter keys to the GUI.
 */
using System;
using System.Threading.Tasks;

using RoboMiner2;

using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

using Microsoft.Xna.Framework;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Content;
using Android.Media;
using Android.Gms.Ads;
using Android.Views.InputMethods;



namespace RoboMiner.Droid
{
	// The main game activity
	[Activity(Label = "Robo Miner 2", MainLauncher = true, Icon = "@drawable/Icon", Theme = "@style/Theme.Splash", AlwaysRetainTaskState = true, 
		LaunchMode = Android.Content.PM.LaunchMode.SingleInstance, 
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape, 
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenLayout | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class Activity1 : Microsoft.Xna.Framework.AndroidGameActivity
	{
		Game1 game;
		View _view;
		AdView adview;


		protected override void OnCreate (Bundle bundle)
		{
			// init that thing
			base.OnCreate(bundle);

            // Registers this activity and its saved state with the current-activity plugin before
            // any billing call below is started.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, bundle);

			// Window features must be requested before SetContentView, which runs further down.
			RequestWindowFeature (WindowFeatures.NoTitle);
			Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
			Window.DecorView.SystemUiVisibility = ((StatusBarVisibility)(SystemUiFlags.HideNavigation | SystemUiFlags.LayoutFullscreen | SystemUiFlags.ImmersiveSticky));

            game = new Game1();
            game.ShowAd += Game_ShowAd;
            game.PurchaseAdFreeHandler += Game_PurchaseAdFreeHandler;
            World.Current.ShowKeyboardHandler = ShowKeyboard;

            // Marks the ad-free purchase as offered on this platform; whether it was bought is
            // filled in later by CheckAdFreeWrapper.
            World.Current.can_purchase_addfree = true;

			// The game's Android view comes from its service container so it can be placed in the
			// layout and receive key events.
			_view = (View) game.Services.GetService (typeof(View));

			// vibrate
			Vibrator vibrator = (Vibrator)GetSystemService(Context.VibratorService);
			// Only a device that reports a vibrator gets a VibroAndroid; otherwise game.Vibro is
			// not assigned here.
			if (vibrator != null && vibrator.HasVibrator)
				game.Vibro = new VibroAndroid (vibrator);

            // Finishing the game kills the whole process instead of only closing the activity.
            game.Finished += Game_Finished;
			
			var layout = new RelativeLayout (this);
			// -1 is match_parent for both width and height; the black background shows wherever
			// the game view does not cover.
			layout.LayoutParameters = new ViewGroup.LayoutParams (-1, -1);
			layout.SetGravity (Android.Views.GravityFlags.Left | Android.Views.GravityFlags.Bottom);
			layout.SetBackgroundColor (Android.Graphics.Color.Black);


            var canvaslayout = new LinearLayout (this);
            canvaslayout.WeightSum = 1f;
            canvaslayout.Orientation = Android.Widget.Orientation.Vertical;
            canvaslayout.SetGravity (GravityFlags.Center);
            layout.AddView (canvaslayout);

            var canvaslayoutparams = new LinearLayout.LayoutParams (-1, -1);
            // Weight 1 out of WeightSum 1 lets the game view take all the height the banner leaves
            // free.
            canvaslayoutparams.Weight = 1;

            // add game
            canvaslayout.AddView (_view, canvaslayoutparams);

            // prepare ads
            adview = new AdView (this);
            adview.AdUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
            adview.AdSize = AdSize.SmartBanner;

            // Index 0 puts the banner first, above the game view, in the vertical layout.
            canvaslayout.AddView (adview, 0);

			SetContentView (layout);

            _view.KeyPress += View_KeyPress;

            // The ownership check runs off the UI thread so billing calls do not hold up startup.
            Task.Factory.StartNew (() => CheckAdFreeWrapper());


            // run the game
            game.Run ();
		}

        /// <summary>
        /// Async void because it is an event handler. A completed purchase hides the banner; any
        /// other outcome shows it and loads a fresh ad.
        /// </summary>
        async void Game_PurchaseAdFreeHandler ()
        {
            // show the purchase window
            bool purchase = await PurchaseAdFree ();

            // remove ads
            Game_ShowAd (!purchase);
        }

        /// <summary>
        /// Billing results arrive as activity results, so they are forwarded to the billing
        /// implementation after the base handling.
        /// </summary>
        protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult (requestCode, resultCode, data);

            // hand over the billing result to the billing implementation
            InAppBillingImplementation.HandleActivityResult (requestCode, resultCode, data);
        }

        void Game_Finished ()
        {
            Android.OS.Process.KillProcess (Android.OS.Process.MyPid ());
        }

        /// <summary>
        /// Showing makes the banner visible and loads a new request on every call; Gone removes it
        /// from layout, so the weighted game view grows into its space.
        /// </summary>
        void Game_ShowAd (bool show)
        {
            if (show) {
                adview.Visibility = ViewStates.Visible;

                // prepare request with testdevice
                var test_request = new AdRequest.Builder ().AddTestDevice ("TEST_DEVICE_ID").Build ();
                adview.LoadAd (test_request);
            } else {
                adview.Visibility = ViewStates.Gone;
            }
        }

        void SetImmersive ()
        {
            Window.DecorView.SystemUiVisibility = ((StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen | SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen | SystemUiFlags.ImmersiveSticky));
        }

        /// <summary>
        /// Reapplies immersive mode each time the window regains focus; losing focus changes
        /// nothing.
        /// </summary>
        public override void OnWindowFocusChanged (bool hasFocus)
        {
            base.OnWindowFocusChanged (hasFocus);
            if (hasFocus) {
                SetImmersive ();
            }

        }

        /// <summary>
        /// Interception of key down events
        /// </summary>
        void View_KeyPress (object sender, View.KeyEventArgs e)
        {
            // Only key-down events are handled, so each press acts once and not again on release.
            if (e.Event.Action != KeyEventActions.Down)
                return;

            var key = e.KeyCode;
            var world = World.Current;

            // volume control
            if (key == Keycode.VolumeUp) {
                // The volume keys are checked before the modal branch, so they adjust the music
                // stream and show the system volume UI even while a modal is open.
                AudioManager amanager = (AudioManager)_view.Context.GetSystemService (Context.AudioService);
                amanager.AdjustStreamVolume (Stream.Music, Adjust.Raise, VolumeNotificationFlags.ShowUi);
            } else if (key == Keycode.VolumeDown) {
                AudioManager amanager = (AudioManager)_view.Context.GetSystemService (Context.AudioService);
                amanager.AdjustStreamVolume (Stream.Music, Adjust.Lower, VolumeNotificationFlags.ShowUi);
            }
            // control for modals
            else if (world.gui.HasModal) {
                // Enter and Delete are translated to the XNA Enter and Back keys that the GUI
                // handler takes.
                if (key == Keycode.Enter) {
                    world.gui.KeyUpHandler (Microsoft.Xna.Framework.Input.Keys.Enter);
                } else if (key == Keycode.Del) {
                    world.gui.KeyUpHandler (Microsoft.Xna.Framework.Input.Keys.Back);
                } else if (key.ToString ().Length == 1) {
                    // Keycode.A becomes 'A'; keys whose names are longer than one character, such
                    // as Num5 or Space, are dropped.
                    char ch = key.ToString () [0];
                    world.gui.KeyUpCharHandler (ch);
                }
            }
        }

        /// <summary>
        /// Returns true only when the store reports the adfree item as Purchased. Unsupported
        /// billing, a failed connect, a null result, any other state or an exception all give
        /// false.
        /// </summary>
        async Task<bool> PurchaseAdFree ()
        {
            if (!CrossInAppBilling.IsSupported)
                return false;

            var billing = CrossInAppBilling.Current;

            try {
                if (!await billing.ConnectAsync (ItemType.InAppPurchase))
                    return false;

                var purchase = await billing.PurchaseAsync("adfree", ItemType.InAppPurchase, "");
                if (purchase == null)
                    return false;
                else if (purchase.State == PurchaseState.Purchased)
                    return true;
            }
            catch(Exception e) {
                
            } finally {
                // Runs after a connect attempt on every path, including an early return or an
                // exception.
                await billing.DisconnectAsync ();
            }

            return false;
        }

        /// <summary>
        /// Runs on a worker task. The flag is set there, but the banner change is posted to the UI
        /// thread because views may only be changed on it.
        /// </summary>
        async Task CheckAdFreeWrapper ()
        {
            var result = await CheckAdfree ();
            World.Current.is_ad_free = result;
            RunOnUiThread (() => {
                Game_ShowAd (!result);
            });
        }

        /// <summary>
        /// Returns true when any owned in-app purchase has the product id adfree. The outer catch
        /// also turns exceptions from the support check or the disconnect into false.
        /// </summary>
        async Task<bool> CheckAdfree ()
        {
            try {
                if (!CrossInAppBilling.IsSupported)
                    return false;

                var billing = CrossInAppBilling.Current;

                try {
                    if (!await billing.ConnectAsync (ItemType.InAppPurchase))
                        return false;

                    var purchases = await billing.GetPurchasesAsync (ItemType.InAppPurchase);
                    if (purchases == null)
                        return false;

                    // Returns on the first match, so duplicate entries for the product make no
                    // difference.
                    foreach (var p in purchases) {
                        if (p.ProductId == "adfree") {
                            return true;
                        }
                    }
                    return false;
                }
                catch (Exception e) {
                    
                }
                finally {
                    await billing.DisconnectAsync ();
                }
            }
            catch {
                
            }
            return false;
        }

        /// <summary>
        /// Called through World.Current.ShowKeyboardHandler with true to show the soft keyboard for
        /// the game view and false to hide it.
        /// </summary>
        void ShowKeyboard (bool val)
        {
            View g = game.Services.GetService<View> ();

            // Editing Text, show keyboard
            if (val) {
                var imm = Application.GetSystemService ("input_method") as InputMethodManager;
                // The toggle is only the fallback: after a forced show that worked it would hide
                // the keyboard again.
                if (!imm.ShowSoftInput (g, ShowFlags.Forced))
                    imm.ToggleSoftInput (ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
                // Otherwise, Hide
            } else {
                var imm = Application.GetSystemService ("input_method") as InputMethodManager;
                // Hiding goes through the game view's window token, so the view must be attached
                // to a window.
                imm.HideSoftInputFromWindow (g.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }

        /// <summary>
        /// Adapts the platform vibrator to IVibro. On Android O and later it builds VibrationEffect
        /// objects; earlier versions use the older Vibrate overloads.
        /// </summary>
        class VibroAndroid : IVibro {

            Vibrator vibrator;

            public VibroAndroid (Vibrator vibrator)
            {
                this.vibrator = vibrator;
            }

            /// <summary>
            /// Repeat index 0 loops the whole pattern from its start until Reset or Pause(true)
            /// cancels it.
            /// </summary>
            void IVibro.RepeatPattern (long[] pattern)
            {
                if (this.vibrator != null) {
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                        vibrator.Vibrate (VibrationEffect.CreateWaveform (pattern, 0));
                    else
                        vibrator.Vibrate (pattern, 0);
                }
            }

            void IVibro.Reset ()
            {
                if (this.vibrator != null) {
                    vibrator.Cancel ();
                }
            }

            void IVibro.Single (long duration)
            {
                if (this.vibrator != null) {
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                        vibrator.Vibrate (VibrationEffect.CreateOneShot (duration, VibrationEffect.DefaultAmplitude));
                    else
                        vibrator.Vibrate (duration);
                }
            }

            /// <summary>
            /// Nothing happens per frame, because the platform times the vibration itself.
            /// </summary>
            public void Update (float seconds)
            {
                
            }

            /// <summary>
            /// Pausing cancels any running vibration; unpausing does not restart it.
            /// </summary>
            void IVibro.Pause (bool state)
            {
                if (state && this.vibrator != null) {
                    vibrator.Cancel ();
                }
            }
        }
    }
}
