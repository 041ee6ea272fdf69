// Stand-in for LitJson, which NuGet does not serve: JsonMapper hands on to System.Text.Json.
using System.Text.Json;

namespace LitJson
{
	public static class JsonMapper
	{
		public static T ToObject<T> (string json)
		{
			return JsonSerializer.Deserialize<T> (json);
		}

		public static string ToJson (object obj)
		{
			return JsonSerializer.Serialize (obj, obj.GetType ());
		}
	}
}
