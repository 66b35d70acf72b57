// Stand-in for the Unity engine: serialization attributes and JsonUtility (handed on to System.Text.Json).
using System;
using System.Text.Json;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public static class JsonUtility
	{
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string ToJson(object obj)
		{
			return JsonSerializer.Serialize(obj, obj.GetType(), options);
		}

		/// <summary>
		/// Like Unity, text that is not JSON of that shape throws ArgumentException.
		/// </summary>
		public static T FromJson<T>(string json)
		{
			try
			{
				return JsonSerializer.Deserialize<T>(json, options);
			}
			catch (JsonException e)
			{
				throw new ArgumentException(e.Message, e);
			}
		}
	}
}
