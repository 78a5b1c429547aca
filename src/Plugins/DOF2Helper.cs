using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using Pathfinding.Serialization.JsonFx;

using ICSharpCode.SharpZipLib.Zip;

namespace DOF2.Plugins
{
	public class DOF2Helper
	{
		private const bool DEBUG = false;
		
		private static readonly byte[] KEY = Encoding.UTF8.GetBytes ("REPLACE_WITH_32_BYTE_AES_KEY___!");
		private static readonly byte[] INITIALIZED_VECTOR = Encoding.UTF8.GetBytes ("REPLACE_WITH_IV!");
		
		#region Logging
		public static void Log (string message)
		{
			#pragma warning disable 0162
			if (DEBUG) {
				UnityEngine.Debug.Log (message);
			}
			#pragma warning restore 0162
		}
		
		public static void Log (byte[] bytes)
		{
			if (DEBUG) {
				for (int i = 0; i < bytes.Length; i++) {
					UnityEngine.Debug.Log ("DOF2 Log byte [" + i.ToString () + "] : " + bytes [i]);
				}
			}
		}
		#endregion
		
		public static int Crc32 (byte[] bytes)
		{
			ICSharpCode.SharpZipLib.Checksum.Crc32 crc32 = new ICSharpCode.SharpZipLib.Checksum.Crc32 ();
			crc32.Update (bytes);
			return (int)crc32.Value;
		}
		
		public static int Crc32 (string filepath)
		{
			ICSharpCode.SharpZipLib.Checksum.Crc32 crc32 = new ICSharpCode.SharpZipLib.Checksum.Crc32 ();
			using (FileStream fs = File.OpenRead (filepath)) {
				int size = 8192;
				int readedSize;
				byte[] bytes = new byte[size];
				while ((readedSize = fs.Read (bytes, 0, size)) > 0) {
					crc32.Update (new ArraySegment<byte> (bytes, 0, readedSize));
				}
			}
			return (int)crc32.Value;
		}
		
		public static void CreateDirectoryFromPath (string path)
		{
			string directory = Path.GetDirectoryName (path);
			if (directory.Length > 0 && !directory.Contains ("__MACOSX") && !directory.StartsWith (".")
				&& !Directory.Exists (directory)) {
				Log ("Create Directory: " + directory);
				Directory.CreateDirectory (directory);
			}
		}
		
		#region Unzip
		public static void Unzip (string filename, bool afterDelete)
		{
			afterDelete = false;
			Unzip (new ZipInputStream (File.OpenRead (filename)));
			if (afterDelete) {
				File.Delete (filename);
			}
		}
		
		public static void Unzip (byte[] bytes)
		{
			Unzip (ResourcesPath, bytes);
		}
		
		public static void Unzip (string targetPath, byte[] bytes)
		{
			Unzip (targetPath, new ZipInputStream (new MemoryStream (bytes)));
		}
		
		public static void Unzip (ZipInputStream zipStream)
		{
			Unzip (ResourcesPath, zipStream);
		}
		
		public static void Unzip (string targetPath, ZipInputStream zipStream)
		{
			ZipEntry entry;
			try {
				while ((entry = zipStream.GetNextEntry ()) != null) {
					string directoryName = Path.GetDirectoryName (entry.Name);
					string filename = Path.GetFileName (entry.Name);
					string targetDirectory = Path.Combine (targetPath, directoryName);
					string targetFilename = Path.Combine (targetPath, entry.Name);
					if (!IsInsideDirectory (targetPath, targetFilename)) {
						continue;
					}
					if ((directoryName.Length > 0 && (directoryName.Contains ("__MACOSX") || directoryName.StartsWith ("."))) || (filename.Length > 0 && (filename.StartsWith (".") || filename.ToLower ().Contains ("thumbs.db") || filename.EndsWith (".meta")))) {
						continue;
					} else {
						if (directoryName.Length > 0 && !Directory.Exists (targetDirectory)) {
							#if DEVELOP
							Log ("Make Dir: " + targetDirectory);
							#endif
							Directory.CreateDirectory (targetDirectory);
						}
				
						if (File.Exists(targetFilename))
							File.Delete(targetFilename);
					
						if (filename.Length > 0) {
							#if DEVELOP
							Log ("extract to " + targetFilename);
							#endif
							using (FileStream fileWriter = File.Create (targetFilename)) {
								int size = int.MaxValue;
								byte[] data = new byte[2048];
								while (true) {
									size = zipStream.Read (data, 0, data.Length);
									if (size > 0) {
										fileWriter.Write(data, 0, size);
									} else {
										break;
									}
								}
							}
						}
					}
				
				}
			} finally {
				zipStream.Close ();
			}
		}
		
