/*
 * Sets up the interface layer at startup. It yields once, makes sure the stage camera has an audio
 * listener and survives scene loads, then loads the ETHotfix and DL_UISpine packages. It then
 * takes the button click sound from ETHotfix and adds the icon manager. Dispose asks
 * EUIPackageComponent to remove two packages.
 */
using System.Threading.Tasks;
using FairyGUI;
using UnityEngine;

namespace ETModel
{
    public class EUIInitComponent: Entity
    {
        public static class FUIPackage
        {
            public static readonly string ETHotfix = "ETHotfix";
            public static readonly string UIEffect = "UIEffect";
            //SSR3 动态FUI资源包
            public static readonly string DL_UISpine = "DL_UISpine";
        }

        public async Task Init()
        {
            await Task.Yield();

            GameObject go = GameObject.Find("Stage Camera");
            if (go.GetComponent<UnityEngine.AudioListener>() == null)
            {
                go.AddComponent<UnityEngine.AudioListener>();
            }
            GameObject.DontDestroyOnLoad(go);
            
            await EUIPackageHelper.AddPackageAsync(FUIPackage.ETHotfix);
            await EUIPackageHelper.AddPackageAsync(FUIPackage.DL_UISpine);

            // The click sound is looked up by URL inside ETHotfix, so that package must be loaded
            // before this line.
            UIConfig.buttonSound = UIPackage.GetItemAssetByURL("ui://ETHotfix/click") as NAudioClip;

            Game.Scene.AddComponent<GIconManager>();
        }

        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            
            base.Dispose();
            
            // Only packages that EUIPackageComponent has recorded are removed, and the call is
            // skipped if that component is absent.
            Game.Scene.GetComponent<EUIPackageComponent>()?.RemovePackage(FUIPackage.ETHotfix);
            Game.Scene.GetComponent<EUIPackageComponent>()?.RemovePackage(FUIPackage.DL_UISpine);
        }
    }
}
