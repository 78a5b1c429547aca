/*
 * Bridges device information and authentication crypto. An Android-side singleton supplies
 * culture, locale, versions and tokens, with fixed fallbacks when no Java object was obtained. A
 * native library encrypts, decrypts and hashes byte buffers through unmanaged memory. Results can
 * be handed between a coroutine and a worker thread through the EncryptedBytes and DecryptedBytes
 * properties, which all callers of the single instance share. The login token is kept in
 * PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace DOF2.Plugins
{
	public class ConfigPlugin : MonoBehaviour
	{
		private const string GAME_OBJECT_NAME = "DOF2.Plugins.ConfigPlugin";
		private const string ANDROID_CLASS_NAME = "com.belredor.oberonsaga.plugins.ConfigPlugin";
		
		/// <summary>
		/// Each native call takes an input pointer and length, writes its output to the given
		/// buffer, and writes the output length as a 32-bit int at the last pointer.
		/// </summary>
		[DllImport("UnityConnector")] static extern int encrypt_auth_data(IntPtr plain, uint plain_length, IntPtr encrypted, IntPtr encrypted_length);
		[DllImport("UnityConnector")] static extern int decrypt_auth_data(IntPtr encrypted, uint encrypted_length, IntPtr plain, IntPtr plain_length);
		[DllImport("UnityConnector")] static extern int hash_password(IntPtr plain, uint plain_length, IntPtr encrypted, IntPtr encrypted_length);
		
		#region singleton
		private static ConfigPlugin instance;
		
		private AndroidJavaObject pluginObject;
		
		/// <summary>
		/// GetLocale returns only these locale codes; any other falls back to en_US.
		/// </summary>
		private List<string> supportedList = new List<string> { "ko_KR", "en_US", "ja_JP", "zh_CN", "zh_TW" }; 
		
		private ConfigPlugin ()
		{
			AndroidJavaClass jc = new AndroidJavaClass (ANDROID_CLASS_NAME);
			if (jc != null) {
				pluginObject = jc.CallStatic<AndroidJavaObject> ("getInstance");
			}
		}
		
		/// <summary>
		/// Reuses a component found on the named GameObject before creating one. The Java object is
		/// fetched in the constructor, not in Awake.
		/// </summary>
		public static ConfigPlugin Instance {
			get {
				if (instance == null) {
					GameObject gameObject = GameObject.Find (GAME_OBJECT_NAME);
					if (gameObject == null) {
						instance = new GameObject (GAME_OBJECT_NAME).AddComponent<ConfigPlugin> ();
					} else {
						instance = gameObject.GetComponent<ConfigPlugin> ();
						if (instance == null) {
							instance = gameObject.AddComponent<ConfigPlugin> ();
						}
					}
				}
				return instance;
			}
		}
		#endregion
		
		#region get data
		public string GetIdentifier ()
		{
			// Returns an empty string until SetIdentifier has stored a token; Save writes it to
			// disk immediately rather than at application quit.
			return PlayerPrefs.GetString ("DOF2_TOKEN", string.Empty);
		}
		
		public void SetIdentifier (string token)
		{
			PlayerPrefs.SetString ("DOF2_TOKEN", token);
			PlayerPrefs.Save ();
		}
		
		public string GetCulture ()
		{
			string culture = "en_US";
			if (pluginObject != null) {
				culture = pluginObject.Call<string> ("getCulture");
			}
			return culture;
		}
		
		public string GetLocale ()
		{
			string locale = "en_US";
			if (pluginObject != null) {
				locale = pluginObject.Call<string> ("getLocale");
			}
			// For example, a device locale of fr_FR is replaced by en_US, while ja_JP passes
			// through.
			if (supportedList.IndexOf (locale) < 0) {
				return "en_US";
			}
			return locale;
		}
		
		public string GetGameVersion ()
		{
			string version = "1.0.0";
			if (pluginObject != null) {
				version = pluginObject.Call<string> ("getGameVersion");
			}
			return version;
		}
		
		public string GetOSVersion ()
		{
			string os = "Editor";
			if (pluginObject != null) {
				os = pluginObject.Call<string> ("getOSVersion");
			}
			return os;
		}
		
		public string GetPushNotificationToken ()
		{
			string token = "Editor";

			if (pluginObject != null) {
				token = pluginObject.Call<string> ("getPushNotificationToken");
			}
			return token;
		}
		
		public string GetPhoneNumber ()
		{
			string number = "000-0000-0000";
			if (pluginObject != null) {
				number = pluginObject.Call<string> ("getPhoneNumber");
			}
			return number;
		}
		#endregion	
		
		public byte[] EncryptedBytes {
			get;
			private set;
		}
		
		public string DecryptedBytes {
			get;
			private set;
		}
		
		public IEnumerator EncryptForAuthorizeCoroutine (string request)
		{
			EncryptedBytes = EncryptForAuthorize (request);
			yield return null;
		}
		
		private void EncryptForAuthorizeOnThread ()
		{
			DOF2Helper.Log ("Start Encrypt for authorize");
			EncryptedBytes = EncryptForAuthorize (DecryptedBytes);
			DOF2Helper.Log ("End Encrypt for authorize, size: " + EncryptedBytes.Length);
		}
		
		public IEnumerator DecryptForAuthorizeCoroutine (byte[] request)
		{
			// The input is parked in the shared property because the thread method takes no
			// arguments. The coroutine yields each frame while the thread runs, so the main thread
			// is not blocked. Afterwards the plaintext is left in DecryptedBytes and the input is
			// cleared.
			EncryptedBytes = request;
			System.Threading.Thread thread = new System.Threading.Thread (DecryptForAuthorizeOnThread);
			thread.Start ();
			while (thread.IsAlive) {
				yield return 1;
			}
			thread.Join ();
			EncryptedBytes = null;
		}
		
		private void DecryptForAuthorizeOnThread ()
		{
			DOF2Helper.Log ("Start Encrypt for authorize");
			DecryptedBytes = DecryptForAuthorize (EncryptedBytes);
			DOF2Helper.Log ("End Encrypt for authorize, size: " + DecryptedBytes.Length);
		}
		
		public string HashPassword (string pw)
		{
			byte[] bytes = Encoding.UTF8.GetBytes (pw);
			IntPtr request = Marshal.AllocHGlobal (bytes.Length);
			// The output buffer is the input size plus 512 bytes, and the native hash must not
			// write more. The 8-byte slot holds the result length, read as a 32-bit int.
			IntPtr receive = Marshal.AllocHGlobal (bytes.Length + 512);
			IntPtr length = Marshal.AllocHGlobal (8);
			Marshal.Copy (bytes, 0, request, bytes.Length);
	
			hash_password (request, (uint)bytes.Length, receive, length);
			int resultLength = Marshal.ReadInt32 (length);
	
			byte[] result = new byte[resultLength];
	
			Marshal.Copy (receive, result, 0, resultLength);
	
			Marshal.FreeHGlobal (request);
			Marshal.FreeHGlobal (receive);
			Marshal.FreeHGlobal (length);
	
			// Formats the digest as uppercase hex without dashes: bytes 0xAB, 0x01 give "AB01".
			return BitConverter.ToString (result).Replace ("-", String.Empty);
		}
		

		public byte[] EncryptForAuthorize (string request)
		{
			byte[] bytes = Encoding.UTF8.GetBytes (request);
			IntPtr plain = Marshal.AllocHGlobal (bytes.Length);
			// Same contract as HashPassword: at most the input length plus 512 bytes of
			// ciphertext.
			IntPtr encrypted = Marshal.AllocHGlobal (bytes.Length + 512);
			IntPtr resultLength = Marshal.AllocHGlobal (8);
			Marshal.Copy (bytes, 0, plain, bytes.Length);

			encrypt_auth_data (plain, (uint)bytes.Length, encrypted, resultLength);
			int lengthEncrypted = Marshal.ReadInt32 (resultLength);

			byte[] result = new byte[lengthEncrypted];

			
			Marshal.Copy (encrypted, result, 0, lengthEncrypted);

			Marshal.FreeHGlobal (plain);
			Marshal.FreeHGlobal (encrypted);
			Marshal.FreeHGlobal (resultLength);

			return result;
		}
		
		public string DecryptForAuthorize (byte[] request)
		{
			IntPtr encrypted = Marshal.AllocHGlobal (request.Length);
			// The plaintext buffer matches the ciphertext size, so decrypted output is expected to
			// be no longer than its input.
			IntPtr plain = Marshal.AllocHGlobal (request.Length);
			IntPtr resultLength = Marshal.AllocHGlobal (8);
			Marshal.Copy (request, 0, encrypted, request.Length);

			decrypt_auth_data (encrypted, (uint)request.Length, plain, resultLength);
			int lengthDecrypted = Marshal.ReadInt32 (resultLength);

			byte[] result = new byte[lengthDecrypted];

			Marshal.Copy (plain, result, 0, lengthDecrypted);

			Marshal.FreeHGlobal (encrypted);
			Marshal.FreeHGlobal (plain);
			Marshal.FreeHGlobal (resultLength);
			
			return Encoding.UTF8.GetString (result);
		}
	}


	
}