		private static bool IsInsideDirectory (string basePath, string path)
		{
			string fullBase = Path.GetFullPath (string.IsNullOrEmpty (basePath) ? "." : basePath);
			if (!fullBase.EndsWith (Path.DirectorySeparatorChar.ToString ())) {
				fullBase += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath (string.IsNullOrEmpty (path) ? "." : path);
			return fullPath.StartsWith (fullBase, StringComparison.Ordinal)
				|| (fullPath + Path.DirectorySeparatorChar).Equals (fullBase, StringComparison.Ordinal);
		}
		#endregion
		
		#region encryption and cryptography etc
		public static string JsonSerialize<T> (T jsonObject)
		{
			string jsonString = null;
			try {
				if (jsonObject != null) {
					jsonString = JsonWriter.Serialize (jsonObject);
				}
			} catch (Exception) {
			}
			return jsonString;
		}
		
		public static T JsonDeserialize<T> (string jsonString)
		{
			T jsonObject = default(T);
			if (jsonString == null || jsonString.Equals (string.Empty)) {
				return jsonObject;
			}
			try {
				jsonObject = JsonReader.Deserialize<T> (jsonString);
			} catch (Exception) {
			}
			return jsonObject;
		}
		
		public static byte[] EncryptAES<T> (T original)
		{
			return EncryptAES (JsonSerialize<T> (original));
		}
		
		public static T DecryptAES<T> (byte[] encrypted)
		{
			return JsonDeserialize<T> (DecryptAES (encrypted));
		}
		
		public static byte[] EncryptAES (string original)
		{
			if (original == null) {
				return null;
			}
			RijndaelManaged rm = new RijndaelManaged ();
			rm.Mode = CipherMode.CBC;
			rm.Padding = PaddingMode.PKCS7;
			rm.KeySize = 128;
			rm.BlockSize = 128;
			rm.Key = KEY;
			rm.IV = INITIALIZED_VECTOR;
			try {
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes (original);
				System.Security.Cryptography.ICryptoTransform crypt = rm.CreateEncryptor ();
				byte[] encrypted = crypt.TransformFinalBlock (bytes, 0, bytes.Length);
				rm.Clear ();
				return encrypted;
			} catch (Exception e) {
				Log ("Error: " + e.Message);
				return null;
			}
		}
		
		public static string DecryptAES (byte[] encrypted)
		{
			if (encrypted == null) {
				return null;
			}
			RijndaelManaged rm = new RijndaelManaged ();
			rm.Mode = CipherMode.CBC;
			rm.Padding = PaddingMode.PKCS7;
			rm.KeySize = 128;
			rm.BlockSize = 128;
			rm.Key = KEY;
			rm.IV = INITIALIZED_VECTOR;
			try {
				System.Security.Cryptography.ICryptoTransform crypt = rm.CreateDecryptor ();
				byte[] original = crypt.TransformFinalBlock (encrypted, 0, encrypted.Length);
				rm.Clear ();
				return System.Text.Encoding.UTF8.GetString (original);
			} catch (Exception e) {
				Log ("Error: " + e.Message);
				return null;
			}
		}

		#endregion

		public static DateTime DateTimeFromTimestamp (int timestamp)
		{
			return new System.DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds (timestamp);
		}
		
		public static int TimestampFromDateTime (DateTime datetime)
		{
			return (int)Math.Floor ((datetime - new System.DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
		}
		
		#region AssetBundles Path
		private static string _documentPath = null;
		private static string _resourcesPath;
		private static ScreenRatio _screenratio;
		
		public static string DocumentPath {
			get {
				if (_documentPath == null)
					_documentPath = Application.persistentDataPath + Path.DirectorySeparatorChar;
				return _documentPath;
			}
		}
			

		public static string ResourcesPath {
			get {
				if (_resourcesPath == null) {
					_resourcesPath = new StringBuilder (DocumentPath).Append ("Resources").Append (Path.DirectorySeparatorChar).ToString ();
	
					if (!Directory.Exists (_resourcesPath)) {
						Directory.CreateDirectory (_resourcesPath);
					}
				}
				return _resourcesPath;
			}
		}
		#endregion AssetBundles Path
		
		public static string Locale {
			get { 
				return ConfigPlugin.Instance.GetLocale ();
			}
		}

		
		public static ScreenRatio ScreenRatio {
			get {
				if (_screenratio == ScreenRatio.NONE) {
					int screenratio = (int)((float)Screen.width / Screen.height * 1000000f);

					Log (new StringBuilder ("Screen width: ").Append (Screen.width).Append (", height: ").Append (Screen.height).Append (", ratio: ").Append (screenratio).ToString ());
					int ratio16x9 = 1777777;
					int ratio4x3 = 1333333;
					int ratio3x2 = 1500000;
					int diff16x9 = Math.Abs (screenratio - ratio16x9);
					int diff4x3 = Math.Abs (screenratio - ratio4x3);
					int diff3x2 = Math.Abs (screenratio - ratio3x2);
					int diff_min = Math.Min (Math.Min (diff16x9, diff4x3), diff3x2);
					_screenratio = diff_min == diff3x2 ? ScreenRatio.TABLET : diff_min == diff4x3 ? ScreenRatio.PHABLET : ScreenRatio.SMARTPHONE;
					Log ("ratio : " + _screenratio.ToString ());
				}
				return _screenratio;
			}
		}
	}
}
