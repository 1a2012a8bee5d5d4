/*
 * Renders FairyGUI objects through a private orthographic camera into a temporary render texture
 * and reads the pixels into a Texture2D. Callers must call EnterCapture before GetScreenShot and
 * LeaveCapture afterwards. EnterCapture lets the stage camera see every layer and enables the
 * capture camera; LeaveCapture restores the mask saved in Awake. GetScreenShot starts a coroutine
 * that captures an ordinary object once. A GList is instead scrolled from the top, one view height
 * per step, and the pieces are stitched vertically by MergeTexture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using UnityEngine.Rendering;
using Math = System.Math;

namespace ETModel
{
    /// <summary>
    /// 截屏启动
    ///
    /// 截屏流程:
    /// (1)准备截图方案, 主要是:
    /// 		GList的截图方案(循环遍历ScrollView)
    /// 		Stage 截图方案(满屏) - 正常截图
    /// (2)还原截图环境, 把原始目标元素截图完成
    /// </summary>
    public class CaptureScreenComponent : MonoBehaviour
    {
        public static CaptureScreenComponent Inst { get; private set; }

        public const string HiddenLayerName = "Hidden";

        public string LayerName = "UI";
        /// <summary>
        /// Stage camera mask saved in Awake and restored by LeaveCapture.
        /// </summary>
        private int _stageCullingMask = -1;
        private Camera _camera;

        private void Awake()
        {
            Inst = this;

            _stageCullingMask = StageCamera.main.cullingMask;
        }

        /// <summary>
        /// NameToLayer returns -1 for an unknown layer name; StageLayer ignores LayerName, while
        /// Layer follows it.
        /// </summary>
        public int HiddenLayer { get { return LayerMask.NameToLayer(HiddenLayerName); } }
        public int StageLayer { get { return LayerMask.NameToLayer("UI"); } }
        public int Layer { get { return LayerMask.NameToLayer(LayerName); } }

        private void CheckCamera()
        {
            if (_camera != null)
                return;

            // The camera is created once, lazily, and left disabled until EnterCapture.
            var camera = gameObject.AddComponent<Camera>();

            camera.cameraType = CameraType.Game;
            camera.cullingMask = -1;
            camera.clearFlags = CameraClearFlags.SolidColor;
            // A transparent clear colour leaves pixels outside the element transparent.
            camera.backgroundColor = Color.clear;
            camera.orthographic = true;
            camera.orthographicSize = 5f;
            camera.nearClipPlane = -30f;
            camera.farClipPlane = 30f;
            camera.stereoTargetEye = StereoTargetEyeMask.None;
            camera.allowHDR = false;
            camera.allowMSAA = false;
            camera.enabled = false;

            _camera = camera;
        }

        public void EnterCapture(string layerName = "UI")
        {
            LayerName = layerName;

            StageCamera.main.cullingMask = -1;
            CheckCamera();
            _camera.enabled = true;
        }

        public void LeaveCapture()
        {
            StageCamera.main.cullingMask = _stageCullingMask;
            LayerName = "UI"; // 必须放前面, 然后隐藏相机
            _camera.enabled = false;
        }

        /// <summary>
        /// 截图
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        Texture2D Capture(GObject target, RectInt rect)
        {
            // 计算buffer格式
            var wm = target.displayObject.cachedTransform.localToWorldMatrix;
            // The lengths of the first two matrix columns give the target's world scale along
            // local x and y.
            var sx = new Vector4(wm.m00, wm.m10, wm.m20, wm.m30).magnitude;
            var sy = new Vector4(wm.m01, wm.m11, wm.m21, wm.m31).magnitude;
            var asp = rect.width / (float)rect.height;

            int w = (int)target.width;
            int h = (int)target.height;

            // The aspect is corrected for non-uniform scale: a 200x100 rect with sx equal to sy
            // gives 2.
            _camera.aspect = asp * sx / sy;
            _camera.cullingMask = 1 << Layer;

            var halfHeight = rect.height * 0.5f;

            // Orthographic size is half the view height in world units: rect height 100 at sy 0.01
            // gives 0.5.
            _camera.orthographicSize = halfHeight * sy;

            // Centres the camera on a rect.width by rect.height area starting at the target's
            // origin, with y pointing down: 200x100 gives local point (100, -50).
            gameObject.transform.localPosition = target.displayObject.cachedTransform.TransformPoint(halfHeight * asp, -halfHeight, 0);

            var active = RenderTexture.active;
            // The render texture is sized to the target, not to the rect.
            var rt = RenderTexture.GetTemporary(w, h, 24);

            _camera.targetTexture = rt;
            // ReadPixels reads from the active render texture, so it is switched here and the
            // previous one is restored after reading.
            RenderTexture.active = rt;

            _camera.Render();

            // Clamps the read to the target's bounds: target width 300 with rect x 50 and width
            // 300 reads 250.
            w = Math.Min(w - rect.x, rect.width);
            h = Math.Min(h - rect.y, rect.height);

            var texture = new Texture2D(w, h);

            texture.ReadPixels(new Rect(rect.x, rect.y, w, h), 0, 0);
            texture.Apply();

            RenderTexture.active = active;
            _camera.targetTexture = null;
            RenderTexture.ReleaseTemporary(rt);

            return texture;
        }

        /// <summary>
        /// 截图协程
        /// </summary>
        /// <param name="target">截图对象</param>
        /// <param name="rect">截图区域</param>
        public IEnumerator Capture(GObject target, RectInt rect, ETTaskCompletionSource<Texture2D> tcs)
        {
            // Waiting for the end of the frame lets rendering finish before pixels are read.
            yield return new WaitForEndOfFrame();

            var list = target as GList;
            int times = 0;
            if (list != null)
            {
                var texList = new List<Texture2D>();
                var scrollPane = list.scrollPane;
                scrollPane.ScrollTop();
                do
                {
                    // Waits a frame after each scroll so the list can lay out the new position.
                    yield return new WaitForEndOfFrame();
                    var tex = Capture(list, rect);
                    texList.Add(tex);
                    var posY = (int)scrollPane.posY;
                    var dest = scrollPane.viewHeight + posY;

                    scrollPane.SetPosY(dest);

                    // An unchanged position means the pane could not scroll further.
                    if (posY == (int) scrollPane.posY)
                        break;

                    times++;
                } while (scrollPane.posY + scrollPane.viewHeight <= scrollPane.contentHeight);

                // Reversed so the last page is written first, at the bottom of the merged texture.
                texList.Reverse();

                var texture = MergeTexture(texList.ToArray(), rect.width, (int) scrollPane.contentHeight);

                // The merged texture holds its own pixels, so the pieces can be destroyed after
                // the result is set.
                tcs.SetResult(texture);

                // 清理资源
                foreach (var tex in texList)
                {
                    UnityEngine.Object.DestroyImmediate(tex);
                }
            }
            else // 直接截图
            {
                var texture = Capture(target, rect);

                tcs.SetResult(texture);
            }
        }

        /// <summary>
        /// 截图
        /// </summary>
        /// <param name="target"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public async ETTask<Texture2D> GetScreenShot(GObject target, RectInt rect)
        {
            // EnterCapture must have created and enabled the camera.
            if (_camera == null || !_camera.enabled)
            {
                Log.Error("please call < EnterCapture > first, Remember to call < LeaveCapture > after capture finish!!!!");
                return null;
            }

            var tcs = new ETTaskCompletionSource<Texture2D>();
            CaptureScreenComponent.Inst.StartCoroutine(Capture(target, rect, tcs));

            return await tcs.Task;
        }

        /// <summary>
        /// 合并Texture,一般给ScrollView截图用
        /// 将给定的Texture顺序的合并成一张Texture
        /// 目前只支持垂直合并
        /// </summary>
        /// <returns></returns>
        public static Texture2D MergeTexture(Texture2D[] tex, int realWidth, int realHeight)
        {
            // An empty array gives null.
            if (tex.Length == 0) return null;
            int width = 0; //最终合并图的宽  
            int height = 0; //最终合并图的高  
            // Width starts as the first texture's width and changes only when a texture is wider
            // than the one before it.
            for (int i = 0; i < tex.Length; i++)
            {
                height += tex[i].height;
                if (i > 0)
                {
                    if (tex[i].width > tex[i - 1].width)
                        width = tex[i].width;
                }
                else
                    width = tex[i].width;
            }

            // Sum of piece heights minus content height, the overlap between the last page and the
            // one before it: three 400-pixel pieces over 1000 of content gives 200.
            var overlapHeight = Math.Abs(height - realHeight);

            Texture2D targetTexture = new Texture2D(width, realHeight);
            int posx = 0;
            int posy = 0;
            for (int i = 0; i < tex.Length; i++)
            {
                var piecePixels = tex[i].GetPixels32(0);
                if (i > 0)
                {
                    var prevHeight = tex[i - 1].height;

                    // Only the bottom piece is shortened. In the 1000 example, piece 0 fills rows
                    // 0-199, piece 1 rows 200-599 and piece 2 rows 600-999.
                    if (i == 1)
                        prevHeight -= overlapHeight;

                    posy += prevHeight;

                    targetTexture.SetPixels32(posx, posy, tex[i].width, tex[i].height, piecePixels); //关键代码  
                }
                else if (tex.Length == 1) // 如果只有一张;
                {
                    var pixelList = new List<Color32>();
                    for (int j = 0; j < piecePixels.Length; j++)
                    {
                        // With one piece, the first width*overlapHeight pixels, its bottom rows,
                        // are skipped: a 400-pixel piece over 300 of content drops 100 rows.
                        if (j >= tex[i].width * overlapHeight)
                            pixelList.Add(piecePixels[j]);
                    }

                    targetTexture.SetPixels32(posx, posy, tex[i].width, tex[i].height - overlapHeight, pixelList.ToArray());
                }
                else
                {
                    // Writing only height - overlapHeight rows keeps the bottom rows of the last
                    // page and drops its top, which overlaps the previous page.
                    targetTexture.SetPixels32(posx, posy, tex[i].width, tex[i].height - overlapHeight, piecePixels); //关键代码  
                }
            }

            targetTexture.Apply();
            return targetTexture;
        }
    }
}
