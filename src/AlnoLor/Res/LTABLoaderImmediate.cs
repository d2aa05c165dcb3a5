using UnityEngine;
using Object = UnityEngine.Object;

namespace AlnoLor.Res
{
    public partial class LTABLoader
    {
        /// <summary>
        /// 同步加载: the pack data by name and type, its required bundles, the bundle from the cache
        /// or loaded from its file and cached, then the asset by its objName.
        /// </summary>
        T _LoadDataImmediate<T>(string keyName, string endDress) where T : Object
        {
            LTPackData packData = _LocalPackConfig.GetPackDataByNameAndType(keyName, endDress);
            if (packData == null)
            {
                Debug.LogError("[同步]资源加载配置表中无此资源:" + keyName + "|" + endDress);
                return null;
            }
            if (!this._CheckRequirement(packData.keyName, packData.requireAssetbundles))
            {
                return null;
            }
            AssetBundle ab = this._LoadAssetBundleFromCache(packData.bundlePath, false);
            if (ab == null)
            {
                ab = AssetBundle.LoadFromFile(packData.RealPath);
                if (ab == null)
                {
                    Debug.LogError("[同步]无法加载AB:" + packData);
                    return null;
                }
                _CacheAbMap(packData.bundlePath, ab, 1);
            }
            Object asset = packData.mType == LTPackType.AB ? ab : ab.LoadAsset<Object>(packData.objName);
            _ReleaseCacheAb(packData.bundlePath);
            if (LOG_ENABLE)
                Debug.Log("[同步]资源加载完成" + packData);
            return asset as T;
        }
    }
}
