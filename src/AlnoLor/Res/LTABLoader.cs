using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;

using AlnoLor.Utils;

namespace AlnoLor.Res
{
    public partial class LTABLoader : MonoBehaviour
    {
        public static bool LOG_ENABLE = false;
        public static int MAX_LOAD_COUNT = 5; //同时载入的asset数量

        private LTPackConfig _LocalPackConfig;
        private List<LTAssetBundleCacheData> _AbCacheList;
        private List<LTAssetBundRequest> _AbRequestList;
        private List<LTAssetBundCreateRequest> _AbcRequestList;
        private Queue<LTAssetAsyncRequest> _cacheAsyncRequestQueue;
        private Queue<LTAssetAsyncRequest> _realAsyncRequestQueue;

        public static bool LOAD_IN_EDITOR
        {
            get
            {
#if UNITY_EDITOR
                return false;
#else
				return false;
#endif
            }

            set
            {
                //is only use for editory
            }
        }

        public static LTABLoader instance
        {
            get; private set;
        }

        private void Awake()
        {
            DontDestroyOnLoad(this);
            instance = this;
            this._AbRequestList = new List<LTAssetBundRequest>();
            this._AbcRequestList = new List<LTAssetBundCreateRequest>();
            this._cacheAsyncRequestQueue = new Queue<LTAssetAsyncRequest>();
            this._realAsyncRequestQueue = new Queue<LTAssetAsyncRequest>();
            this._AbCacheList = new List<LTAssetBundleCacheData>();
            this._ResetConfig();
        }

        public bool isLoadLocal { get; private set; }

		public bool isLogicChanged { get; private set; }

        public static void InitLoader()
        {
            if (instance != null)
            {
                return ;
            }
            GameObject go = new GameObject();
            go.name = "LTABLoader";
            go.AddComponent<LTABLoader>();
        }

        private void _ResetConfig()
        {
            if (LOAD_IN_EDITOR)
            {
				_LocalPackConfig = new LTPackConfig();
            }
            else
            {
                if (File.Exists(LTResCommon.configPathInCache))
				{
					this.isLoadLocal = true;
					_LocalPackConfig = LTPackConfig.LoadDataFromFile("file:///" + LTResCommon.configPathInCache);
					_LocalPackConfig.InitLoadPath(LTResCommon.appCachePath + "/");
                }
				else
				{
					this.isLoadLocal = false;
					_LocalPackConfig = LTPackConfig.LoadDataFromFile(LTResCommon.configPathInAsset);
					_LocalPackConfig.InitLoadPath(LTResCommon.AppStreamAssetPath + "/");
                }
            }
        }

        public void WWWDownload(string path, Action<float> onProgress, Action<bool, byte[]> onFinish)
        {
            StartCoroutine(this._DownloadEnumerator(path, onProgress, onFinish));
        }

		private IEnumerator _DownloadEnumerator(string path, Action<float> onProgress, Action<bool, byte[]> onFinish)
        {
            WWW www = new WWW(path);
            while(!www.isDone)
            {
                if (onProgress != null)
                {
                    onProgress(www.progress);
                }
                yield return null;
            }
            if (string.IsNullOrEmpty(www.error))
            {
                if (onFinish != null)
                {
					onFinish(true, www.bytes);
                }
            }
            else
            {
                if (onFinish != null)
                {
                    onFinish(false, Encoding.UTF8.GetBytes(www.error));
                }
            }
            www.Dispose();
        }

