/*
 * Tests the shared helpers and the data singleton against the stub engine: boot and config,
 * conversions, CRC-32, zip extraction, JSON, AES, timestamps, storage paths and the screen class.
 * Parallel runs are off for the whole test assembly, since tests share singletons, the current
 * culture, environment variables and the swapped Console.Out. Archives are built in memory by Zip
 * and extracted into fresh temporary folders or the resources path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DOF2.Plugins;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace DOF2.Tests
{
	public class HelperTests
	{
		private enum Color { Red, Green }

		[Fact]
		public void BootLoadsConfigAndMessagesOnce ()
		{
			DOF2Data data = DOF2Data.Instance;
			Assert.StartsWith ("http://localhost", data.Config.AuthServer);
			Assert.Equal (3, data.Config.ResourceRetryCount);
			Assert.False (string.IsNullOrEmpty (data.Config.SocialPlugin));
			Assert.Equal ("확인", data.Messages ["ko_KR"] ["Common"] ["OK"]);
			// Instance is expected to make a GameObject named after the type's full name carrying
			// the component, and to return that same object on later calls.
			Assert.Same (data, GameObject.Find ("DOF2.DOF2Data").GetComponent<DOF2Data> ());
			Assert.Same (data, DOF2Data.Instance);
		}

		[Fact]
		public void GameServerSessionAuthorizesOnceSet ()
		{
			Assert.NotNull (DOF2Data.Instance.SceneParams);
			Assert.False (DOF2Data.Instance.IsAuthorized);
			DOF2Data.Instance.SetGameServerInfo ("localhost", 9000);
			Assert.True (DOF2Data.Instance.IsAuthorized);
			Assert.Equal ("localhost", DOF2Data.Instance.GameServerHost);
			Assert.Equal (9000, DOF2Data.Instance.GameServerPort);
		}

		[Fact]
		public void ConversionsParseAndFallBack ()
		{
			Assert.Equal (Color.Green, ((object)"1").ToEnum<Color> ());
			Assert.True (((object)"True").ToBool ());
			Assert.True (((object)null).ToBool (true));
			Assert.Equal (7, ((object)"7").ToShort ());
			Assert.Equal (5, ((object)string.Empty).ToShort (5));
			Assert.Equal (42, ((object)"42").ToInt ());
			// Decimal text is truncated, so 3.7 gives 3; unreadable text gives the default 0 and
			// null gives the fallback.
			Assert.Equal (3, ((object)"3.7").ToInt ());
			Assert.Equal (0, ((object)"abc").ToInt ());
			Assert.Equal (-1, ((object)null).ToInt (-1));
			Assert.Equal (2.5f, ((object)"2.5").ToFloat ());
			Assert.Equal (9f, ((object)"abc").ToFloat (9f));
			Assert.Equal (1.1, ((object)"1.1").ToDouble ());
			Assert.Equal (2.0, ((object)null).ToDouble (2f));
			Assert.Equal (18446744073709551615UL, ((object)"18446744073709551615").ToULong ());
			Assert.Equal (4UL, ((object)"abc").ToULong (4));
		}

		[Fact]
		public void Crc32OfBytesAndFileAgree ()
		{
			byte[] bytes = Encoding.ASCII.GetBytes ("123456789");
			string file = Path.GetTempFileName ();
			File.WriteAllBytes (file, bytes);
			// 0xCBF43926 is the standard CRC-32 check value for the ASCII digits 123456789; it
			// exceeds int.MaxValue, so the unchecked cast makes it negative.
			Assert.Equal (unchecked((int)0xCBF43926), DOF2Helper.Crc32 (bytes));
			Assert.Equal (DOF2Helper.Crc32 (bytes), DOF2Helper.Crc32 (file));
		}

		private static byte[] Zip (params string[] names)
		{
			MemoryStream memory = new MemoryStream ();
			using (ZipOutputStream zip = new ZipOutputStream (memory)) {
				foreach (string name in names) {
					zip.PutNextEntry (new ZipEntry (name));
					// Each entry holds its own name as content; writing name.Length bytes matches
					// the UTF-8 byte count only because every name here is ASCII.
					zip.Write (Encoding.UTF8.GetBytes (name), 0, name.Length);
				}
			}
			return memory.ToArray ();
		}

		[Fact]
		public void UnzipSkipsJunkAndEscapingEntries ()
		{
			// A fresh GUID folder with pack below it lets the escaping entry's target, one level
			// above pack, be checked without touching other files.
			string target = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString (), "pack");
			Directory.CreateDirectory (target);
			DOF2Helper.Unzip (target, Zip ("data/a.txt", "__MACOSX/data/a.txt", ".hidden", "data/Thumbs.db", "a.meta", "data/../../escape.txt"));
			Assert.Equal ("data/a.txt", File.ReadAllText (Path.Combine (target, "data", "a.txt")));
			Assert.Equal (new [] { Path.Combine (target, "data", "a.txt") }, Directory.GetFiles (target, "*", SearchOption.AllDirectories));
			Assert.False (File.Exists (Path.Combine (target, "..", "escape.txt")));
		}

		[Fact]
		public void UnzipFileAndStreamIntoResourcesPath ()
		{
			string file = Path.GetTempFileName ();
			File.WriteAllBytes (file, Zip ("fromfile.txt"));
			DOF2Helper.Unzip (file, false);
			DOF2Helper.Unzip (new ZipInputStream (new MemoryStream (Zip ("stream/fromstream.txt"))));
			// ResourcesPath is joined by plain concatenation here, so it must end with a
			// separator.
			Assert.True (File.Exists (DOF2Helper.ResourcesPath + "fromfile.txt"));
			Assert.True (File.Exists (Path.Combine (DOF2Helper.ResourcesPath, "stream", "fromstream.txt")));

			string nested = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString (), "file.txt");
			DOF2Helper.CreateDirectoryFromPath (nested);
			Assert.True (Directory.Exists (Path.GetDirectoryName (nested)));
		}

		[Fact]
		public void JsonRoundTripsAndDefaultsOnBadInput ()
		{
			string json = DOF2Helper.JsonSerialize (new Dictionary<string, int> { { "a", 1 } });
			Assert.Equal (1, DOF2Helper.JsonDeserialize<Dictionary<string, int>> (json) ["a"]);
			Assert.Null (DOF2Helper.JsonSerialize<object> (null));
			Assert.Equal (0, DOF2Helper.JsonDeserialize<int> (string.Empty));
			Assert.Null (DOF2Helper.JsonDeserialize<Dictionary<string, int>> ("{not json"));
		}

		[Fact]
		public void AesRoundTripsAndGivesNullOnBadInput ()
		{
			byte[] encrypted = DOF2Helper.EncryptAES ("비밀 secret");
			Assert.NotEqual (Encoding.UTF8.GetBytes ("비밀 secret"), encrypted);
			Assert.Equal ("비밀 secret", DOF2Helper.DecryptAES (encrypted));
			Assert.Equal (new [] { 1, 2 }, DOF2Helper.DecryptAES<int[]> (DOF2Helper.EncryptAES (new [] { 1, 2 })));
			Assert.Null (DOF2Helper.EncryptAES ((string)null));
			Assert.Null (DOF2Helper.DecryptAES ((byte[])null));
			// Three bytes cannot be a whole AES ciphertext, so decryption gives null, as do the
			// null inputs above.
			Assert.Null (DOF2Helper.DecryptAES (new byte[] { 1, 2, 3 }));
		}

		[Fact]
		public void TimestampRoundTrips ()
		{
			// Timestamps are whole seconds since the Unix epoch, read back as UTC, and converting
			// back gives the same number.
			DateTime time = DOF2Helper.DateTimeFromTimestamp (1700000000);
			Assert.Equal (new DateTime (2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), time);
			Assert.Equal (1700000000, DOF2Helper.TimestampFromDateTime (time));
		}

		[Fact]
		public void StoragePathsLieInTheDataFolder ()
		{
			// DocumentPath is persistentDataPath plus a trailing separator, and ResourcesPath lies
			// beneath it and must already exist.
			Assert.Equal (Application.persistentDataPath + Path.DirectorySeparatorChar, DOF2Helper.DocumentPath);
			Assert.StartsWith (DOF2Helper.DocumentPath, DOF2Helper.ResourcesPath);
			Assert.True (Directory.Exists (DOF2Helper.ResourcesPath));
		}

		[Fact]
		public void ScreenRatioOfWideScreenIsSmartphone ()
		{
			// Holds only with the stub's default 1280 by 720 screen, when no -screen-width or
			// -screen-height arguments are given.
			Assert.Equal (ScreenRatio.SMARTPHONE, DOF2Helper.ScreenRatio);
		}
	}
}
