/*
 * Reads and writes single INI values by section and key. Reads parse the whole file through
 * IniHelper with spaces trimmed, and writes go through WinApi.WritePrivateProfileString.
 * GetInitKeyValue is the public read entry, and it turns every kind of miss into an empty string.
 */
using System.IO;

namespace Privotec.DrawLineTool.Util
{
	internal class IniFile
	{		 
		/// <summary>  
		/// 指定的INI小节section中的关键字key后面的相关的字符串  
		/// </summary>  
		/// <param name="section">INI文件中小节section的命</param>  
		/// <param name="key">INI文件专属小节section中的某个关键字</param>  
		/// <param name="default_value">默认返回的字符串值</param>  
		/// <returns>返回关键字key的值</returns>  
		private static string GetPrivateProfileString(string section, string key, string default_value, string filePath)  
		{ 
			// Each call parses the entire file again; nothing is cached between reads.
			return GetPrivateProfileString(IniHelper.ParseIniFile(filePath, ParseIniFlag.TrimSpace), section, key, default_value);  
		}  
		 
		/// <summary>  
		/// 读取文件返回指定段落的key的值  
		/// </summary>  
		/// <param name="file_param_dic">文件内容的字典</param>  
		/// <param name="sectionName">段落名称</param>  
		/// <param name="keyName">需要读取的key名称</param>  
		/// <returns>key对应的值，没有找到返回默认值</returns>  
		private static string GetPrivateProfileString(IniDictionary file_param_dic, string sectionName, string keyName, string default_value)  
		{ 
			IniSection section;  
			string keyValue;  
			// Both lookups must succeed; a missing section and a missing key both return
			// default_value.
			if (file_param_dic.TryGetValue(sectionName, out section) && section.TryGetValue(keyName, out keyValue))  
			{ 
				return keyValue;  
			}  
			 
			return default_value;  
		}  
		 
		/// <summary>  
		/// 返回文件的字典内容  
		/// </summary>  
		/// <param name="filePath">ini文件路径</param>  
		/// <returns>文件内容的字典，如果没有文件或者发生异常，返回空字典</returns>  
		private static IniDictionary GetPrivateProfileIniDictionary(string filePath)  
		{ 
			return IniHelper.ParseIniFile(filePath, ParseIniFlag.TrimSpace);  
		}  
		 
		/// <summary>  
		/// 将值写到INI小节section中的关键字key后  
		/// </summary>  
		/// <param name="section">INI文件中小节section的命</param>  
		/// <param name="key">INI文件专属小节section中的某个关键字</param>  
		public static void SaveIniFile(string section, string key, string value, string path)  
		{ 
			WinApi.WritePrivateProfileString(section,key,value,path);
		}  
		 
		/// <summary>  
		/// 获取INI中指定组及KEY的问话值  
		/// 例如：6.20
		/// </summary>  
		/// <param name="secion">组</param>  
		/// <param name="key">KEY</param>  
		/// <returns></returns>  
		public static string GetInitKeyValue(string secion,string key,string path)  
		{ 
			if (System.IO.File.Exists(path)) {  
				// "-1" is passed as the sentinel default, so a key whose stored value is -1 cannot
				// be told apart from a missing key.
				string ss = GetPrivateProfileString(secion, key, "-1", path);
				if (!string.IsNullOrEmpty(ss) && ss != "-1") {  
					return ss;
				}  
			}  
			// A missing file, a missing key, an empty value and a stored -1 all reach this line
			// and return "".
			return string.Empty;
		}
	}
}