        public void StartRelease(Action<int, int, string> onProgress, Action<bool> onFinish)
        {
            string sourcePath = LTResCommon.configPathInAsset;
            string releasePath = LTResCommon.configPathInCache;
            LTDebug.LogFormat("packbin[asset]路径:{0}", sourcePath);
            List<LTABMD5> hadReleaseABs = LTPackConfig.LoadDataFromFile(sourcePath).GetABList();
            LTDebug.Log("配置文件读取完成,共" + hadReleaseABs.Count + "个包内资源");
            //加载装在包外的配置文件
            List<LTABMD5> releaseOutABs = new List<LTABMD5>();
            LTDebug.LogFormat("packbin[cache]路径:{0}", releasePath);
            if (File.Exists(releasePath))
            {
                releaseOutABs = LTPackConfig.LoadDataFromFile("file:///" + releasePath).GetABList();
                LTDebug.Log("配置文件读取完成,共" + releaseOutABs.Count + "个包外资源");
            }
            else
            {
                LTDebug.Log("不存在包外资源");
            }
            //对比离线资源
            LTDebug.LogFormat("开始对比文件");
            List<LTABMD5> needReleaseABs = new List<LTABMD5>();
            foreach (LTABMD5 ab in hadReleaseABs)
            {
                if (!releaseOutABs.CheckContains(ab))
                {
                    needReleaseABs.Add(ab);
                }
            }
            LTDebug.LogFormat("对比文件结束,共有{0}个文件需要解压", needReleaseABs.Count);
            StartCoroutine(this._ReleaseEnumerator(needReleaseABs, onProgress, onFinish));
        }

        bool _CheckIsLogicFile(string abName)
        {
            return abName == "ab/" + LTResCommon.logicFileName;
        }

