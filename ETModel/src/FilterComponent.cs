/*
 * Builds groups of banned words from config and reports whether chat text triggers any group. Load
 * files every config row's word under its FilterGroup name, so a reload replaces the whole list. A
 * group matches when one of its words is found in the text, either directly for single characters
 * or as characters spread at an even step for longer words.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
	/// <summary>
	/// 根据屏蔽词的Group关键词。来屏蔽相关的聊天内容。
	/// </summary>
	public class FilterComponent : Component
	{
		/// <summary>
		/// Null until Load has run.
		/// </summary>
		public List<FilterWorldGroup> filterWordGroups;

		public void Load()
		{
			word_2filterwordConfig config = Game.Scene.GetComponent<ConfigComponent>().Get<word_2filterwordConfig>(1);
			Dictionary<int, word_2filterword> dic = config.GetAll();
			Dictionary<string, List<string>> dicFilterWord = new Dictionary<string, List<string>>();
			foreach (var word in dic.Values)
			{
				List<string> words;
				if (dicFilterWord.TryGetValue(word.FilterGroup, out words))
				{
					words.Add(word.FilterWord);
				}
				else
				{
					words = new List<string>() { word.FilterWord };
					dicFilterWord.Add(word.FilterGroup, words);
				}
			}

			this.filterWordGroups = new List<FilterWorldGroup>();
			foreach (var filter in dicFilterWord)
			{
				this.filterWordGroups.Add(new FilterWorldGroup(filter.Key, filter.Value));
			}
		}
		
		/// <summary>
		/// 需要先统一替换成 半角格式再判断
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		public bool FilterWorldGroup(string content)
		{
			// True if any group matches; checking stops at the first group that does.
			return filterWordGroups.Any(filterWordGroup => filterWordGroup.IsFilter(content));
		}
		
	}

	public class FilterWorldGroup
	{
		/// <summary>
		/// Duplicate words within a group collapse to one entry.
		/// </summary>
		private HashSet<string> Words = new HashSet<string>();

		private string name;

		public FilterWorldGroup(string filterGroup, List<string> filterWords)
		{
			this.name = filterGroup;
			
			foreach (var item in filterWords)
			{
				Words.Add(item);
			}
		}

		/// <summary>
		/// 超出屏蔽词限定数则返回true ; 如果屏蔽词为【4010000100010011】。
		/// e.x : "aasdachgfdgdgfsfdsg大神gffadfsdfsfd-/dg;g-' gsdf哈皮子汉化diuyui多合一"
		/// 如果判断到content中包含了4条屏蔽词则返回true;
		/// </summary>
		/// <returns></returns>
		public bool IsFilter(string content)
		{
			// 不要使用foreach (var word in Words), 每帧内存爆炸!
			var iter = Words.GetEnumerator();
			while (iter.MoveNext())
			{
				var word = iter.Current;
				if (ContainWords(content, word))
				{
					LogEx.LogWarning("屏蔽词组触发", $"过滤组：{name}, 触发屏蔽词：{word}, 聊天内容：{content}");
					return true;
				}
			}
			return false;
		}

		private bool ContainWords(string content, string word)
		{
			// Words longer than the text never match.
			if (content.Length >= word.Length)
			{
				if (word.Length == 1)
				{
					if(content.Contains(word))
					{
						return true;
					}
				}
				else
				{
					var wordCount = word.Length;
					// For a word of length n, each start i and gap j reads the characters at i,
					// i+(j+1), i+2(j+1) and so on. With content abcde and a two-letter word, i=0
					// and j=0 read ab, and j=1 reads ac; reading stops at the end of the text.
					for (int i = 0; i <= content.Length - wordCount; i++) // 确定起点
					{
						for (int j = 0; j <= content.Length - (i+wordCount); j++)  // 确定两个字的距离
						{
							var sb = new System.Text.StringBuilder();
							for (int k = 0; k < wordCount; k++)
							{
								var index = k + k * j + i;
								if (index >= content.Length) break;
								var sub = content.Substring(index, 1);
								sb.Append(sub);
							}
						
							if (sb.Length >= wordCount && word == sb.ToString())
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}
	}
}
