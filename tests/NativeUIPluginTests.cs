/*
 * Tests the native UI plugin against the stub Android device: outgoing calls are checked in the
 * captured log, and device answers are faked with SendMessage to the plugin's GameObject. The stub
 * device answers sign-in, direct-play, purchase and payment-type requests at once, so those
 * callbacks fire before the call returns.
 */
using System;
using System.IO;
using DOF2.Plugins;
using UnityEngine;
using Xunit;

namespace DOF2.Tests
{
	public static class Device
	{
		// what reached the device, read from the log on standard output
		public static string Log (Action action)
		{
			// Works because the stub Debug.Log writes to Console.Out and the stub device logs each
			// call; the finally restores the console even when the action throws.
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter ();
			Console.SetOut (log);
			try {
				action ();
			} finally {
				Console.SetOut (console);
			}
			return log.ToString ();
		}
	}

	public class NativeUIPluginTests
	{
		private static NativeUIPlugin Plugin {
			get { return NativeUIPlugin.Instance; }
		}

		private static void Send (string method, string message = null)
		{
			// The plugin's GameObject is named after its full type name, the same name it hands
			// the device at initialize.
			GameObject.Find ("DOF2.Plugins.NativeUIPlugin").SendMessage (method, message);
		}

		[Fact]
		public void NavigationReachesTheDevice ()
		{
			string log = Device.Log (() => {
				Plugin.Initialize ();
				Plugin.LoadedResources ();
				Plugin.ChangeToWeb ("shop");
				Plugin.BridgeToWeb ("bridge");
				Plugin.ForceChangeWeb ("force");
				Plugin.HideLoadingView ();
			});
			// Each plugin method shows up as the device method it calls, with the same arguments
			// in order.
			Assert.Contains ("NativeUIPlugin.initialize(DOF2.Plugins.NativeUIPlugin)", log);
			Assert.Contains ("NativeUIPlugin.loadedResources()", log);
			Assert.Contains ("NativeUIPlugin.changeToWeb(shop)", log);
			Assert.Contains ("NativeUIPlugin.bridgeToWeb(bridge)", log);
			Assert.Contains ("NativeUIPlugin.forceChangeWeb(force)", log);
			Assert.Contains ("NativeUIPlugin.hideLoadingView()", log);
		}

		[Fact]
		public void ChangeToUnityLoadsTheTargetOrInit ()
		{
			Assert.NotNull (Plugin);
			// The target key names the scene to load and the rest lands in SceneParams; an empty
			// message falls back to Init.
			Send ("ChangeToUnity", "{\"target\":\"Shop\",\"item\":5}");
			Assert.Equal ("Shop", Application.loadedLevelName);
			Assert.Equal (5, DOF2Data.Instance.SceneParams ["item"].ToInt ());
			Send ("ChangeToUnity", string.Empty);
			Assert.Equal ("Init", DOF2Data.Instance.SceneParams ["target"]);
			Assert.Equal ("Init", Application.loadedLevelName);
		}

		[Fact]
		public void PurchaseIsRefusedAndAnswersRaiseEvents ()
		{
			string failed = null, succeeded = null, paymentType = null;
			Plugin.IapFailCallback += value => failed = value;
			Plugin.IapSuccessCallback += value => succeeded = value;
			Plugin.PaymentTypeCallback += value => paymentType = value;
			Assert.Contains ("NativeUIPlugin.requestPurchase(gem_100)", Device.Log (() => Plugin.RequestInAppPurchase ("gem_100")));
			// The stub device refuses every purchase through OnIapFail, and the fail callback is
			// expected to get an empty string, with no success.
			Assert.Equal (string.Empty, failed);
			Assert.Null (succeeded);
			Send ("OnIapSuccess", "{\"id\":\"gem_100\"}");
			Assert.Equal ("{\"id\":\"gem_100\"}", succeeded);
			Plugin.getPaymentType ();
			Assert.Equal (string.Empty, paymentType);
			Send ("getPaymentType", "store");
			// A device answer of store is expected to reach the callback as google.
			Assert.Equal ("google", paymentType);
		}

