// Stand-in for the JsonFx library, which no registry serves: the two members that src/ calls,
// handing the work on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace Pathfinding.Serialization.JsonFx
{
	public static class JsonReader
	{
		public static T Deserialize<T> (string value)
		{
			return JsonConvert.DeserializeObject<T> (value);
		}
	}

	public static class JsonWriter
	{
		public static string Serialize (object data)
		{
			return JsonConvert.SerializeObject (data);
		}
	}
}
