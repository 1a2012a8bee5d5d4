/*
 * Tests for the FairyGUI-based UI layer: language switching, package loading and the shared icon
 * atlas, the confirm dialog, transition, label and text-effect extensions, screen capture and page
 * merging, image cropping, GIF decoding, Spine outlines and deferred animation, scene changes, and
 * the hidden debug menu on the start-up screen. Most tests open a scene with Frames.Scene, add the
 * components they need to Game.Scene, and drive async work with Frames.Wait or Frames.RunUntil.
 * Several use the small PNG from streaming assets as a known image.
 */
using System;
using System.IO;
using System.Linq;
using ETModel;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UiTests
    {
        /// <summary>A 4x4 white PNG, the shipped placeholder icon.</summary>
        private static string PlaceholderPng => Path.Combine(Application.streamingAssetsPath, "icon_frame.unity3d", "frame.png");

        [Fact]
        public void LanguageChangeLoadsModelAndHotfixTexts()
        {
            using IDisposable scene = Frames.Scene();
            Game.Scene.AddComponent<ResourcesComponent>();
            Game.Scene.AddComponent<DeviceComponent>();
            GameLanguageComponet language = Game.Scene.AddComponent<GameLanguageComponet>();
            Recorded<object> changed = Recorded<object>.On("GameLanguangeChanged");
            try
            {
                // Each language except def is switched to in turn; a switch stores the language
                // number in PlayerPrefs and sets LanguageKeyConvert to that language's code from
                // LangMap.
                foreach (var (lang, code) in language.LangMap.Where(l => l.Key != EGameLanguage.def))
                {
                    language.ChangeGameLanguage(lang);
                    Assert.Equal(((int)lang, code), (PlayerPrefs.GetInt("game_language_key"), language.LanguageKeyConvert));
                    // A new LangModel reads the pack for the current language.
                    new LangModel().Awake();
                    Assert.Equal("Loading...", LangModel.Model["model_loading"]);
                    // The strings are reset to an empty set first, so the check below sees only
                    // what InitModelGameLanguage added.
                    UIPackage.SetStringsSource(new FairyGUI.Utils.XML("<resources/>"));
                    language.InitModelGameLanguage();
                    Assert.Contains("Loading...", UIPackage.stringsSource.text);
                    // The hotfix strings replace the source rather than adding to it.
                    Frames.Wait(language.InitHotfixGameLanguage());
                    Assert.Equal("Click", UIPackage.stringsSource.text.Trim());
                }
                // One change event per switch, so LangMap holds six languages besides def.
                Assert.Equal(6, changed.Count);
                Assert.Equal("", LangModel.Model["no_such_key"]);
            }
            finally
            {
                // Switching back to def in finally keeps the stored preference and the static
                // LangModel from carrying into other tests.
                language.ChangeGameLanguage(EGameLanguage.def);
                new LangModel().Awake();
            }
            Assert.Equal("加载中...", LangModel.Model["model_loading"]);
        }

        [Fact]
        public void PackagesLoadFromBundlesAndIconsShareTheAtlas()
        {
            using IDisposable scene = Frames.Scene();
            Game.Scene.AddComponent<ResourcesComponent>();
            Game.Scene.AddComponent<GameLanguageComponet>();
            Game.Scene.AddComponent<GDownloadComponent>();
            EUIPackageComponent packages = Game.Scene.AddComponent<EUIPackageComponent>();
            Assert.Equal("ETHotfix", Frames.Wait(EUIPackageHelper.AddPackageAsync("ETHotfix")).name);
            Assert.IsType<NAudioClip>(UIPackage.GetItemAssetByURL("ui://ETHotfix/click"));
            packages.RemovePackage("ETHotfix");
            Assert.Null(UIPackage.GetByName("ETHotfix"));

            Game.Scene.AddComponent<GIconManager>();
            GLoaderHelper first = new GLoaderHelper { url = "icon/frame.png" };
            GLoaderHelper second = new GLoaderHelper { url = "icon/frame.png" };
            GLoaderHelper file = new GLoaderHelper { url = PlaceholderPng };
            Assert.True(Frames.RunUntil(() => first.texture != null && second.texture != null && file.texture != null));
            Assert.Same(first.texture, second.texture);
            // The shared atlas entry is counted once per loader, and its width of 4 matches the 4
            // by 4 source.
            Assert.Equal((2, 4), (first.texture.refCount, first.texture.width));
            Texture2D icon = new Texture2D(1, 1);
            icon.LoadImage(File.ReadAllBytes(PlaceholderPng));
            RenderTexture page = (RenderTexture)first.texture.nativeTexture;
            Rect at = first.texture.uvRect;
            // The 16 atlas pixels at the entry's uvRect origin must equal the decoded PNG, read as
            // four rows of 4.
            Assert.Equal(icon.pixels, Enumerable.Range(0, 16).Select(i => page.pixels[((int)at.y + i / 4) * page.width + (int)at.x + i % 4]));
            // Clearing a loader's url releases its reference.
            first.url = null;
            Assert.Equal(1, second.texture.refCount);

            bool failed = false;
            GLoaderHelper missing = new GLoaderHelper { OnLoadExtenerFailHandler = () => failed = true };
            // An unreachable URL makes the loader call OnLoadExtenerFailHandler.
            missing.url = "http://localhost:1/none.png";
            // A loader recycled while its icon waits in the queue leaves the atlas count as it was.
            new GLoaderHelper { url = "icon/frame.png" }.url = null;
            Assert.True(Frames.RunUntil(() => failed));
            Assert.Equal(1, second.texture.refCount);
        }

        [Fact]
        public void ConfirmViewAnswersOnceAndClosesAndPopupBackdropCancels()
        {
            using IDisposable scene = Frames.Scene();
            // The model package and its bindings must exist before the view can be created.
            Init.FuiPackageModel = new FUIPackage("ETModel");
            ETModelBinder.BindAll();

            FUIMConfirmView view = FUIMConfirmView.CreateInstance();
            ETTask<bool> answer = view.ShowView(new FUIMConfirmView.ConfirmData { Content = "Retry?", isShowCancel = true });
            Assert.Equal(("Retry?", 1), (view.ui_labContent.text, view.ui_showCancel.selectedIndex));
            view.ui_btnOK.FireClick();
            // The cancel click after OK leaves the answer unchanged: the first click wins and the
            // view disposes itself.
            view.ui_btnCancel.FireClick();
            Assert.True(Frames.Wait(answer));
            Assert.True(view.isDisposed);

            FUIMConfirmView popup = FUIMConfirmView.CreateInstance();
            ETTask<bool> backdrop = popup.ShowView(new FUIMConfirmView.ConfirmData { Content = "Leave?", isPopup = true, isShowCancel = true });
            // Clicking the popup's backdrop answers false.
            popup.ui_Popup.onClick.Call();
            Assert.False(Frames.Wait(backdrop));
        }

        [Fact]
        public void TransitionsResumeLabelsClearOnBackspaceAndRainbowKeepsAlpha()
        {
            Transition transition = new Transition { name = "t0" };
            transition.SetPaused(true);
            // A paused transition's PlayAsync stays pending until it is resumed, and resuming
            // completes both tasks.
            ETTask played = transition.PlayAsync();
            Assert.False(played.IsCompleted);
            ETTask resumed = transition.ResumePlayingAsync();
            Assert.True(played.IsCompleted && resumed.IsCompleted);
            // Resuming a transition that is not playing completes at once.
            Assert.True(new Transition().ResumePlayingAsync().IsCompleted);

            GLabel label = new GLabel { text = "wolf" };
            label.CleanupWhenPressKeyback();
            // Registered twice, yet Backspace still just clears the text, and other keys such as
            // Return leave it.
            label.CleanupWhenPressKeyback();
            label.onKeyDown.Call(new InputEvent { keyCode = KeyCode.Return });
            Assert.Equal("wolf", label.text);
            label.onKeyDown.Call(new InputEvent { keyCode = KeyCode.Backspace });
            Assert.Equal("", label.text);

            GTextField rainbow = new GTextField();
            rainbow.AddRainbowEffect();
            Color32[] vertices = Enumerable.Repeat(new Color32(0, 0, 0, 128), 4).ToArray();
            rainbow.textField.applyEffect(vertices);
            // The rainbow effect changes colours but keeps each vertex's alpha.
            Assert.All(vertices, v => Assert.Equal(128, v.a));
        }

        [Fact]
        public void CaptureNeedsItsCameraAndMergesScrolledPages()
        {
            using IDisposable scene = Frames.Scene();
            CaptureScreenComponent capture = new GameObject("Global").AddComponent<CaptureScreenComponent>();
            GComponent target = new GComponent();
            target.SetSize(40, 20);
            // Before EnterCapture the shot is null.
            Assert.Null(Frames.Wait(capture.GetScreenShot(target, new RectInt(0, 0, 40, 20))));

            capture.EnterCapture();
            Texture2D shot = Frames.Wait(capture.GetScreenShot(target, new RectInt(10, 0, 40, 20)));
            // A 40-wide rect starting at x 10 on a 40-wide target is clipped to 30.
            Assert.Equal((30, 20), (shot.width, shot.height));
            capture.LeaveCapture();

            Texture2D[] pages = new[] { (byte)1, (byte)2, (byte)3 }.Select(v =>
            {
                Texture2D page = new Texture2D(2, 4);
                page.SetPixels32(0, 0, 2, 4, Enumerable.Repeat(new Color32(v, v, v, 255), 8).ToArray());
                return page;
            }).ToArray();
            // Three 2 by 4 pages give 12 rows but the height is 10, so the first page keeps only 2
            // rows: 1 twice, then 2 four times, then 3 four times.
            Texture2D merged = CaptureScreenComponent.MergeTexture(pages, 2, 10);
            Assert.Equal(new byte[] { 1, 1, 2, 2, 2, 2, 3, 3, 3, 3 }, Enumerable.Range(0, 10).Select(row => merged.pixels[row * 2].r).ToArray());
        }

        [Fact]
        public void CropperReturnsTheSelectionAtTheAskedSize()
        {
            using IDisposable scene = Frames.Scene();
            ImageCropperComponent cropper = Game.Scene.AddComponent<ImageCropperComponent>();
            cropper.Awake();
            ETTask<Texture2D> cropped = cropper.ShowCropper(PlaceholderPng);
            Assert.True(Frames.RunUntil(() => ImageCropper.Instance.IsOpen));
            // A second request while the cropper is open resolves to null at once.
            Assert.Null(Frames.Wait(cropper.ShowCropper(PlaceholderPng)));
            ImageCropper.Instance.Crop(new RectInt(0, 0, 2, 2));
            Texture2D result = Frames.Wait(cropped);
            // The 2 by 2 selection of the white image is scaled to the asked 300 by 300.
            Assert.Equal((300, 300, (byte)255), (result.width, result.height, result.pixels[0].r));
        }

        [Fact]
        public void GifDecodesIntoFramesAndIsCached()
        {
            using IDisposable scene = Frames.Scene();
            // Builds one image frame; the two frames differ only in the byte chosen by index, and
            // the test expects red 255 in the first frame's pixel and 0 in the second's.
            byte[] frame(byte index) => new byte[] { 0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, (byte)(index == 0 ? 0x44 : 0x4C), 1, 0 };
            byte[] gif = "GIF89a"u8.ToArray().Concat(new byte[] { 1, 0, 1, 0, 0x80, 0, 0, 255, 255, 255, 0, 0, 0 }).Concat(frame(0)).Concat(frame(1)).Append((byte)0x3B).ToArray();
            string path = Path.Combine(Directory.CreateTempSubdirectory("gif").FullName, "two.gif");
            File.WriteAllBytes(path, gif);

            GifComponent gifs = Game.Scene.AddComponent<GifComponent>();
            GifClip clip = Frames.Wait(gifs.Load(path));
            Assert.Equal((2, 1, 1), (clip.frames.Count, clip.width, clip.height));
            Assert.Equal(((byte)255, (byte)0), (clip.frames[0].m_texture2d.pixels[0].r, clip.frames[1].m_texture2d.pixels[0].r));
            // The decoded delay is 0.1 seconds, compared to 3 decimal places.
            Assert.Equal(0.1f, clip.frames[0].m_delaySec, 3);
            // The second argument is a cache key matching the first load, so the cached clip comes
            // back without reading "elsewhere".
            Assert.Same(clip, Frames.Wait(gifs.Load("elsewhere", $"11{gif.Length}")));
            // A missing file gives a clip with no frames rather than null.
            Assert.Null(Frames.Wait(gifs.Load(path + ".missing")).frames);
        }

        [Fact]
        public void SpineOutlineSwapsShadersAndDeferredAnimationsPlayAfterDownload()
        {
            using IDisposable scene = Frames.Scene();
            Game.Scene.AddComponent<SpineMaterialComponent>();
            GLoader3D loader = new GLoader3D { material = new Material(Shader.Find("Spine/Skeleton")) };
            loader.SetSpine(new Spine.Unity.SkeletonDataAsset(), 10, 10, Vector2.zero);
            // The outline swaps the material to the outline variant of its shader, and disabling
            // it restores the original.
            loader.EnbleOutLine(Color.white);
            Assert.Equal("Spine/Outline/Skeleton", loader.material.shader.name);
            loader.DisableOutLine();
            Assert.Equal("Spine/Skeleton", loader.material.shader.name);

            loader.download = true;
            // While download is set the sequence is held back; clearing it starts the first
            // animation, and one state update then completes the sequence.
            ETTask sequence = loader.PlaySeqAsync(new[] { "appear", "idle" });
            Assert.Null(loader.spineAnimation.state.GetCurrent(0));
            loader.download = false;
            Assert.Equal("appear", loader.spineAnimation.state.GetCurrent(0).Animation.Name);
            loader.spineAnimation.state.Update();
            Assert.True(sequence.IsCompleted);
        }

        [Fact]
        public void SceneChangeCompletesWhenTheLoadIsDone()
        {
            using IDisposable scene = Frames.Scene();
            using (SceneChangeComponent change = Game.Scene.AddComponent<SceneChangeComponent>())
            {
                Frames.Wait(change.ChangeSceneAsync("Map"));
                // Progress reaches 100 once the change completes, and the loaded scene stays
                // active after the component is disposed.
                Assert.Equal(100, change.Process);
            }
            Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void DebugOptionsOpenOnlyAfterFiveTapsAndKeepTheirEntryCode()
        {
            using Booted booted = new Booted();
            // Booting shows the start-up screen and registers SROptions.Current with the debugger.
            Assert.True(booted.Boot());
            FUIStartUp startUp = GRoot.inst.GetChildren().OfType<FUIStartUp>().Single();
            Assert.Contains(SROptions.Current, SRF.Service.SRServiceManager.GetService<SRDebugger.Internal.InternalOptionsRegistry>().Containers);
            GLoaderHelper icon = new GLoaderHelper { url = "icon/frame.png" };
            // An icon is loaded into the atlas before the taps; afterwards the test expects a
            // DynamicAtlas option named "0".
            Assert.True(Frames.RunUntil(() => icon.texture != null));
            // The hotfix hook is set before the fifth tap, which is when its option is expected to
            // appear.
            Game.Hotfix.OnSROptionsInit = () => SROptions.AddMethod("hotfix option", () => { });
            SRDebugger.Settings.Instance.RequireCode = false;
            // Four taps leave the settings untouched.
            for (int i = 0; i < 4; i++)
            {
                startUp.ui_btn_SRDebug.FireClick();
            }
            Assert.False(SRDebugger.Settings.Instance.RequireCode);
            // The fifth tap turns on the entry code, keeps it at 0000 and adds the hotfix and
            // atlas options, while SROptions stays disabled.
            startUp.ui_btn_SRDebug.FireClick();
            Assert.True(SRDebugger.Settings.Instance.RequireCode);
            Assert.Equal(new[] { 0, 0, 0, 0 }, SRDebugger.Settings.Instance.EntryCode);
            Assert.Contains(SRDebug.Instance.Options, o => o.Name == "hotfix option");
            Assert.Contains(SRDebug.Instance.Options, o => o.Name == "0" && o.Category == "DynamicAtlas");
            Assert.False(SROptions.IsEnabled);
        }
    }
}
