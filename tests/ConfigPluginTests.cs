/*
 * Tests the config plugin through the stub device: locale choice, a saved identifier, device facts
 * read from culture and environment variables, and the auth encryption and password hash. The
 * tests that change the current culture or environment variables put them back in finally blocks,
 * since that state is process-wide.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using DOF2.Plugins;
using UnityEngine;
using Xunit;

namespace DOF2.Tests
{
	public class ConfigPluginTests
	{
		private static ConfigPlugin Plugin {
			get { return ConfigPlugin.Instance; }
		}

		[Fact]
		public void LocaleIsTheDevicesWhenSupportedElseEnglish ()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			try {
				// The helper gives ko_KR for a Korean culture, while de-DE, which the plugin is
				// expected not to support, falls back to en_US.
				CultureInfo.CurrentCulture = new CultureInfo ("ko-KR");
				Assert.Equal ("ko_KR", DOF2Helper.Locale);
				CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
				Assert.Equal ("en_US", Plugin.GetLocale ());
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void IdentifierIsKeptAcrossRuns ()
		{
			string token = Guid.NewGuid ().ToString ();
			Plugin.SetIdentifier (token);
			// a new run: the stand-in reads its saved file again
			typeof(PlayerPrefs).GetField ("prefs", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, null);
			Assert.Equal (token, Plugin.GetIdentifier ());
		}

		[Fact]
		public void DeviceFactsComeFromTheDevice ()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// The stub device reads these two variables, so setting them here decides what the
			// plugin returns.
			Environment.SetEnvironmentVariable ("PUSH_TOKEN", "push-token");
			Environment.SetEnvironmentVariable ("PHONE_NUMBER", "010-1234-5678");
			try {
				CultureInfo.CurrentCulture = new CultureInfo ("ja-JP");
				Assert.Equal ("ja_JP", Plugin.GetCulture ());
				Assert.Equal ("push-token", Plugin.GetPushNotificationToken ());
				Assert.Equal ("010-1234-5678", Plugin.GetPhoneNumber ());
				// The log shows the version was asked of the device, and the answer must not be
				// Editor.
				Assert.Contains ("ConfigPlugin.getOSVersion()", Device.Log (() => Assert.NotEqual ("Editor", Plugin.GetOSVersion ())));
				Assert.Matches (@"^\d+(\.\d+)+$", Plugin.GetGameVersion ());
			} finally {
				CultureInfo.CurrentCulture = culture;
				Environment.SetEnvironmentVariable ("PUSH_TOKEN", null);
				Environment.SetEnvironmentVariable ("PHONE_NUMBER", null);
			}
		}

		[Fact]
		public void AuthCryptoRoundTripsThroughTheConnector ()
		{
			string text = "{\"id\":\"사용자\",\"pw\":\"비밀\"}";
			byte[] encrypted = Plugin.EncryptForAuthorize (text);
			Assert.NotEqual (Encoding.UTF8.GetBytes (text), encrypted);
			Assert.Equal (text, Plugin.DecryptForAuthorize (encrypted));
		}

		[Fact]
		public void AuthCryptoCoroutinesLeaveWhatThePlainCallsGive ()
		{
			string text = "코루틴 text";
			IEnumerator encrypt = Plugin.EncryptForAuthorizeCoroutine (text);
			// Stepping the coroutine by hand runs it to its end with no engine; its result is left
			// in EncryptedBytes, and likewise in DecryptedBytes below.
			while (encrypt.MoveNext ()) {
			}
			byte[] encrypted = Plugin.EncryptedBytes;
			Assert.Equal (Plugin.EncryptForAuthorize (text), encrypted);
			IEnumerator decrypt = Plugin.DecryptForAuthorizeCoroutine (encrypted);
			while (decrypt.MoveNext ()) {
			}
			Assert.Equal (text, Plugin.DecryptedBytes);
		}

		[Fact]
		public void InputThatDoesNotDecryptGivesNothing ()
		{
			// Five bytes that are no valid ciphertext must give an empty string, not an exception.
			Assert.Equal (string.Empty, Plugin.DecryptForAuthorize (new byte[] { 1, 2, 3, 4, 5 }));
		}

		[Fact]
		public void HashPasswordGivesSha256Hex ()
		{
			string hash = Plugin.HashPassword ("password1");
			// The expected value is the uppercase hex of SHA-256 over the UTF-8 bytes, since
			// Convert.ToHexString writes uppercase.
			Assert.Equal (Convert.ToHexString (SHA256.HashData (Encoding.UTF8.GetBytes ("password1"))), hash);
			Assert.Equal (hash, Plugin.HashPassword ("password1"));
			Assert.NotEqual (hash, Plugin.HashPassword ("password2"));
		}
	}
}
