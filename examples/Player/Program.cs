// Plays the engine's part and no more: boots the scripts as the first scene would, then delivers
// the device's messages, read as lines "<GameObject> <Method> [message]", with SendMessage,
// as UnitySendMessage does. It ends at the end of input.
using System;
using DOF2.Plugins;
using UnityEngine;

namespace DOF2.Player
{
	public static class Program
	{
		public static void Main (string[] args)
		{
			DOF2Data data = DOF2Data.Instance;
			NativeUIPlugin plugin = NativeUIPlugin.Instance;
			ConfigPlugin config = ConfigPlugin.Instance;
			Debug.Log ("Auth Server: " + data.Config.AuthServer);
			Debug.Log ("Locale: " + config.GetLocale ());

			plugin.ImagePickedCallback += value => Debug.Log ("ImagePickedCallback " + value);
			plugin.IapSuccessCallback += value => Debug.Log ("IapSuccessCallback " + value);
			plugin.IapFailCallback += value => Debug.Log ("IapFailCallback " + value);
			plugin.SignInChackCallback += value => Debug.Log ("SignInChackCallback " + value);
			plugin.IsSignInChackCallback += value => Debug.Log ("IsSignInChackCallback " + value);
			plugin.OnBackPressedEvent += () => Debug.Log ("OnBackPressedEvent");
			plugin.IsDirectPlayChackCallback += value => Debug.Log ("IsDirectPlayChackCallback " + value);
			plugin.PaymentTypeCallback += value => Debug.Log ("PaymentTypeCallback " + value);

			string line;
			while ((line = Console.ReadLine ()) != null) {
				string[] parts = line.Split (new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				GameObject target = parts.Length < 2 ? null : GameObject.Find (parts [0]);
				if (target == null) {
					Debug.Log ("Expected <GameObject> <Method> [message], with a GameObject that exists: " + line);
					continue;
				}
				try {
					target.SendMessage (parts [1], parts.Length > 2 ? parts [2] : null);
				} catch (Exception e) {
					Debug.Log (e);
				}
			}
		}
	}
}
