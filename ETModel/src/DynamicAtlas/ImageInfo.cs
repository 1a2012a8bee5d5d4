/*
 * Describes where an image sits in a runtime atlas: the atlas texture index, a uv rect, a pixel
 * IntRect and the FairyGUI NTexture for it. ImageInfoRef is a handle that pairs an image path with
 * its own copy of that info and the owning DynamicAtlas, and writes NTexture changes back to the
 * atlas. IntRect is a serializable integer rectangle with value equality.
 */
#region

using System;
using FairyGUI;
using UnityEngine;

#endregion

namespace DynamicAtlas
{
    [Serializable]
    public struct ImageInfo
    {
        /// <summary>
        /// 对应的NTexture
        /// </summary>
        public NTexture nTexture;

        public Texture oTexture;
        
        /// <summary>
        /// 图片所在的索引
        /// </summary>
        public int texureIndex;

        /// <summary>
        /// 相对的uv坐标
        /// </summary>
        public Rect rect;

        /// <summary>
        /// 绝对坐标
        /// </summary>
        public IntRect intRect;

        public override string ToString()
        {
            return $"{nameof(texureIndex)}: {texureIndex}, " +
                   $"{nameof(rect)}: {rect}, {nameof(intRect)}: {intRect}";
        }
    }

    public struct ImageInfoRef
    {
        public readonly string path;
        /// <summary>
        /// A copy held by this handle. Only the nTexture setter pushes changes back to the atlas.
        /// </summary>
        internal ImageInfo info;

        public FairyGUI.NTexture nTexture
        {
            get { return info.nTexture; }
            // Because the handle is a struct, the setter updates this copy and then sends it to
            // the atlas under the same path, keeping both in step.
            set
            {
                info.nTexture = value;
                dynamicAtlas.updateImageInfo(path, in info);
            }
        }

        public IntRect intRect => info.intRect;
        public Rect uvRect => info.rect;
        public readonly Texture texture;

        public int texureIndex => info.texureIndex;

        internal readonly DynamicAtlas dynamicAtlas;

        public ImageInfoRef(string path, in ImageInfo info, Texture texture, DynamicAtlas dynamicAtlas)
        {
            this.path = path;
            this.info = info;
            this.texture = texture;
            this.dynamicAtlas = dynamicAtlas;
        }

        /// <summary>
        /// A default handle has a null path, so it converts to false. This lets callers test a
        /// lookup result with a plain if.
        /// </summary>
        public static implicit operator bool(in ImageInfoRef exists)
        {
            return exists.path != null;
        }
    }

    /// <summary>
    /// 整数矩形，同Unity.Mathematics.int4，但Unity.Mathematics无法Unity序列化
    /// </summary>
    [Serializable]
    public struct IntRect
    {
        public int x, y, width, height;

        /// <summary>
        /// For x=2, y=3, width=4, height=5: right is 6, top is 8 and size is 20.
        /// </summary>
        public int right => x + width;
        public int top => y + height;

        public int size => width * height;
        public Rect rect => new Rect(x, y, width, height);

        public bool Equals(IntRect other)
        {
            return x == other.x && y == other.y && width == other.width && height == other.height;
        }

        public override bool Equals(object obj)
        {
            if (obj is IntRect rect1)
            {
                return Equals(rect1);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Folds the four fields with the multiplier 397 so that rectangles differing in any
            // field usually hash apart. Overflow wraps in the default unchecked context.
            return (((x * 397) ^ y) * 397 ^ width) * 397 ^ height;
        }

        public static bool operator ==(IntRect left, IntRect right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(IntRect left, IntRect right)
        {
            return !left.Equals(right);
        }

        public IntRect(int x = 0, int y = 0, int width = 0, int height = 0)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return $"x{x}  y:{y}  width:{width}  height{height}  top:{top}  right:{right}";
        }
    }
}
