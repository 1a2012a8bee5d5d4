/*
 * Atlas sizes, where each value equals the number in its name.
 */
namespace DynamicAtlas
{
    public enum AtlasGroup
    {
        Size_256 = 256,
        Size_512 = 512,
        Size_1024 = 1024,
        Size_2048 = 2048,
        Size_4096 = 4096,
    }
}
