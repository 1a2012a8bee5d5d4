/*
 * Loads the model-layer text table when the entity awakes. It reads "Lang/Model" for the default
 * language or "Lang_<key>/Model" otherwise, such as "Lang_en/Model", into the shared static pack,
 * then unloads the asset.
 */
using UnityEngine;

namespace ETModel
{
	[ObjectSystem]
	public class LangAwakeSystem : AwakeSystem<LangModel>
	{
		public override void Awake(LangModel self)
		{
			self.Awake();
		}
	}

	public class LangModel : Entity
	{
		public static LangPack Model { get; } = new LangPack();
		public void Awake()
		{
			string curLangKey = GameLanguageComponet.Instance.CurLanguageKey;
			string assetName = "Lang/Model";
			if (GameLanguageComponet.Instance.CurLanguage != EGameLanguage.def)
			{
				assetName = "Lang_" + curLangKey + "/Model";
			}
			TextAsset content = Resources.Load<TextAsset>(assetName);
			Model.LoadPack(content.text);
			Resources.UnloadAsset(content);
		}
	}
}
