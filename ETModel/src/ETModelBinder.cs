/*
 * Registers these classes with FairyGUI so that creating each listed package item produces the
 * matching type. BindAll must run before any CreateInstance cast here is used. Some items are
 * registered through a class URL constant and others through a literal resource URL.
 */
using FairyGUI;
using Spine.Unity;

namespace ETModel
{
    public class ETModelBinder
    {
        public static void BindAll()
        {
            UIObjectFactory.SetPackageItemExtension(FUILoadingProgressBar.URL, typeof(FUILoadingProgressBar));
            UIObjectFactory.SetPackageItemExtension(FUILoading.URL, typeof(FUILoading));
            UIObjectFactory.SetPackageItemExtension(FUILoadingSpine.URL, typeof(FUILoadingSpine));
            UIObjectFactory.SetPackageItemExtension(FUISplashView.URL, typeof(FUISplashView));
            UIObjectFactory.SetPackageItemExtension("ui://s7jlvkgzkrfj1wz3zcu", typeof(FUIlogo));
            UIObjectFactory.SetPackageItemExtension("ui://s7jlvkgzmd8219z", typeof(FUIMPopupCom));
            UIObjectFactory.SetPackageItemExtension("ui://s7jlvkgzmd821a1", typeof(FUIMConfirmView));
            UIObjectFactory.SetPackageItemExtension(FUIDownloadView.URL, typeof(FUIDownloadView));
            UIObjectFactory.SetPackageItemExtension("ui://s7jlvkgzxt4zkn", typeof(FUIStartUp));
        }
    }
}
