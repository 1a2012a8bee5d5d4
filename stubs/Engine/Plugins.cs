/*
 * Stand-ins for two Unity plug-ins (outside code): NativeGallery, which reads image files of the
 * phone's gallery, and ImageCropper, the crop window the user drags a selection in. No window is
 * shown: the user's choice comes through Crop or Cancel.
 */
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public struct ImageProperties
    {
        public int width, height;
    }

    public static ImageProperties GetImageProperties(string imagePath)
    {
        using FileStream stream = File.OpenRead(imagePath);
        var info = StbImageSharp.ImageInfo.FromStream(stream);
        return info == null ? default : new ImageProperties { width = info.Value.Width, height = info.Value.Height };
    }
}

public class ImageCropper : MonoBehaviour
{
    public delegate void ImageCropResult(bool result, Texture originalImage, Texture2D croppedImage);
    public delegate void ImageResizePolicy(ref int width, ref int height);

    public class Settings
    {
        public float selectionMinAspectRatio, selectionMaxAspectRatio;
        public bool markTextureNonReadable = true;
    }

    private static ImageCropper instance;
    private Texture2D image;
    private ImageCropResult onCrop;
    private ImageResizePolicy resize;

    /// <summary>The cropper's scene object, with its Cancel and Crop button texts.</summary>
    public static ImageCropper Instance
    {
        get
        {
            if (instance != null) return instance;
            instance = new GameObject("ImageCropper").AddComponent<ImageCropper>();
            Transform buttons = Child(Child(instance.transform, "Canvas"), "Buttons");
            Child(Child(buttons, "CancelBg"), "CancelButton").gameObject.AddComponent<UnityEngine.UI.Text>();
            Child(Child(buttons, "CropBg"), "CropButton").gameObject.AddComponent<UnityEngine.UI.Text>();
            return instance;
        }
    }

    public bool IsOpen { get; private set; }

    private static Transform Child(Transform parent, string name)
    {
        Transform child = new GameObject(name).transform;
        child.parent = parent;
        parent.children.Add(child);
        return child;
    }

    public void Show(Texture2D image, ImageCropResult onCrop, Settings settings, ImageResizePolicy croppedImageResizePolicy)
    {
        this.image = image;
        this.onCrop = onCrop;
        this.resize = croppedImageResizePolicy;
        this.IsOpen = true;
    }

    /// <summary>The user crops the selection; the result is scaled to the size the resize policy asks for.</summary>
    public void Crop(RectInt selection)
    {
        int width = selection.width, height = selection.height;
        this.resize?.Invoke(ref width, ref height);
        Texture2D cropped = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
        {
            cropped.pixels[y * width + x] = this.image.pixels[(selection.y + y * selection.height / height) * this.image.width + selection.x + x * selection.width / width];
        }
        this.Close(true, cropped);
    }

    public void Cancel() => this.Close(false, null);

    private void Close(bool result, Texture2D cropped)
    {
        this.IsOpen = false;
        this.onCrop(result, this.image, cropped);
    }
}