		[Fact]
		public void PictureIsRequestedAndPickedImageRaisesCallback ()
		{
			string picked = null;
			Plugin.ImagePickedCallback += value => picked = value;
			Assert.Contains ("NativeUIPlugin.requestPicture()", Device.Log (Plugin.RequestPicture));
			// The picked image text reaches the callback unchanged.
			Send ("OnImagePicked", "aGVsbG8=");
			Assert.Equal ("aGVsbG8=", picked);
		}

		[Fact]
		public void PlayServicesCallsReachTheDeviceAndAnswersRaiseEvents ()
		{
			bool? signedIn = null, isSignedIn = null;
			Plugin.SignInChackCallback += value => signedIn = value;
			Plugin.IsSignInChackCallback += value => isSignedIn = value;
			string log = Device.Log (() => {
				Plugin.onServicesSingIn ();
				Plugin.onIsServicesSingIn ();
				Plugin.onServicesSingOut ();
				Plugin.onShowAchievement ();
				Plugin.onIncreaseAchievement ("first_win", 2);
				Plugin.onUnlockAchievements ("first_win");
			});
			// The device answered false during the calls above, so these are set before any Send.
			Assert.False (signedIn);
			Assert.False (isSignedIn);
			Assert.Contains ("NativeUIPlugin.onGooglePlayServicesSingOut()", log);
			Assert.Contains ("NativeUIPlugin.showAchievement()", log);
			Assert.Contains ("NativeUIPlugin.increaseAchievement(first_win, 2)", log);
			Assert.Contains ("NativeUIPlugin.unlockAchievements(first_win)", log);
			Send ("onSignInChack", "true");
			Send ("onIsSignInChack", "true");
			Assert.True (signedIn);
			Assert.True (isSignedIn);
		}

		[Fact]
		public void BackButtonRaisesEventOrAsksTheDevice ()
		{
			// With no OnBackPressedEvent listener the plugin asks the device to check finishing;
			// this needs every other test to leave the event empty, hence the removal in finally.
			Assert.Contains ("NativeUIPlugin.onFinishCheck()", Device.Log (() => Send ("OnBackPressed")));
			int pressed = 0;
			Action listener = () => pressed++;
			Plugin.OnBackPressedEvent += listener;
			try {
				// With a listener, the press raises the event once and the device is not asked.
				Assert.DoesNotContain ("onFinishCheck", Device.Log (() => Send ("OnBackPressed")));
				Assert.Equal (1, pressed);
			} finally {
				Plugin.OnBackPressedEvent -= listener;
			}
			Assert.Contains ("NativeUIPlugin.forceFinish()", Device.Log (Plugin.onFinish));
		}

		[Fact]
		public void OptionsLandscapeAdsAndTapjoyReachTheDevice ()
		{
			string log = Device.Log (() => {
				Plugin.getOption ();
				Plugin.onUserLandscape ();
				Plugin.onAdMobCtrl (true);
				Plugin.onAdMobCtrl (false);
				Plugin.setIdTapjoy ("user1");
				Plugin.onTapJoyCtrl ();
			});
			Assert.Contains ("NativeUIPlugin.getOption()", log);
			Assert.Contains ("NativeUIPlugin.onUserLandscape()", log);
			// onAdMobCtrl maps true to the VISIBLE call and false to the INVISIBLE one.
			Assert.Contains ("NativeUIPlugin.onAdView_VISIBLE()", log);
			Assert.Contains ("NativeUIPlugin.onAdView_INVISIBLE()", log);
			Assert.Contains ("NativeUIPlugin.setIdTapjoy(user1)", log);
			Assert.Contains ("NativeUIPlugin.onShowTapjoy()", log);
		}

		[Fact]
		public void DirectPlayCheckRaisesCallbackAndShowReachesTheDevice ()
		{
			bool? ready = null;
			Plugin.IsDirectPlayChackCallback += value => ready = value;
			Plugin.onReadyChackDirectPlay ();
			// The stub answers false during the call, so the callback has run before it returns.
			Assert.False (ready);
			Send ("onReadyDirectPlay", "true");
			Assert.True (ready);
			Assert.Contains ("NativeUIPlugin.onShowDirectPlay()", Device.Log (Plugin.onShowDirectPlay));
		}
	}
}
