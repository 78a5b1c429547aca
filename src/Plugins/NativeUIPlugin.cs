/*
 * Connects the game to an Android UI plugin in both directions. Outgoing methods forward requests
 * such as web view switches, purchases, picture picking, achievements and ads to the Java
 * singleton, and most skip the call when that object is missing. Public handler methods receive
 * string results from native code and raise the matching C# events. Initialize hands the Java side
 * this GameObject's name, which is how native messages find these handlers. ChangeToUnity is the
 * return path from web content into Unity scenes and writes DOF2Data.SceneParams.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DOF2.Plugins
{
	public class NativeUIPlugin : MonoBehaviour
	{
		private const string GAME_OBJECT_NAME = "DOF2.Plugins.NativeUIPlugin";
		private const string ANDROID_CLASS_NAME = "com.belredor.oberonsaga.plugins.NativeUIPlugin";

		#region singleton
		private static NativeUIPlugin instance;
		/// <summary>
		/// The handlers below raise these events. A result that arrives while an event has no
		/// subscriber is dropped, so subscribers must attach before the native result comes back.
		/// </summary>
		public event System.Action<string> ImagePickedCallback;
		public event System.Action<string> IapSuccessCallback;
		public event System.Action<string> IapFailCallback;
		public event System.Action<bool> SignInChackCallback;
		public event System.Action<bool> IsSignInChackCallback;
		public event System.Action OnBackPressedEvent;
		public event System.Action<bool> IsDirectPlayChackCallback;
		public event System.Action<string> PaymentTypeCallback;
		
		private AndroidJavaObject pluginObject;

		public static NativeUIPlugin Instance {
			get {
				if (instance == null) {
					GameObject gameObject = GameObject.Find (GAME_OBJECT_NAME);
					if (gameObject == null) {
						instance = new GameObject (GAME_OBJECT_NAME).AddComponent<NativeUIPlugin> ();
						// Initialize runs only when this call adds the component, so an existing
						// component found on the named GameObject keeps whatever plugin object it
						// already has.
						instance.Initialize();
					} else {
						instance = gameObject.GetComponent<NativeUIPlugin> ();
						if (instance == null) {
							instance = gameObject.AddComponent<NativeUIPlugin> ();
							instance.Initialize();
						}
					}
				}
				return instance;
			}
		}
		#endregion
		
		public void Initialize() {
			AndroidJavaClass jc = new AndroidJavaClass (ANDROID_CLASS_NAME);
			if (jc != null) {
				pluginObject = jc.CallStatic<AndroidJavaObject>("getInstance");
				// Passing GAME_OBJECT_NAME lets the Java side address this object when it sends
				// messages to the handler methods by name.
				pluginObject.Call("initialize", GAME_OBJECT_NAME);
			}

		}

		public void LoadedResources() {
			if (pluginObject != null) {
				pluginObject.Call ("loadedResources");
			}	
		}
		
		public void ChangeToWeb(string target) {
			DOF2Helper.Log ("Try to change to web: " + target);
			if (pluginObject != null) {
				pluginObject.Call ("changeToWeb", target);
			}	
		}

		public void BridgeToWeb(string target) {
			DOF2Helper.Log ("Bridge to Web");
			if (pluginObject != null) {
				pluginObject.Call ("bridgeToWeb", target);
			}	
		}
		
		public void ForceChangeWeb(string target) {
			DOF2Helper.Log ("Try to force change web: " + target);
			if (pluginObject != null) {
				pluginObject.Call ("forceChangeWeb", target);
			}	
		}

		public void ChangeToUnity (string data)
		{
			DOF2Helper.Log ("ChangeToUnity Raw data : " + data);

			// Replaces the whole dictionary; when data is empty, invalid JSON or an empty object,
			// it becomes {"target": "Init"}. A non-empty object without a target key makes the
			// lookup below throw KeyNotFoundException.
			DOF2Data.Instance.SceneParams = DOF2Helper.JsonDeserialize<Dictionary<string,object>> (data);
			if (DOF2Data.Instance.SceneParams == null || DOF2Data.Instance.SceneParams.Count == 0) {
				DOF2Data.Instance.SceneParams = new Dictionary<string,object> ();
				DOF2Data.Instance.SceneParams ["target"] = "Init";
			}
			string target = DOF2Data.Instance.SceneParams ["target"].ToString ();

			// Loads only scenes included in the build and not already loaded: target "Init" while
			// in Init does nothing, though SceneParams was still replaced.
			if (Application.CanStreamedLevelBeLoaded(target) && !Application.loadedLevelName.Equals(target)) {
				DOF2Helper.Log ("Open to scene: " + target);
				Application.LoadLevel (target);
			}
		}
		
		public void HideLoadingView() {
			if (pluginObject != null) {
				pluginObject.Call ("hideLoadingView");
			}
		}

		public void RequestInAppPurchase(string requestId) {
			if (pluginObject != null) {
				pluginObject.Call ("requestPurchase", requestId);
			}
		}
		
		public void RequestPicture() {
			if (pluginObject != null) {
				pluginObject.Call ("requestPicture");
			}
		}

		public void OnImagePicked(string base64) {
			if (ImagePickedCallback != null) {
				ImagePickedCallback(base64);
			}
		}

		public void OnIapSuccess(string json) {
			if (IapSuccessCallback != null) {
				IapSuccessCallback(json);
			}
		}

		public void OnIapFail(string message) {
			if (IapFailCallback != null) {
				IapFailCallback(string.Empty);
			}
		}

		public void onServicesSingIn()
		{
			if (pluginObject != null)
			{
				pluginObject.Call("onGooglePlayServicesSingIn");	
			}
		}
		
		public void onIsServicesSingIn()
		{
			if (pluginObject != null)
			{
				pluginObject.Call("onGooglePlayServicesIsSingIn");	
			}
		}

		public void onServicesSingOut()
		{
			if (pluginObject != null)
			{
				pluginObject.Call("onGooglePlayServicesSingOut");	
			}
		}

		public void onShowAchievement()
		{
			if (pluginObject != null)
			{
				pluginObject.Call("showAchievement");	
			}
		}

		public void onFinish()
		{
			if (pluginObject != null)
			{
				pluginObject.Call("forceFinish");	
			}
		}

		public void onSignInChack(string result)
		{
			// Case-sensitive substring test: "true" and "{"signedIn":true}" both count as signed
			// in, while anything else, including "True", counts as not signed in.
			bool signedIn = result.Contains("true");
			if (SignInChackCallback != null) {
				SignInChackCallback(signedIn);
			}
		}
		public void onIsSignInChack(string result)
		{
			bool signedIn = result.Contains("true");
			if (IsSignInChackCallback != null) {
				IsSignInChackCallback(signedIn);
			}
		}
		public void OnBackPressed()
		{
			// A subscriber fully takes over the back button; with none, the native side runs its
			// finish check.
			if (OnBackPressedEvent != null) {
				OnBackPressedEvent();
			} else {
				pluginObject.Call("onFinishCheck");
			}
		}


		public void getOption()
		{
			if (pluginObject != null)
			{
				pluginObject.Call("getOption");	
			}
		}

		public void onUserLandscape()
		{
			if (pluginObject != null)
			{
				pluginObject.Call("onUserLandscape");	
			}
		}

		public void onAdMobCtrl(bool ctrl)
		{
			if (pluginObject != null)
			{
				// True shows the native ad view, false hides it.
				if(ctrl){
					pluginObject.Call("onAdView_VISIBLE");	
				}else{
					pluginObject.Call("onAdView_INVISIBLE");	
				}
			}
		}

		//Tapjoy Start



		public void setIdTapjoy(string UserId)
		{
			if (pluginObject != null)
			{
				pluginObject.Call("setIdTapjoy",UserId);	
			}
		}

		public void onTapJoyCtrl()
		{
			if (pluginObject != null)
			{
				pluginObject.Call("onShowTapjoy");	
			}

		}
		//Tapjoy End


		//DirectPlay Start
		public void onReadyChackDirectPlay()
		{
			if (pluginObject != null)
			{
				pluginObject.Call("onReadyChackDirectPlay");
			}
		}
		public void onReadyDirectPlay(string result)
		{
			// Uses the same case-sensitive substring test for true as onSignInChack.
			bool ready = result.Contains("true");
			if (IsDirectPlayChackCallback != null) {
				IsDirectPlayChackCallback(ready);
			}
		}
		public void onShowDirectPlay()
		{

			if (pluginObject != null)
			{
				pluginObject.Call("onShowDirectPlay");
			}
		}
		//DirectPlay End

		public void onIncreaseAchievement(string achievement_id, int increase)
		{

			if (pluginObject != null)
			{
				pluginObject.Call("increaseAchievement", achievement_id, increase);	
			}
		}
		
		public void onUnlockAchievements(string achievement_id)
		{
			if (pluginObject != null)
			{
				pluginObject.Call("unlockAchievements", achievement_id);	
			}
		}
		//Payment Type Start
		public void getPaymentType(string paymentType)
		{
			// Any non-null, non-empty value from native code is replaced by one fixed string
			// before the callback; null or empty values pass through unchanged.
			if(!"".Equals(paymentType) && paymentType != null)
			{
				paymentType = "google";
			}
			if (PaymentTypeCallback != null) {
				PaymentTypeCallback.Invoke (paymentType);
			}
		}
		public void getPaymentType()
		{
			// Asks native code for the payment type; the answer comes back through the string
			// overload above, which raises PaymentTypeCallback.
			if (pluginObject != null)
			{
				pluginObject.Call("getPaymentType");
			}
		}
		//Payment Type End
	}
}
