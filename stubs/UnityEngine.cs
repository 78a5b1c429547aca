// Stand-in for the Unity engine, which is not rebuilt: only the members that src/ calls,
// plus GameObject.SendMessage. It has no frames, no scenes and no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
	public class Object
	{
		// this stand-in never unloads objects
		public static void DontDestroyOnLoad (Object target)
		{
		}
	}

	public class MonoBehaviour : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	public class GameObject : Object
	{
		private static readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject> ();
		private readonly List<MonoBehaviour> components = new List<MonoBehaviour> ();

		public GameObject (string name)
		{
			lock (objects) {
				objects [name] = this;
			}
		}

		/// <summary>
		/// Matches only an exact name in this registry, where a later object of that name replaces
		/// the earlier; Unity's Find also takes hierarchy paths.
		/// </summary>
		public static GameObject Find (string name)
		{
			lock (objects) {
				return objects.TryGetValue (name, out GameObject found) ? found : null;
			}
		}

		/// <summary>
		/// Awake and Start both run before this returns; Unity runs Start later, before the
		/// object's first frame.
		/// </summary>
		public T AddComponent<T> () where T : MonoBehaviour
		{
			T component = (T)Activator.CreateInstance (typeof(T), true);
			component.gameObject = this;
			components.Add (component);
			Run (component, "Awake");
			Run (component, "Start");
			return component;
		}

		public T GetComponent<T> () where T : MonoBehaviour
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		public void SendMessage (string methodName, object value = null)
		{
			int count = value == null ? 0 : 1;
			bool received = false;
			foreach (MonoBehaviour component in components.ToArray ()) {
				received |= Run (component, methodName, count, value == null ? null : new object[] { value });
			}
			if (!received) {
				Debug.Log ("SendMessage " + methodName + " has no receiver!");
			}
		}

		private static bool Run (MonoBehaviour component, string methodName, int count = 0, object[] args = null)
		{
			MethodInfo method = component.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault (m => m.Name == methodName && m.GetParameters ().Length == count);
			method?.Invoke (component, BindingFlags.DoNotWrapExceptions, null, args, null);
			return method != null;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset (byte[] bytes)
		{
			this.bytes = bytes;
		}

		public byte[] bytes { get; private set; }

		public string text {
			get { return Encoding.UTF8.GetString (bytes); }
		}
	}

	public static class Resources
	{
		// reads the file of that name, whatever its extension, from the Resources folder beside the program
		public static Object Load (string path, Type systemTypeInstance)
		{
			string folder = Path.Combine (AppContext.BaseDirectory, "Resources");
			string file = Directory.Exists (folder) ? Directory.GetFiles (folder, path + ".*").FirstOrDefault () : null;
			return file == null ? null : new TextAsset (File.ReadAllBytes (file));
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, string> prefs;

		private static string FilePath {
			get { return Path.Combine (Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		private static Dictionary<string, string> Prefs {
			get {
				if (prefs == null) {
					prefs = File.Exists (FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>> (File.ReadAllText (FilePath)) : new Dictionary<string, string> ();
				}
				return prefs;
			}
		}

		public static string GetString (string key, string defaultValue)
		{
			return Prefs.TryGetValue (key, out string value) ? value : defaultValue;
		}

		public static void SetString (string key, string value)
		{
			Prefs [key] = value;
		}

		public static void Save ()
		{
			File.WriteAllText (FilePath, JsonConvert.SerializeObject (Prefs));
		}
	}

	public static class Application
	{
		private static string dataPath;

		// a per-user data folder of this program
		public static string persistentDataPath {
			get {
				if (dataPath == null) {
					string name = Assembly.GetEntryAssembly ()?.GetName ().Name ?? "Player";
					dataPath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), name);
					Directory.CreateDirectory (dataPath);
				}
				return dataPath;
			}
		}

		public static string loadedLevelName { get; private set; } = string.Empty;

		// engine scenes are not written: any named scene counts as built
		public static bool CanStreamedLevelBeLoaded (string levelName)
		{
			return !string.IsNullOrEmpty (levelName);
		}

		/// <summary>
		/// Only records the name and logs it; no scene is loaded, unlike Unity.
		/// </summary>
		public static void LoadLevel (string name)
		{
			loadedLevelName = name;
			Debug.Log ("LoadLevel " + name);
		}
	}

	public static class Screen
	{
		public static int width {
			get { return Option ("-screen-width", 1280); }
		}

		public static int height {
			get { return Option ("-screen-height", 720); }
		}

		/// <summary>
		/// Unity reports the real screen; here the size comes from -screen-width or -screen-height
		/// arguments, else 1280 by 720.
		/// </summary>
		private static int Option (string name, int value)
		{
			string[] args = Environment.GetCommandLineArgs ();
			int index = Array.IndexOf (args, name);
			return index >= 0 && index + 1 < args.Length ? int.Parse (args [index + 1]) : value;
		}
	}
}