        private static bool _IsInsideFolder(string baseDir, string fullPath)
        {
            try
            {
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string target = Path.GetFullPath(fullPath);
                return target.StartsWith(root, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        IEnumerator _ReleaseEnumerator(List<LTABMD5> needReleaseABs, Action<int, int, string> onProgress, Action<bool> onFinish)
        {
            //解压每一个文件
            this.isLogicChanged = false;
            for (int i = 0; i < needReleaseABs.Count; i++)
            {
                LTABMD5 ab = needReleaseABs[i];
                if (this._CheckIsLogicFile(ab.abPath))
                {
                    this.isLogicChanged = true;
                }
                if (onProgress != null)
                {
                    onProgress(i, needReleaseABs.Count, ab.abPath);
                }
                WWW www = new WWW(LTResCommon.inAssetPath + "/" + ab.abPath);
                yield return www;
                string error = www.error;
                byte[] data = www.bytes;
                www.Dispose();
                if (string.IsNullOrEmpty(error))
                {
                    string releasePath = LTResCommon.appCachePath + "/" + ab.abPath;
                    LTUtils.CheckPathDir(releasePath);
                    FileStream stream = new FileStream(releasePath, FileMode.Create, FileAccess.Write);
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
                else
                {
                    LTDebug.LogError("解压资源出错:" + error);
                    if (onFinish != null)
                    {
                        onFinish(false);
                    }
                    yield break;
                }
            }
            //保存配置表
            {
                WWW www = new WWW(LTResCommon.configPathInAsset);
                yield return www;
                byte[] data = www.bytes;
                www.Dispose();
                string releasePath = LTResCommon.configPathInCache;
                LTUtils.CheckPathDir(releasePath);
                FileStream fs = new FileStream(releasePath, FileMode.Create, FileAccess.Write);
                fs.Write(data, 0, data.Length);
                fs.Close();
            }
            //重载配置表
            this._ResetConfig();
            if (onFinish != null)
            {
                onFinish(true);
            }
        }

        public void StartUpdate(string url, Action<int, int, string> onProgress, Action<bool> onFinish)
        {
            string remotePackContent = url + LTResCommon.configPathName;
            WWWDownload(remotePackContent, null, (bool result, byte[] data) => {
                if (result)
                {
                    LTPackConfig packConfigOnServer = LTPackConfig.LoadDataFromString(Encoding.Default.GetString(data));
                    if (packConfigOnServer == null)
                    {
						LTDebug.LogError("资源服上有配置文件,但是文件格式不匹配");
                        if (onFinish != null)
                        {
                            onFinish(false);
                        }
                        return ;
                    }
                    StartCoroutine(_UpdateEnumerator(url, packConfigOnServer, onProgress, onFinish));
                }
                else
                {
                    if (onFinish != null)
                    {
                        onFinish(false);
                    }
                }

            });
        }

        private bool _CheckDownloadCache(string abPath, string md5, out byte[] data)
        {
            data = null;
            LTDebug.LogWarning("断点续传尚未实现");
            return false;
        }

        private IEnumerator _UpdateEnumerator(string url, LTPackConfig packConfigOnServer, 
            Action<int, int, string> onProgress, Action<bool> onFinish)
        {
            //加载本地包外配置文件
            List<LTABMD5> releaseOutABs = new List<LTABMD5>();
            if (File.Exists(LTResCommon.configPathInCache))
            {
                releaseOutABs = LTPackConfig.LoadDataFromFile("file:///" + LTResCommon.configPathInCache).GetABList();
                LTDebug.Log("配置文件读取完成,共" + releaseOutABs.Count + "个包外资源");
            }
            else
            {
                LTDebug.LogError("无包外资源");
            }
            //开始对比
            List<LTABMD5> serverABs = packConfigOnServer.GetABList();
            LTDebug.Log("共" + serverABs.Count + "个服务器资源");
            List<LTABMD5> needReleaseABs = new List<LTABMD5>();
            foreach (LTABMD5 ab in serverABs)
            {
                if (!releaseOutABs.CheckContains(ab))
                {
                    needReleaseABs.Add(ab);
                }
            }
            foreach (LTABMD5 ab in needReleaseABs)
            {
                if (!_IsInsideFolder(LTResCommon.appDownCachePath, LTResCommon.appDownCachePath + "/" + ab.abPath)
                    || !_IsInsideFolder(LTResCommon.appCachePath, LTResCommon.appCachePath + "/" + ab.abPath))
                {
                    LTDebug.LogError("资源路径不合法:" + ab.abPath);
                    if (onFinish != null)
                    {
                        onFinish(false);
                    }
                    yield break;
                }
            }
            //下载每一个文件到download文件夹
            for (int i = 0; i < needReleaseABs.Count; i++)
            {
                LTABMD5 ab = needReleaseABs[i];
                if (onProgress != null)
                {
                    onProgress(i, needReleaseABs.Count * 2, ab.abPath);
                }
                byte[] data;
                if (!_CheckDownloadCache(ab.abPath, ab.md5, out data))
                {
                    WWW www = new WWW(url + ab.abPath);
                    yield return www;
                    data = www.bytes;
                    string error = www.error;
                    www.Dispose();
                    if (!string.IsNullOrEmpty(error))
                    {
                        LTDebug.LogError("下载资源出错:" + error);
                        if (onFinish != null)
                        {
                            onFinish(false);
                        }
                        yield break;
                    }
                }
                string downLoadPath = LTResCommon.appDownCachePath + "/" + ab.abPath;
                LTUtils.CheckPathDir(downLoadPath);
                FileStream fs = new FileStream(downLoadPath, FileMode.Create, FileAccess.Write);
                fs.Write(data, 0, data.Length);
                fs.Close();
            }
            //从download文件夹转到缓存文件夹
            this.isLogicChanged = false;
            for (int i = 0; i < needReleaseABs.Count; i++)
            {
                LTABMD5 ab = needReleaseABs[i];
                if (this._CheckIsLogicFile(ab.abPath))
                {
                    this.isLogicChanged = true;
                }
                if (onProgress != null)
                {
                    onProgress(i + needReleaseABs.Count, needReleaseABs.Count * 2, ab.abPath);
                }
                string sourcePath = LTResCommon.appDownCachePath + "/" + ab.abPath;
                string releasePath = LTResCommon.appCachePath + "/" + ab.abPath;
                LTUtils.CheckPathDir(releasePath);
                try
                {
                    if (File.Exists(releasePath))
                        File.Delete(releasePath);
                    File.Move(sourcePath, releasePath);
                }
                catch (Exception e)
                {
                    LTDebug.LogException(e);
                    if (onFinish != null)
                    {
                        onFinish(false);
                    }
                    yield break;
                }
            }
            //写入配置文件
            {
                string releasePath = LTResCommon.configPathInCache;
                packConfigOnServer.SaveToPath(releasePath);
            }
            //重设配置表
            this._ResetConfig();
            if (onFinish != null)
            {
                onFinish(true);
            }
        }

        public void SwitchEmptyScene()
        {
            SceneManager.LoadScene("empty1");
            SceneManager.LoadScene("empty2");
            Resources.UnloadUnusedAssets();
        }

        public T LoadDataImmediate<T>(string path) where T : UnityEngine.Object
        {
            string keyName = path.ConvertPathNameToKeyName();
            string endDress = path.GetFileEndDress();
            return this._LoadDataImmediate<T>(keyName, endDress);
        }

        public void LoadDataAsync(string path, Action<bool, Object> callBack)
        {
            string keyName = path.ConvertPathNameToKeyName();
            string endDress = path.GetFileEndDress();
            this._LoadDataAsync(keyName, endDress, callBack);
        }

        Type _GetTypeByEndress(string endDress)
        {
            endDress = endDress.ToLower();
            switch(endDress)
            {
                case "prefab":
                    return typeof(GameObject);
                case "json":
                    return typeof(TextAsset);
                case "png":
                    return typeof(Texture2D);
                default:
                    LTDebug.LogError("未处理的endress:" + endDress);
                    return null;
            }
        }

        void LateUpdate()
        {
            bool isUnloaded = false; //回收资源

            bool isEmpty = true;//所有队列为空

            while (_realAsyncRequestQueue.Count != 0 && _AbcRequestList.Count < MAX_LOAD_COUNT)
            {
                LTAssetAsyncRequest request = this._realAsyncRequestQueue.Dequeue();
                this._OnLoadRequest(request.requireName, request.pType, request.callBack);
                isEmpty = false;
            }

            //首先处理AB加载完成事件
            for (int i = 0; i < _AbcRequestList.Count; i++)
            {
                isEmpty = false;
                LTAssetBundCreateRequest request = _AbcRequestList[i];
                if (!request.abCreateRequest.isDone)
                {
                    continue;
                }
                else
                {
                    _AbcRequestList.RemoveAt(i--);
                }
                AssetBundle ab = request.abCreateRequest.assetBundle; //LTAssetBundCreateRequest完成后要么返回ab对象,要么返回null
                if (ab == null)
                {
                    List<LTAssetBundleCreateData> cr = request.callBackList;
                    foreach (var item in cr)
                    {
                        Debug.LogError("[异步]无法加载AB:" + item.packInfo);
                        foreach (var subItem in item.callBackList)
                        {
                            if (subItem != null)
                            {
                                subItem(false, null);
                            }
                        }
                    }
                    continue;
                }
                List<LTAssetBundleCreateData> cb = request.callBackList;
                foreach (var item in cb)
                {
                    if (LOG_ENABLE)
                        Debug.Log("[异步]AB加载成功" + item.packInfo);
                    //如果是ab或者场景,则作为结尾,
                    LTAssetBundRequest ltr = new LTAssetBundRequest()
                    {
                        abRef = ab,
                        packInfo = item.packInfo
                    };
                    if (ab.isStreamedSceneAssetBundle)
                    {
                        ltr.isScene = true;
                    }
                    else
                    {
                        ltr.isScene = false;
                        ltr.abRequest = ab.LoadAssetAsync(item.packInfo.objName);
                    }
                    ltr.callBackList = item.callBackList;
                    _AbRequestList.Add(ltr);
                    _CacheAbMap(item.packInfo.bundlePath, ab, item.callBackList.Count);
                }
            }
            for (int i = 0; i < _AbRequestList.Count; i++)
            {
                isEmpty = false;
                LTAssetBundRequest na = _AbRequestList[i];
                if (!na.isScene && !na.abRequest.isDone)
                {
                    continue;
                }
                else
                {
                    _AbRequestList.RemoveAt(i--);
                }
                if (na.isScene)
                {
                    if (LOG_ENABLE)
                        Debug.Log("[异步]场景加载成功" + na.packInfo);
                    for (int s = 0; s < na.callBackList.Count; s++)
                    {
                        na.callBackList[s](true, null);
                        _ReleaseCacheAb(na.packInfo.bundlePath);
                    }
                    continue;
                }


                if (na.packInfo.mType == "ab")
                {
                    if (LOG_ENABLE)
                        Debug.Log("[异步]AB加载成功" + na.packInfo);
                    for (int s = 0; s < na.callBackList.Count; s++)
                    {
                        na.callBackList[s](true, na.abRef);
                        _ReleaseCacheAb(na.packInfo.bundlePath);
                    }
                    continue;
                }

                Object o = na.abRequest.asset;
                if (o == null && na.packInfo.mType != "shader")
                {
                    Debug.LogError("[异步]资源加载失败:" + na.packInfo);
                    for (int s = 0; s < na.callBackList.Count; s++)
                    {
                        na.callBackList[s](false, null);
                        _ReleaseCacheAb(na.packInfo.bundlePath);
                    }
                }
                else
                {
                    if (LOG_ENABLE)
                        Debug.Log("[异步]资源加载成功" + na.packInfo);
                    for (int s = 0; s < na.callBackList.Count; s++)
                    {
                        na.callBackList[s](true, o);
                        _ReleaseCacheAb(na.packInfo.bundlePath);
                    }
                }
            }


            while (_cacheAsyncRequestQueue.Count != 0)
            {
                LTAssetAsyncRequest request = this._cacheAsyncRequestQueue.Dequeue();
                this._realAsyncRequestQueue.Enqueue(request);
                isEmpty = false;
            }
            if (isEmpty == true)
            {
                if (_AbCacheList.Count > 0)
                {
                    for (int i = 0; i < _AbCacheList.Count; i++)
                    {
                        LTAssetBundleCacheData cb = _AbCacheList[i];
                        if (cb.CanDestory)
                        {
                            _AbCacheList.RemoveAt(i--);
                            isUnloaded = true;
                            if (LOG_ENABLE)
                                Debug.Log("[回收]释放资源:"+ cb.ab.name);
                            if (LOG_ENABLE)
                                Debug.Log("[回收]当前abCacheList长度为:"+_AbCacheList.Count);

                            try
                            {
                                cb.ab.Unload(false);
                            }
                            catch (Exception e)
                            {
                                LTDebug.LogException(e);
                            }
                            break; //一帧释放一个(太多了扛不住)
                        }
                    }
                }
            }


            if (isUnloaded && isEmpty)
            {
                if (LOG_ENABLE)
                    Debug.Log("[回收]调用系统资源清理");
                Resources.UnloadUnusedAssets();
            }
        }

        LTAssetBundCreateRequest GetLTABCByPackData(LTPackData packData)
        {
            for (int i = 0; i < _AbcRequestList.Count; i++)
            {
                LTAssetBundCreateRequest ltr = _AbcRequestList[i];
                if (ltr.callBackList[0].packInfo.bundlePath.Equals(packData.bundlePath))
                {
                    return ltr;
                }
            }
            return null;
        }

        LTAssetBundRequest _GetLTABByPackData(LTPackData packData)
        {
            for (int i = 0; i < _AbRequestList.Count; i++)
            {
                LTAssetBundRequest ltr = _AbRequestList[i];
                if (ltr.packInfo.keyName.Equals(packData.keyName))
                {
                    return ltr;
                }
            }
            return null;
        }

        void _ReleaseCacheAb(string assetBundlePath)
        {
            for (int i = 0; i < _AbCacheList.Count; i++)
            {
                LTAssetBundleCacheData cb = _AbCacheList[i];
                if (cb.abPath.Equals(assetBundlePath))
                {
                    cb.useNum--;
                    break;
                }
            }
        }

        void _CacheAbMap(string assetBundlePath, AssetBundle ab, int useNum)
        {
            for (int i = 0; i < _AbCacheList.Count; i++)
            {
                LTAssetBundleCacheData cb = _AbCacheList[i];
                if (cb.abPath.Equals(assetBundlePath))
                {
                    cb.useNum += useNum;
                    return ;
                }
            }
            if (ab != null) //未缓存且ab为空时不计入缓存
            {
                _AbCacheList.Add(new LTAssetBundleCacheData(ab, assetBundlePath, useNum));
            }
        }

        /// <summary>
        /// 无依赖时直接创建主加载请求
        /// </summary>
        /// <param name="packData"></param>
        /// <param name="callBack"></param>
        void _OnlyCreateMainLoad(LTPackData packData, Action<bool, Object> callBack)
        {
            if (LOG_ENABLE)
                Debug.Log("[异步]无依赖,直接加载主任务"+packData);
            AssetBundleCreateRequest requeset = AssetBundle.LoadFromFileAsync(packData.RealPath);
            if (requeset == null)
            {
                Debug.LogError(string.Format("[异步]无法创建加载请求:{0}",packData.RealPath));
                callBack(false, null);
                return;
            }

            LTAssetBundCreateRequest ltabr = new LTAssetBundCreateRequest()
            {
                callBackList = new List<LTAssetBundleCreateData>()
            };
            LTAssetBundleCreateData create = new LTAssetBundleCreateData()
            {
                callBackList = new List<Action<bool, Object>>() { callBack},
                packInfo = packData
            };
            ltabr.callBackList.Add(create);
            ltabr.abCreateRequest = requeset;
            _AbcRequestList.Add(ltabr);
        }

        void _CreateMuilteLoad(LTPackData packData, Action<bool, Object> callBack)
        {
            if (LOG_ENABLE)
                Debug.Log("[异步]有依赖,挂起主任务" + packData );
            LTMutilateCase waitAction = ClassicalSingleton<LTMutilateCaseManager>.Instance.AddMutiCaseCallBack(packData.requireAssetbundles.Length
                , (bool status,object objParam) =>
                {
                    if (LOG_ENABLE)
                        Debug.Log("[异步]依赖返回" + status + ",触发主任务" + packData);
                    if (status)
                    {
                        //先查询ltac集合中是否已存在次ltac
                        LTAssetBundCreateRequest ltabc = GetLTABCByPackData(packData);
                        if (ltabc == null)
                        {
                            //如果没有,就加载创建ltac
                            AssetBundleCreateRequest requeset = AssetBundle.LoadFromFileAsync(packData.RealPath);
                            if (requeset == null)
                            {
                                Debug.LogError(string.Format("[异步]无法创建加载请求:{0}",packData.RealPath));
                                callBack(false, null);
                                for (int i = 0; i < packData.requireAssetbundles.Length; i++)
                                {
                                    LTPackData pack = this._LocalPackConfig.GetPackDataByNameAndType(packData.requireAssetbundles[i].pKeyName
        , packData.requireAssetbundles[i].pType);
                                    this._ReleaseCacheAb(pack.bundlePath);
                                }
                                return ;
                            }
                            LTAssetBundCreateRequest ltabr = new LTAssetBundCreateRequest()
                            {
                                callBackList = new List<LTAssetBundleCreateData>()
                            };
                            LTAssetBundleCreateData dataCreate = new LTAssetBundleCreateData()
                            {
                                callBackList = new List<Action<bool, Object>>() { callBack },
                                packInfo = packData
                            };
                            ltabr.callBackList.Add(dataCreate);
                            ltabr.abCreateRequest = requeset;
                            _AbcRequestList.Add(ltabr);
                        }
                        else
                        {
                            //如果有既有任务,就把把本次的回调追加进去,这样ltac返回时,就会跳过AB阶段,直接执行
                            _AddDataToExistABCR(packData, callBack, ltabc);
                        }
                    }
                    else
                    {
                        Debug.LogError("[异步]加载依赖项失败,取消加载主依赖项" + packData.keyName);
                        callBack(false, null);
                    }
                });
            for (int i = 0; i < packData.requireAssetbundles.Length; i++)
            {
                if (LOG_ENABLE)
                    Debug.Log("[异步]加载依赖,后续触发主任务" + packData.requireAssetbundles[i]);
                string loadName = packData.requireAssetbundles[i].pKeyName; 
                string type = packData.requireAssetbundles[i].pType;
                int careIndex = i;
                this._LoadDataAsync(loadName, type, (bool status, Object obj) => {
                    if (LOG_ENABLE)
                        Debug.Log("[异步]依赖加载完成,返回" + status + "---" + loadName);
                   waitAction.UpdateResult(careIndex, status,obj);
                });
            }
        }

        static void _AddDataToExistABCR(LTPackData packData,Action<bool, Object> callBack, LTAssetBundCreateRequest insideABCR)
        {
            List<LTAssetBundleCreateData> cr = insideABCR.callBackList;
            bool status = false;
            foreach (var item in cr)
            {
                if (item.packInfo.keyName == packData.keyName)
                {
                    item.callBackList.Add(callBack);
                    status = true;
                    break;
                }
            }
            if (!status)
            {
                LTAssetBundleCreateData create = new LTAssetBundleCreateData()
                {
                    callBackList = new List<Action<bool, Object>>() { callBack },
                    packInfo = packData
                };
                insideABCR.callBackList.Add(create);
            }
        }

        void _OnLoadRequest(string requireName, string pType, Action<bool, Object> callBack)
        {
            LTPackData packData = _LocalPackConfig.GetPackDataByNameAndType(requireName, pType);
            if (packData == null)
            {
                Debug.LogError("[异步]资源加载配置表中无次资源:" + requireName + "|" + pType);
                callBack(false, null);
                return;
            }
            if (LOG_ENABLE)
                Debug.Log("[异步]接收到异步资源加载请求:" + packData);
            LTAssetBundRequest abr = _GetLTABByPackData(packData);
            if (abr != null)
            {
                abr.callBackList.Add(callBack);
                _CacheAbMap(packData.bundlePath, null, 1);
                if (LOG_ENABLE)
                    Debug.Log("[异步]AB正在加载中,直接进入AB加载队列" + packData);
                return;
            }
            AssetBundle ab = _LoadAssetBundleFromCache(packData.bundlePath, false);
            if (ab != null)
            {
                LTAssetBundRequest ltr = new LTAssetBundRequest()
                {
                    callBackList = new List<Action<bool, Object>>()
                };
                ltr.callBackList.Add(callBack);
                if (ab.isStreamedSceneAssetBundle)
                {
                    ltr.isScene = true;
                }
                else
                {
                    ltr.isScene = false;
                    ltr.abRequest = ab.LoadAssetAsync(packData.objName);
                }
                ltr.packInfo = packData;
                _AbRequestList.Add(ltr);
                if (LOG_ENABLE)
                    Debug.Log("[异步]资源已缓存,直接进入加载队列:" + packData);
                return;
            }

            LTAssetBundCreateRequest ltabr = GetLTABCByPackData(packData);
            if (ltabr != null)
            {
                _AddDataToExistABCR(packData, callBack, ltabr);
                if (LOG_ENABLE)
                    Debug.Log("[异步]加载请求中,直接进入请求队列:" + packData);
                return;
            }

            if (packData.requireAssetbundles.Length == 0)
            {
                this._OnlyCreateMainLoad(packData, callBack);
            }
            else
            {
                this._CreateMuilteLoad(packData, callBack);
            }
        }
        void _LoadDataAsync(string requireName, string pType, Action<bool, Object> callBack)
        {
            LTAssetAsyncRequest ar = new LTAssetAsyncRequest()
            {
                callBack = callBack,
                requireName = requireName,
                pType = pType
            };
            _cacheAsyncRequestQueue.Enqueue(ar);
        }
        bool _CheckRequirement(string fileName, LTPackDepenceData[] requirements)
        {
            //检查依赖性
            if (requirements == null)
            {
                return true;
            }
            for (int i = 0; i < requirements.Length; i++)
            {
                LTPackData packData = _LocalPackConfig.GetPackDataByNameAndType(requirements[i].pKeyName,requirements[i].pType);

                AssetBundle refAb = this._LoadAssetBundleFromCache(packData.bundlePath,false);
                if (refAb == null)
                {
                    string reqireName = packData.keyName;
                    string type = packData.mType;
                    Object returnO = this._LoadDataImmediate<Object>(reqireName, type);
                    if (returnO == null)
                    {
                        Debug.LogError(fileName + "文件依赖" + packData.keyName + "不存在");
                        return false;
                    }
                }
                else
                {
                    refAb.LoadAsset<Object>(packData.objName);
                }
            }

            return true;
        }



        AssetBundle _LoadAssetBundleFromCache(string bundleName,bool noAdd)
        {
            for (int i = 0; i < _AbCacheList.Count; i++)
            {
                LTAssetBundleCacheData cb = _AbCacheList[i];
                if (cb.abPath.Equals(bundleName))
                {
                    cb.useNum += noAdd ? 0 : 1;
                    return cb.ab;
                }
            }

            return null;
        }
    }
}
