/*
 * Parses "key,value" lines into a lookup table and returns translated text by key. Blank lines and
 * lines starting with '#' are skipped. Malformed and duplicate lines are logged and ignored, and
 * missing keys read as an empty string.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
	public class LangPack
	{
		private readonly bool _showNotFoundTips;

		private readonly Dictionary<string, string> _dics = new Dictionary<string, string>();

		public LangPack(bool showNotFoundTips = true)
		{
			_showNotFoundTips = showNotFoundTips;
		}

		/// <summary>
		/// 加载语言包
		/// </summary>
		/// <param name="content"></param>
		/// <param name="cleanOld"></param>
		/// <returns></returns>
		public bool LoadPack(string content, bool cleanOld = true)
		{
			if (cleanOld) {
				_dics.Clear();
			}

			// Splitting on '\n' alone leaves a trailing '\r' on Windows-style lines, which is
			// removed below.
			string[] contents = content.Split('\n');
			int index = 0, loadSucIndex = 0;
			foreach (string str in contents)
			{
				index++;
				string format = str.Trim();
				if(format == "" || format[0] == '#') {//#开头的视为备注
					continue;
				}
				// Zero or -1 means an empty key or no comma at all. The key is cut from the
				// untrimmed line, so leading spaces stay in it.
				int pos = str.IndexOf(',');
				if (pos <= 0)
				{
					Log.Error("Load LangPack failure at line: <color='RED'>" + index + "</color>. string: <color='RED'>" + str + "</color>", null, GetType().Name);
					continue;
				}
				string key = str.Substring(0, pos);
				// Only the first comma splits, so values may contain commas. For "a,bc\r" (length
				// 5, comma at 1), 5-1-2=2 characters give "bc".
				string strValue = str.Substring(pos + 1, str[str.Length - 1] == '\r' ? str.Length - pos - 2 : str.Length - pos - 1);
				if (_dics.ContainsKey(key))
				{
					// The first occurrence of a key wins, and later duplicates are logged and
					// dropped.
					Log.Error("Load PackPack Found Error: Duplicate Key: [<color='RED'>" + key + "</color>]", null, GetType().Name);
				}
				else
				{
					// A literal backslash-n in the file becomes a real newline.
					_dics.Add(key, strValue.Replace("\\n", "\n"));
					loadSucIndex++;
				}
			}
			
			// Bad lines do not change the result, which is true every time.
			return true;
		}

		/// <summary>
		/// 读取字符串
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public string this[string key]
		{
			get
			{
				bool suc = _dics.TryGetValue(key, out string result);
				if (!suc)
				{
					if (_showNotFoundTips)
					{
						Log.Error("LangPack Key = [<color='RED'>" + key + "</color>] not found.", null, GetType().Name);
					}
					// A missing key yields "" rather than null, so callers can assign it straight
					// to text fields.
					return "";
				}
				return result;
			}
		}

		public bool has(string key)
		{
			return _dics.ContainsKey(key);
		}
	}
}
