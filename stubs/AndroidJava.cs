// Stand-in for the engine's Android bridge and for the device behind it: one object for each Java
// plugin class. The device is this machine, with no store, no sign-in, no ads, no SIM and no push
// service, and it answers so. Every call it gets is logged as ClassName.method(args).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected readonly string className;
		private string receiver;

		internal AndroidJavaObject (string className)
		{
			this.className = className;
		}

		/// <summary>
		/// Unity's Call runs the Java method; this stub only logs it and, for a few names, answers
		/// at once by SendMessage to the object named at initialize.
		/// </summary>
		public void Call (string methodName, params object[] args)
		{
			Log (methodName, args);
			switch (methodName) {
			case "initialize":
				receiver = (string)args [0];
				break;
			case "requestPurchase":
				Answer ("OnIapFail", (string)args [0]);
				break;
			case "onGooglePlayServicesSingIn":
				Answer ("onSignInChack", "false");
				break;
			case "onGooglePlayServicesIsSingIn":
				Answer ("onIsSignInChack", "false");
				break;
			case "onReadyChackDirectPlay":
				Answer ("onReadyDirectPlay", "false");
				break;
			case "getPaymentType":
				Answer ("getPaymentType", string.Empty);
				break;
			}
		}

		public T Call<T> (string methodName, params object[] args)
		{
			Log (methodName, args);
			switch (methodName) {
			case "getCulture":
			case "getLocale":
				return (T)(object)CultureInfo.CurrentCulture.Name.Replace ('-', '_');
			case "getOSVersion":
				return (T)(object)RuntimeInformation.OSDescription;
			case "getGameVersion":
				return (T)(object)Assembly.GetEntryAssembly ()?.GetName ().Version?.ToString ();
			case "getPushNotificationToken":
				return (T)(object)(Environment.GetEnvironmentVariable ("PUSH_TOKEN") ?? string.Empty);
			case "getPhoneNumber":
				return (T)(object)(Environment.GetEnvironmentVariable ("PHONE_NUMBER") ?? string.Empty);
			}
			return default(T);
		}

		protected void Log (string methodName, object[] args)
		{
			Debug.Log (className + "." + methodName + "(" + string.Join (", ", args) + ")");
		}

		private void Answer (string methodName, string message)
		{
			GameObject target = receiver == null ? null : GameObject.Find (receiver);
			target?.SendMessage (methodName, message);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		private static readonly Dictionary<string, AndroidJavaObject> devices = new Dictionary<string, AndroidJavaObject> ();

		public AndroidJavaClass (string className) : base (className)
		{
		}

		/// <summary>
		/// Unity calls the Java static method; here only getInstance answers, with one shared
		/// object per class name.
		/// </summary>
		public T CallStatic<T> (string methodName, params object[] args)
		{
			Log (methodName, args);
			if (methodName != "getInstance") {
				return default(T);
			}
			lock (devices) {
				if (!devices.TryGetValue (className, out AndroidJavaObject device)) {
					devices [className] = device = new AndroidJavaObject (className);
				}
				return (T)(object)device;
			}
		}
	}
}
