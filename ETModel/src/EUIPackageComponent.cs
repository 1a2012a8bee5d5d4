/*
 * Loads FairyGUI packages from asset bundles and supplies their resources on demand. AddPackage
 * and AddPackageAsync load a package's description bundle, register the description with FairyGUI
 * using LoadPackageResObject as the loader, then unload that bundle. Each resource FairyGUI later
 * requests comes from its own bundle and is recorded in a static table. When FairyGUI unloads the
 * object, the registered callback releases that bundle and drops the record.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using Spine.Unity;
using UnityEngine;

namespace ETModel
{
    public class EUIPackageComponentAwakeSystem: AwakeSystem<EUIPackageComponent>
    {
        public override void Awake(EUIPackageComponent self)
        {
            self.Awake();
        }
    }
    
    public class EUIPackageComponent: Entity
    {
        /// <summary>
        /// Name-to-package map consulted by RemovePackage.
        /// </summary>
        private readonly Dictionary<string, UIPackage> packages = new Dictionary<string, UIPackage>();
        public const string FUI_PACKAGE_DIR = "Assets/Res/FUI";
        public const string FUI_PACKAGE_DL_DIR = "Assets/ResDl/FUI";

        private static bool UseAlphaTexture = false;

        public void Awake()
        {
            // Unsubscribing first keeps a repeated Awake from registering the callback twice.
            UIPackage.UnloadObjectCallback -= UnloadPackageResObject;
            UIPackage.UnloadObjectCallback += UnloadPackageResObject;
        }

        public UIPackage AddPackage(string packageName)
        {
            // For "ETHotfix", the bundle key comes from "fui_pkg_ETHotfix" through StringToAB and
            // is lowercased; the description asset inside it is "ETHotfix_fui".
            string packageBundleName = AssetBundleHelper.StringToAB(MakePackageAssetBundle(packageName)).ToLower();

            ResourcesComponent.inst.LoadOneBundle(packageBundleName);
            
            byte[] descData = (ResourcesComponent.inst.GetAsset(packageBundleName, MakePackageFileName(packageName)) as TextAsset).bytes;
            UIPackage pkg = UIPackage.AddPackage(descData, "", LoadPackageResObject);
            this.packages[packageName] = pkg;

            // Only the description bundle is released here; item resources are loaded later, one
            // bundle per item, through LoadPackageResObject.
            ResourcesComponent.inst.UnloadOneBundle(packageBundleName);
            
            return pkg;
        }

        public async ETTask<UIPackage> AddPackageAsync(string packageName)
        {
            string packageBundleName = AssetBundleHelper.StringToAB(MakePackageAssetBundle(packageName)).ToLower();

            await ResourcesComponent.inst.LoadOneBundleAsync(packageBundleName);
            
            byte[] descData = (ResourcesComponent.inst.GetAsset(packageBundleName, MakePackageFileName(packageName)) as TextAsset).bytes;
            UIPackage pkg = UIPackage.AddPackage(descData, "", LoadPackageResObject);
            this.packages[packageName] = pkg;

            ResourcesComponent.inst.UnloadOneBundle(packageBundleName);
            
            return pkg;
        }

        /// <summary>
        /// 根据包名称删除包
        /// </summary>
        /// <param name="packageName"></param>
        public void RemovePackage(string packageName)
        {
            UIPackage package;
            if (!this.packages.TryGetValue(packageName, out package))
            {
                return;
            }

            // The package is removed from FairyGUI only if it is still registered there, but it is
            // always dropped from the map.
            if (UIPackage.GetByName(package.name) != null)
            {
                UIPackage.RemovePackage(package.name);
            }

            this.packages.Remove(package.name);
        }

        private static string MakeSourceFileName(string packageName, string fileName)
        {
            return $"{packageName}_{fileName}";
        }

        /// <summary>
        /// For package "ETHotfix" and item "atlas0" this gives "fui_ETHotfix_atlas0", which
        /// LoadPackageResObject turns into a bundle key.
        /// </summary>
        public static string MakeSourceAssetBundle(string packageName, string fileName)
        {
            return $"fui_{MakeSourceFileName(packageName, fileName)}";
        }

        private static string MakePackageFileName(string packageName)
        {
            return $"{packageName}_fui";
        }

        public static string MakePackageAssetBundle(string packageName)
        {
            return $"fui_pkg_{packageName}";
        }
    
    
        /// <summary>
        /// Static table, shared by every instance, that maps each loaded resource object to its
        /// origin; UnloadPackageResObject uses it to find the bundle to release.
        /// </summary>
        private static readonly Dictionary<UnityEngine.Object, TSourceInfo> _DictSource = new Dictionary<UnityEngine.Object, TSourceInfo>();
        class TSourceInfo
        {
            public string PackageName;
            public string Extension;
            public string FileName;
            public string ABName;
            public Type type;
            public UnityEngine.Object obj;
        }
    
        private static UnityEngine.Object LoadPackageResObject(string packageName, string name, string extension, System.Type type, out DestroyMethod method)
        {
            // UseAlphaTexture is only ever false here, so every name ending in "!a" yields null,
            // with no bundle loaded and nothing to destroy.
            if (name.Length >= 2 && name.Substring(name.Length - 2) == "!a" && !UseAlphaTexture)
            {
                //使用了阿尔法合并贴图在导出时添加了!a后缀，若用户设备不支持阿尔法贴图则跳过透明贴图的使用
                {
                    method = DestroyMethod.None;
                    return null;
                }
            }

            string fileAssetBundle = AssetBundleHelper.StringToAB(MakeSourceAssetBundle(packageName, name));
            fileAssetBundle = fileAssetBundle.ToLower();

            using (Log.Profile($"Load Bundle: {fileAssetBundle} Total Use Tick:"))
            {
                ResourcesComponent.inst.LoadBundle(fileAssetBundle);

                UnityEngine.Object ret = null;

                // Skeleton data assets are stored under the item name itself and other types under
                // "packageName_name". For skeletons the recorded FileName drops the last 13
                // characters, so a 17-character name keeps 4, and a name shorter than 13 makes
                // Substring throw.
                string prefebName = type ==  typeof(Spine.Unity.SkeletonDataAsset) ? name : MakeSourceFileName(packageName, name);
                string onlyName = type ==  typeof(Spine.Unity.SkeletonDataAsset) ? name.Substring(0, name.Length - 13) : name;
                ret = ResourcesComponent.inst.GetAsset(fileAssetBundle, prefebName);
                method = DestroyMethod.Destroy;
            
                // A missing asset is logged and returned as null without a record, so the unload
                // callback will ignore it and its bundle is released here.
                if (ret == null)
                {
                    ResourcesComponent.inst.UnloadBundle(fileAssetBundle);
                    Log.Error(
                        $"Load Bundle error  obj == null\nfileAssetBundle={fileAssetBundle}  perfabName={prefebName}  packageName:{packageName}  extension:{extension}");
                    return ret;
                }
            
                // Dictionary.Add throws if this same object is already recorded.
                _DictSource.Add(ret, new TSourceInfo()
                {
                    PackageName = packageName, Extension = extension, FileName = onlyName, ABName = fileAssetBundle,
                    type = type, obj = ret
                });
                return ret;
            }
        }
    
        private static void UnloadPackageResObject(UnityEngine.Object obj)
        {
            // Objects that were not recorded by LoadPackageResObject are ignored.
            if (!_DictSource.TryGetValue(obj, out var value))
            {
                return;
            }
        
            ResourcesComponent.inst.UnloadBundle(value.ABName);
        
            UIPackage package = UIPackage.GetByName(value.PackageName);
            _DictSource.Remove(obj);
        
            if (package != null)
            {
                // The lookup uses the recorded FileName, which for skeletons is the shortened
                // name, and clears that item's skeletonAsset reference to the unloaded object.
                PackageItem item = package.GetItemByName(value.FileName);
                if (item != null)
                {
                    item.skeletonAsset = null;
                }
            }
        }
    }
}
