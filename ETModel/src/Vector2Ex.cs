/*
 * Extension helpers that compare 2D vectors within a squared-distance tolerance and fit a size to
 * a bounding box while keeping its aspect ratio.
 */
using System;
using UnityEngine;

public static class Vector2Ex
{
    /// <summary>
    /// This is a squared tolerance; 0.001 lets points about 0.0316 apart count as equal, e.g. (0,0)
    /// and (0.03,0) give 0.0009, which is below 0.001.
    /// </summary>
    public const float kSqrEpsilon = 0.001f;

    /// <summary>返回 2D 矢量的不精确比较结果。</summary> 与(Vector2.Equals)相比, 这个方法更可取.
    public static bool equals(this Vector2 l, Vector2 r, float sqrEpsilon = kSqrEpsilon)
    {
        return Vector2.SqrMagnitude(l - r) < sqrEpsilon;
    }

    /// <summary>判断向量是否为0向量 </summary>
    public static bool isZero(this Vector2 motion, float sqrEpsilon = kSqrEpsilon)
    {
        return motion.equals(Vector2.zero, sqrEpsilon);
    }

    /// <summary>判断向量是否不为0向量 </summary>
    public static bool notZero(this Vector3 motion, float sqrEpsilon = kSqrEpsilon)
    {
        // The cast drops z, so only x and y are tested: (0,0,5) counts as zero.
        return !((Vector2)motion).equals(Vector2.zero, sqrEpsilon);
    }

    /// <summary>根据size最大宽高, 返回等比例size中最小的那个size. </summary>
    public static Vector2 clampSize(Vector2 clampSize, Vector2 size)
    {
        var retSize = clampSize;
        // Compares the width/height ratios by cross-multiplying instead of dividing. For box
        // (200,100) and size (400,400), 200*400 > 100*400, so the box is relatively wider and its
        // height limits the result to (100,100). Equal ratios return the box unchanged.
        if (clampSize.x * size.y > clampSize.y * size.x)
        {
            retSize.Set(clampSize.y * size.x / size.y, clampSize.y);
        }
        else if (clampSize.x * size.y < clampSize.y * size.x)
        {
            retSize.Set(clampSize.x, clampSize.x * size.y / size.x);
        }

        return retSize;
    }

    /// <summary>根据size最大宽高, 返回等比例size中最小的那个size. </summary>
    public static Vector2 clampSize(float clampSize, Vector2 size)
    {
        return Vector2Ex.clampSize(new Vector2(clampSize, clampSize), size);
    }

    /// <summary>根据size的最大宽, 返回等比例size中最大的那个size. </summary>
    public static Vector2 clampSizeByWidth(float width, Vector2 size)
    {
        // Keeps the aspect ratio and sets the width exactly, e.g. width 100 and size (400,200)
        // give (100,50); the height is not limited.
        return new Vector2(width, size.y * width / size.x);
    }

    /// <summary>根据size的最大高, 返回等比例size中最大的那个size. </summary>
    public static Vector2 clampSizeByHeight(float height, Vector2 size)
    {
        return new Vector2(size.x * height / size.y, height);
    }
}
