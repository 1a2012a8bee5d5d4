/*
 * Groups a texture's name, a bundle name or URL, and a directory into one internal value type.
 */
namespace ETModel
{
	internal struct TextureInfo
	{
		public string name;
		public string abNameOrUrl;
		public string dir;
	}
}
