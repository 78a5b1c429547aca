/*
 * Keeps one data object alive across scene loads. The first Instance access finds or creates a
 * GameObject by name, attaches this component and loads config and message tables from bundled
 * resources. The object also holds the game server address stored after authorization, and a
 * scene-parameter dictionary that NativeUIPlugin.ChangeToUnity replaces when switching scenes.
 */
using DOF2.Plugins;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace DOF2
{
	public class DOF2Data : MonoBehaviour
	{
		private const string GAME_OBJECT_NAME = "DOF2.DOF2Data";
		
		#region singleton
		private static DOF2Data instance;
		
		/// <summary>
		/// Creates the component only when neither the cached field nor a component on the named
		/// GameObject exists. LoadInitialConfig runs only in those creation branches, so an
		/// existing component that is found is returned as is.
		/// </summary>
		public static DOF2Data Instance {
			get {
				if (instance == null) {
					GameObject gameObject = GameObject.Find (GAME_OBJECT_NAME);
					if (gameObject == null) {
						instance = new GameObject (GAME_OBJECT_NAME).AddComponent<DOF2Data> ();
						instance.LoadInitialConfig ();
					} else {
						instance = gameObject.GetComponent<DOF2Data> ();
						if (instance == null) {
							instance = gameObject.AddComponent<DOF2Data> ();
							instance.LoadInitialConfig ();
						}
					}
				}
				return instance;
			}
		}
		#endregion
		
		private void Awake ()
		{
			// Survives level loads so server info and SceneParams persist. Unity runs Awake inside
			// AddComponent, so SceneParams is already an empty dictionary before Instance returns.
			DontDestroyOnLoad (this.gameObject);
			SceneParams = new Dictionary<string, object> ();
		}
		
		public string GameServerHost {
			get;
			private set;
		}
		
		public int GameServerPort {
			get;
			private set;
		}
		
		public Dictionary<string, object> SceneParams {
			get;
			set;
		}
		
		public DefaultConfig Config {
			get;
			private set;
		}
		
		public Dictionary<string, Dictionary<string, Dictionary<string, string>>> Messages {
			get;
			private set;
		}
		
		#region AuthServerHelper
		public bool IsAuthorized {
			get { return GameServerHost != null; }
		}		
		
		public void SetGameServerInfo (string host, int port)
		{
			GameServerHost = host;
			GameServerPort = port;
		}
		#endregion AuthServerHelper
		
		private void LoadInitialConfig ()
		{
			Config = DOF2Helper.JsonDeserialize<DefaultConfig> ((Resources.Load ("DefaultConfig", typeof(TextAsset)) as TextAsset).text);
			Messages = DOF2Helper.JsonDeserialize<Dictionary<string, Dictionary<string, Dictionary<string, string>>>> (Encoding.UTF8.GetString ((Resources.Load ("DefaultMessage", typeof(TextAsset)) as TextAsset).bytes));
			
			DOF2Helper.Log ("LoadInitialConfig, Auth Server: " + Config.AuthServer);
			DOF2Helper.Log ("LoadInitialConfig, Social Plugin: " + Config.SocialPlugin);
		}
		
	}
}
