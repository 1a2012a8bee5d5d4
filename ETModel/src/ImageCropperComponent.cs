/*
 * Shows a square image cropper for a file and returns the cropped texture asynchronously. Awake
 * records the component as the static instance and sets the cancel and ok labels from the language
 * table. ShowCropper loads the file, opens the cropper and turns its callback into an awaited
 * result.
 */
using System;
using UnityEngine;

namespace ETModel
{
	public class ImageCropperComponentAwakeSystem : AwakeSystem<ImageCropperComponent>
	{
		public override void Awake(ImageCropperComponent self)
		{
			self.Awake();
		}
	}

	public class ImageCropperComponent: Component
	{
		public static ImageCropperComponent inst { get; private set; }
	
		public void Awake()
		{
			inst = this;
			
			// 更新按钮界面
			Transform trans = ImageCropper.Instance.transform.Find("Canvas/Buttons");
			UnityEngine.UI.Text cancelText = trans.Find("CancelBg/CancelButton").GetComponent<UnityEngine.UI.Text>();
			UnityEngine.UI.Text okText = trans.Find("CropBg/CropButton").GetComponent<UnityEngine.UI.Text>();
			cancelText.text = LangModel.Model["sdk_image_crop_cancel"];
			okText.text = LangModel.Model["sdk_image_crop_ok"];
		}
		
		
		/// <summary>
		/// 显示裁剪窗口
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public async ETTask<Texture2D> ShowCropper(string fileName)
		{
			// 当前处于打开状态则返回
			if (ImageCropper.Instance.IsOpen)
			{
				// Only one crop can run at a time; a call made while the cropper is open yields
				// null.
				return null;
			}
			
			Texture2D tex = null;
			bool destroy = true;
			// gif图特殊处理
			if (fileName.ToLower().EndsWith(".gif"))
			{
				var gifClip = await GifComponent.inst.Load(fileName); 
				// 默认使用第一帧
				if (gifClip.frames != null&& gifClip.frames.Count > 0)
				{
					tex = gifClip.frames[0].m_texture2d;
					// The first frame's texture comes from the loaded clip, so it is left alive
					// after cropping.
					destroy = false;
				}
				else
				{
					return null;
				}
			}
			else
			{
				// LoadImage resizes this 1 by 1 placeholder to the decoded image.
				tex = new Texture2D(1, 1);
				tex.LoadImage(System.IO.File.ReadAllBytes(fileName));
			}
			
			var tcs = new ETTaskCompletionSource<Texture2D>();

			ImageCropper.Instance.Show(tex, (result, originalImage, croppedImage) =>
			{
				if (result)
				{
					tcs.SetResult(croppedImage);
				}
				else
				{
					tcs.SetResult(null);
				}
				
				if (destroy)
				{
					// Only textures created here are destroyed, and only after the result has been
					// set.
					UnityEngine.Object.Destroy(tex);
				}
			},
			new ImageCropper.Settings()
			{
				selectionMinAspectRatio = 1, selectionMaxAspectRatio = 1, markTextureNonReadable = false,
			}, (ref int width, ref int height) =>
			{
				// 裁剪图片的尺寸
				width = 300;
				// The output is 300 by 300 pixels whatever the selection size.
				height = 300;
			});

			return await tcs.Task;
		}
	}
}
