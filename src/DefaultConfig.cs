/*
 * A plain settings object, filled from the bundled DefaultConfig JSON resource.
 */
namespace DOF2
{
	public class DefaultConfig
	{
		public DefaultConfig ()
		{
		}
		
		public string AuthServer {
			get;
			set;
		}
		
		public int ResourceRetryCount {
			get;
			set;	
		}
		
		public string SocialPlugin {
			get;
			set;	
		}
	}
}
