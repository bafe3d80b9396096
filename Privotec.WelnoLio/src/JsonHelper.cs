/*
 * Wraps Newtonsoft.Json so that parse and serialize failures are logged and turned into default
 * values instead of exceptions.
 */
using Newtonsoft.Json;

namespace Privotec.WelnoLio
{
    public class JsonHelper
    {
        public static T DeserializeObjectByString<T>(string json)
        {
            try
            {
                // Null or empty input returns default(T) without logging: null for reference
                // types, zero for value types.
                if (string.IsNullOrEmpty(json))
                {
                    return default(T);
                }

                return JsonConvert.DeserializeObject<T>(json);
            }
            catch
            {
                // The whole input text is written to the error log.
                Logger.LogError("json字符串转换失败：" + json);
                return default(T);
            }
        }
        
        public static string SerializeObjectByModel(object model)
        {
            try
            {
                return JsonConvert.SerializeObject(model);
            }
            catch
            {
                // model.GetType() throws if model is null, but JsonConvert serializes null without error,
                // so this line is not reached then.
                Logger.LogError("对象转json字符串转换失败 类名：" + model.GetType().Name);
                return null;
            }
        }
    }
}
