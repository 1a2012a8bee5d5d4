/*
 * Holds the player's language and voice index, both stored in PlayerPrefs, and applies the
 * language to FairyGUI. Awake reads the stored values and sets the package branch.
 * InitModelGameLanguage or InitHotfixGameLanguage then loads the translated string XML from
 * Resources or from an asset bundle. Change methods save only real changes, and a language change
 * also notifies the device layer and raises an event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ETModel
{
	[ObjectSystem]
	public class GameLanguageComponetAwakeSystem : AwakeSystem<GameLanguageComponet>
	{
		public override void Awake(GameLanguageComponet self)
		{
			self.Awake();
		}
	}

	public class GameLanguageComponet : ETModel.Component
	{
		private static GameLanguageComponet _Instance;
		public static GameLanguageComponet Instance
		{
			get
			{
				// Creating through the scene runs Awake through the awake system, and Awake
				// assigns _Instance as well.
				if (_Instance == null)
				{
					_Instance = ETModel.Game.Scene.AddComponent<GameLanguageComponet>();
				}
				return _Instance;
			}
		}

		public const string FUI_LANG_BUNDLE_PREFIX = "fui_lang";
		private const string LANGUAGE_STORAGE_KEY = "game_language_key";
		private const string LANGUAGE_SOUNDEINDEX_KEY = "game_sound_index_key";
		private string _languageKey;
		private EGameLanguage _language;
		private int _audioSoundIndex=1;

		public void Awake()
		{
			// Setting the instance here also covers a component added directly rather than through
			// Instance.
			_Instance = this;
			//Read storage
			EGameLanguage langKey = (EGameLanguage)PlayerPrefs.GetInt(LANGUAGE_STORAGE_KEY, (int)EGameLanguage.def);
			int soundIndex = PlayerPrefs.GetInt(LANGUAGE_SOUNDEINDEX_KEY, 1);
			SetGameLanguage(langKey);
			SetSoundIndex(soundIndex);

			//change language,发布时有做正反向处理，只要zh_cn的是默认，不设置新的预制体语言即可
			if (CurLanguage != EGameLanguage.def)
			{
				// The default language keeps the prefab text as built, so only other languages
				// switch the FairyGUI branch. The branch name is the enum name, not the LangMap
				// code.
				FairyGUI.UIPackage.branch = CurLanguageKey;
			}
		}

		/// <summary>
		/// Maps each language to a locale code, which LanguageKeyConvert reads. It is separate from
		/// CurLanguageKey, which is the enum name.
		/// </summary>
		public Dictionary<EGameLanguage, string> LangMap = new Dictionary<EGameLanguage, string>
		{
			{ EGameLanguage.def,"zh_cn"},
			{ EGameLanguage.en,"en"},
			{ EGameLanguage.cht,"zh_tw"},
			{ EGameLanguage.ja,"ja"},
			{ EGameLanguage.ko,"ko"},
			{ EGameLanguage.th,"th"},
			{ EGameLanguage.vi,"vi"},
		};

		/// <summary>
		/// Passing the current language is a no-op, so nothing is saved, sent or restarted.
		/// </summary>
		public void ChangeGameLanguage(EGameLanguage lang,bool restartGame = false)
		{
			if (lang == _language)
			{
				return;
			}
			SetGameLanguage(lang, true);

			//app设置
			DeviceComponent.Instance.SetAppLanguage(_languageKey);
			//发送广播
			Game.EventSystem.Run("GameLanguangeChanged");
			//重新加载场景
			if (restartGame) {
				DeviceComponent.Instance.RestartGame();
			}
		}

		public void ChangeSoundIndex(int index)
		{
			if (_audioSoundIndex == index)
			{
				return;
			}
			SetSoundIndex(index, true);
		}

		private void SetGameLanguage(EGameLanguage lang, bool save = false)
		{
			_language = lang;
			// The key is the enum member's name, for example "en" for EGameLanguage.en, and it is
			// used to build resource, bundle and branch names.
			_languageKey = Enum.GetName(_language.GetType(), _language);
			if (save == true)
			{
				PlayerPrefs.SetInt(LANGUAGE_STORAGE_KEY, (int)lang);
				PlayerPrefs.Save();
			}
			LogEx.LogInfo(this, "<color=GREEN>cur language is " + _languageKey + "</color>");
		}

		private void SetSoundIndex(int index, bool save = false)
		{
			_audioSoundIndex = index;
			if (save == true)
			{
				PlayerPrefs.SetInt(LANGUAGE_SOUNDEINDEX_KEY, index);
				PlayerPrefs.Save();
			}
			LogEx.LogInfo(this, $"<color=GREEN>cur soundindex is {_audioSoundIndex}</color>");
		}

		/// <summary>
		/// Resources形式设置多语言
		/// </summary>
		public void InitModelGameLanguage()
		{
			if (CurLanguage != EGameLanguage.def)
			{
				// For en this loads "FUI/fui_lang_en". If the asset is missing, an error is logged
				// and FairyGUI keeps its current strings.
				TextAsset langAsset = Resources.Load<TextAsset>("FUI/" + FUI_LANG_BUNDLE_PREFIX + "_" + CurLanguageKey);
				if (langAsset == null)
				{
					Log.Error("cant find lang xml res, language key=" + CurLanguageKey);
					return;
				}
				FairyGUI.UIPackage.SetStringsSource(new FairyGUI.Utils.XML(langAsset.text));
			}
		}

		/// <summary>
		/// AB包形式设置多语言,下载AB模式
		/// </summary>
		/// <returns></returns>
		public async ETTask InitHotfixGameLanguage()
		{
			// Yielding first makes the rest run after the caller continues, even for the default
			// language.
			await System.Threading.Tasks.Task.Yield();
			if (CurLanguage != EGameLanguage.def)
			{
				// For en the asset is "fui_lang_en" inside bundle "fui_lang_en.unity3d".
				string assetName = FUI_LANG_BUNDLE_PREFIX + "_" + _languageKey;
				string bundleName = assetName + ".unity3d";
				
				if (Define.IsEditorMode)
				{
					throw new Exception("Editor Mode Not Support!");
				}
				else
				{
					await ResourcesComponent.inst.LoadBundleAsync(bundleName);
					string str = (ResourcesComponent.inst.GetAsset(bundleName, assetName) as TextAsset).text;
					// The text is copied into a string before the bundle is unloaded, so unloading
					// right after reading is fine.
					ResourcesComponent.inst.UnloadBundle(bundleName);
					FairyGUI.UIPackage.SetStringsSource(new FairyGUI.Utils.XML(str));
				}
			}
		}

		public int CurAudioSoundIndex
		{
			get
			{
				return _audioSoundIndex;
			}
		}
		public string CurLanguageKey
		{
			get
			{
				return _languageKey;
			}
		}
		//Serialized language
		public EGameLanguage CurLanguage
		{
			get
			{
				return _language;
			}
		}

		public string LanguageKeyConvert
		{
			get
			{
				// This throws if the current language has no LangMap entry.
				return LangMap[_language];
			}
		}

	}
}
