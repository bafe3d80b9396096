/*
 * Parses INI text into a dictionary of sections, each a dictionary of key and value strings.
 * ParseIniFile opens the file and passes the stream to ParseIniStream, which reads it as GB2312,
 * one line at a time, through a small per-line state machine. The GetPrivateProfile methods are
 * lookups over that result. Lookups are case-sensitive, because both dictionary types use the
 * default comparer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Privotec.DrawLineTool.Util
{
	/// <summary>  
	/// INI文件帮助类  
	/// </summary>  
	internal class IniHelper  
	{ 
		/// <summary>  
		/// 指定的INI小节section中的关键字key后面的相关的字符串
		/// </summary>  
		/// <param name="section">INI文件中小节section的命</param>  
		/// <param name="key">INI文件专属小节section中的某个关键字</param>  
		/// <param name="default_value">默认返回的字符串值</param>  
		/// <returns>返回关键字key的值</returns>  
		public static string GetPrivateProfileString(string section, string key, string default_value, string filePath)  
		{ 
			return GetPrivateProfileString(ParseIniFile(filePath, ParseIniFlag.TrimSpace), section, key, default_value);  
		}  
		 
		/// <summary>  
		/// 读取文件返回指定段落的key的值  
		/// </summary>  
		/// <param name="file_param_dic">文件内容的字典</param>  
		/// <param name="sectionName">段落名称</param>  
		/// <param name="keyName">需要读取的key名称</param>  
		/// <returns>key对应的值，没有找到返回默认值</returns>  
		public static string GetPrivateProfileString(IniDictionary file_param_dic, string sectionName, string keyName, string default_value)  
		{ 
			IniSection section;  
			string keyValue;  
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
		public static IniDictionary GetPrivateProfileIniDictionary(string filePath)  
		{ 
			return ParseIniFile(filePath, ParseIniFlag.TrimSpace);  
		}  
		 
		/// <summary>  
		/// 获取字符串编码  
		/// </summary>  
		public static Encoding GbkEncoding { get; } = Encoding.GetEncoding("GB2312");  
		 
		/// <summary>  
		/// 返回文件的字典内容  
		/// </summary>  
		/// <param name="ini_file_path">ini文件路径</param>  
		/// <returns>文件内容的字典，如果没有文件或者发生异常，返回空字典</returns>  
		public static IniDictionary ParseIniFile(string ini_file_path, ParseIniFlag parse_ini_flag = ParseIniFlag.Original)  
		{ 
			// A missing file returns an empty dictionary, just as the catch below does, so callers
			// cannot tell a missing file from an unreadable or empty one.
			if (!File.Exists(ini_file_path))  
			{ 
				return new IniDictionary();  
			}  
			 
			IniDictionary file_param_dic;  
			try  
			{ 
				using (FileStream file_stream = File.OpenRead(ini_file_path))  
				{ 
					file_param_dic = ParseIniStream(file_stream, parse_ini_flag);  
				}  
			}  
			catch (Exception)  
			{ 
				return new IniDictionary();  
			}  
			 
			return file_param_dic;  
		}  
		 
		/// <summary>  
		/// 解析ini文件流  
		/// </summary>  
		/// <param name="stream">ini文件流，读取后由本方法关闭</param>  
		/// <returns></returns>  
		private static IniDictionary ParseIniStream(Stream stream, ParseIniFlag parse_ini_flag = ParseIniFlag.Original)  
		{ 
			StreamReader stream_reader = new StreamReader(stream, GbkEncoding);  
			 
			IniDictionary file_param_dic = new IniDictionary();  
			try  
			{ 
				// This holds the current section. It stays null until the first header, so key
				// lines before any header are dropped, and it carries across lines, so each key
				// line goes into the last section opened.
				IniSection file_param_section = null;  
				string stream_line;  
				while ((stream_line = stream_reader.ReadLine()) != null)  
				{ 
					string section_name = string.Empty;   //保存解析的段落名称  
					int state = 0;  //状态机，当前的解析状态，0:寻找section 开始标志或者key的首个字符,1:寻找section名称,2:在key中，3:寻找value的首字符  
					StringBuilder key_builder = new StringBuilder();  
					StringBuilder value_builder = new StringBuilder();  
					foreach (char iterator in stream_line)  
					{ 
						if (state == 0)  
						{ 
							if (iterator == ' ')  
							{ 
								//如果是空格，保持状态  
							}  
							else if (iterator == '[')  
							{ 
								state = 1;  
							}  
							else  
							{ 
								state = 2;  
								key_builder.Append(iterator);  
							}  
						}  
						else if (state == 1)  
						{ 
							// Either ']' or ';' ends a header, and the break skips the rest of the
							// line. Spaces inside the brackets are kept, so "[ a ]" is stored as "
							// a ". A '[' line with neither terminator opens no section and leaves
							// the previous one current.
							if (iterator == ']' || iterator == ';')  
							{ 
								state = 0;  
								// The new section becomes current before the duplicate check. When
								// a section name repeats, the later keys therefore go into this
								// detached section and never reach the dictionary.
								file_param_section = new IniSection();  
								if (file_param_dic.ContainsKey(section_name))  
								{ 
									//如果有同名字的段落，后出现的段落丢弃  
									break;  
								}  
								file_param_dic.Add(section_name, file_param_section);  
								//结束后不需要设置状态了  
								break;  
							}  
							else  
							{ 
								section_name += iterator;  
							}  
						}  
						else if (state == 2)  
						{ 
							// Only the first '=' splits the line, so "a=b=c" gives key "a" and
							// value "b=c". A line with no '=' is dropped, and a line starting with
							// ';' is read like any other key line.
							if (iterator == '=')  
							{ 
								state = 3;  
							}  
							else  
							{ 
								key_builder.Append(iterator);  
							}  
						}  
						else if (state == 3)  
						{ 
							value_builder.Append(iterator);  
						}  
					}  
					 
					//一行解析结束，结尾可能不是注释也可能不是段落标志，所以只处理key和value的解析  
					if (state == 3)  
					{ 
						if (parse_ini_flag == ParseIniFlag.Original)  
						{ 
							// The first occurrence of a key within a section wins. Leading spaces
							// were already skipped in state 0, but trailing spaces stay, so in
							// Original mode "key =v" is stored under "key ".
							if (file_param_section != null && !file_param_section.ContainsKey(key_builder.ToString()))  
							{ 
								file_param_section.Add(key_builder.ToString(), value_builder.ToString());  
							}  
						}  
						else if (parse_ini_flag == ParseIniFlag.TrimSpace)  
						{ 
							// Both the key and the value are trimmed, so "key =v" is stored under
							// "key".
							if (file_param_section != null && !file_param_section.ContainsKey(key_builder.ToString().Trim()))  
							{ 
								file_param_section.Add(key_builder.ToString().Trim(), value_builder.ToString().Trim());  
							}  
						}  
					}  
				}  
			}  
			finally  
			{ 
				if (stream_reader != null)  
					((IDisposable)stream_reader).Dispose();  
			}  
			 
			return file_param_dic;  
		}  
     
	}  
	 
	/// <summary>  
	/// 文件解析类，包含一个字典，保存所有的段落内容，可以通过段落名字获取对应的段落  
	/// </summary>  
	public class IniDictionary : Dictionary<string, IniSection>  
	{ 
	}  
	 
	/// <summary>  
	/// 段落内容，包含一个字典，保存当前段落的key和value  
	/// </summary>  
	public class IniSection : Dictionary<string, string>  
	{ 
	}  
}
