using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace Privotec.Util
{
	public class JsonHelper
	{
		public const string STATUSCODE = "status_code";

		public const string DATA = "data";

		public const string LINEID = "line_id";

		public const string VERSION = "version";

		/// <summary>
		/// Returns null for empty input, and also returns null after logging when parsing fails.
		/// The input has to be a JSON object, because an array or a scalar fails AsObject.
		/// </summary>
		public static JsonObject GetJObjectByString(string json)
		{
			JsonObject result;
			try
			{
				if (string.IsNullOrEmpty(json))
				{
					result = null;
				}
				else
				{
					result = JsonNode.Parse(json).AsObject();
				}
			}
			catch
			{
				LogHelper.Quote.LogError("json字符串转换失败：" + json);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Empty input and bad JSON both return default(T), which is null for reference types.
		/// Callers must check for it. isLog false leaves a parse failure out of the log, for
		/// replies that may not be JSON.
		/// </summary>
		public static T DeserializeObjectByString<T>(string json, bool isLog = true)
		{
			T result;
			try
			{
				if (string.IsNullOrEmpty(json))
				{
					result = default(T);
				}
				else
				{
					result = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
				}
			}
			catch
			{
				if (isLog)
				{
					LogHelper.Quote.LogError("json字符串转换失败：" + json);
				}
				result = default(T);
			}
			return result;
		}

		public static string SerializeObjectByModel(object t)
		{
			string result;
			try
			{
				if (t == null)
				{
					result = null;
				}
				else
				{
					result = Newtonsoft.Json.JsonConvert.SerializeObject(t);
				}
			}
			catch
			{
				// t cannot be null at this point, since null input never reaches the serializer.
				LogHelper.Quote.LogError("对象转json字符串转换失败 类名：" + t.GetType().Name);
				result = null;
			}
			return result;
		}

		public static void SaveJsonFile<T>(T obj, string filePath) where T : new()
		{
			try
			{
				// If serialization fails, nothing is written and the existing file is kept.
				string json = JsonHelper.SerializeObjectByModel(obj);
				if (json == null)
				{
					LogHelper.Quote.LogError("保存json文件失败：" + filePath);
					return;
				}
				File.WriteAllText(filePath, json);
			}
			catch (Exception ex)
			{
				LogHelper.Quote.LogError(ex.ToString());
			}
		}

		/// <summary>
		/// SaveJsonFile for any value, such as a plain string, that has no parameterless
		/// constructor.
		/// </summary>
		public static void SaveJsonFileAllType<T>(T obj, string filePath)
		{
			try
			{
				string json = JsonHelper.SerializeObjectByModel(obj);
				if (json == null)
				{
					LogHelper.Quote.LogError("保存json文件失败：" + filePath);
					return;
				}
				File.WriteAllText(filePath, json);
			}
			catch (Exception ex)
			{
				LogHelper.Quote.LogError(ex.ToString());
			}
		}

		/// <summary>
		/// success is true only when the file exists and was read. The result can still be null if
		/// the file holds the JSON literal null. A missing or unreadable file yields a new T, never
		/// null.
		/// </summary>
		public static T ReadJsonFileData<T>(string filePath, out bool success) where T : new()
		{
			T result;
			try
			{
				if (File.Exists(filePath))
				{
					T t = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath));
					success = true;
					result = t;
				}
				else
				{
					success = false;
					result = Activator.CreateInstance<T>();
				}
			}
			catch (Exception ex)
			{
				LogHelper.Quote.LogError(ex.ToString());
				success = false;
				result = Activator.CreateInstance<T>();
			}
			return result;
		}
	}
}
