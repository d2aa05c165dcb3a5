/*
 * Runs the resource update sequence before any game UI starts. It makes sure a UIRoot exists,
 * unpacks the packaged bundles into the cache when the cached version is not newer, fetches the
 * server version file, downloads newer resources, and finally calls the finished callback. Each
 * stage continues from an LTABLoader callback, so control runs StartCheck, _OnUIRootLoaded,
 * optionally _OnReleaseEnd, then _CheckUpdate, _OnDownloadVersionFile, optionally _OnUpdateEnd,
 * and lastly _StartRealLoad. A failed unpack or resource download only logs, so onFinished is not
 * called then, whereas a failed version-file download still starts the game.
 */
using System.Text;
using UnityEngine;

namespace AlnoLor.Res {
    /// <summary>
    /// 更新组件，负责安装包中的资源更新与服务器资源更新
    /// 启动所有游戏UI前，先使用该组件更新游戏资源
    /// 此过程会加载和释放UIRoot来获取界面提示
    /// </summary>
    public class LTUpdateComponent {
        // 安装包内置的版本文件信息
        private LTLocalVersion _packVersion;
        // 本地版本文件信息 优先从本地查找资源
        private LTLocalVersion _localVersion;
        // 服务器版本文件信息
        private LTLocalVersion _serverVersion;

        private string _resServerIp;

        /// <summary>
        /// 更新完成回调
        /// </summary>
        private System.Action _onFinished;

        /// <summary>
        /// Until the cache version is read, the local version is the packaged one. _downloadUrl
        /// always uses the packaged server address, since a saved version keeps none.
        /// </summary>
        public LTUpdateComponent(LTLocalVersion packVersion) {
            _packVersion = packVersion;
            // Starting equal to the packaged version means the comparisons work even on the path
            // that never reads the cache file.
            _localVersion = _packVersion;
        }

        /// <summary>
        /// 获取资源下载路径
        /// </summary>
        private string _downloadUrl {
            get {
                // The result is "{address}/lttest/{platform}/". The platform part already begins
                // with "/", so on Android it ends in "/lttest//Android/".
                return string.Format("{0}/lttest/{1}/", _packVersion.resSeverIp, _platformIdentify);
            }
        }

        /// <summary>
        /// 平台标识符
        /// </summary>
        private string _platformIdentify {
            get {
                // The Windows editor and other platforms get "NA" here instead of an exception as
                // in LTResCommon.
                switch (Application.platform) {
                    case (RuntimePlatform.Android):
                        return LTResCommon.Path_Android;
                    case (RuntimePlatform.IPhonePlayer):
                        return LTResCommon.Path_IOS;
                    case (RuntimePlatform.WindowsPlayer):
                        return LTResCommon.Path_PC;
                    default:
                        return "NA";
                }
            }
        }
        /// <summary>
        /// 版本文件下载路径
        /// </summary>
        private string _versionUrl {
            get {
                return string.Format("{0}{1}", _downloadUrl, LTResCommon.localVersionName);
            }
        }

        /// <summary>
        /// 开始检查更新 会根据情况开启更新流程
        /// </summary>
        /// <param name="onFinished"></param>
        public void StartCheck(System.Action onFinished) {
            _onFinished = onFinished;
            // When no UIRoot object is loaded, the prefab is loaded and instantiated first. If
            // that load fails the sequence stops there.
            if (Object.FindObjectsOfType(typeof(AlnoLor.UI.UIRoot)).Length == 0) {
                AlnoLor.LTDebug.LogError("UIRoot没有提前初始化，正在尝试备用流程");
                LTABLoader.instance.LoadDataAsync("Assets/data/prefab/UIRoot.prefab", (result, obj) => {
                    if (result) {
                        GameObject.Instantiate(obj);
                        this._OnUIRootLoaded();
                    }
                    else {
                        AlnoLor.LTDebug.LogError("无法创建UIRoot");
                    }
                });
            }
            else {
                _OnUIRootLoaded();
            }
        }

        /// <summary>
        /// ab加载组件初始化完成
        /// </summary>
        void _OnUIRootLoaded() {
            // When the loader does not report local resources, unpacking always happens without
            // comparing versions.
            if (LTABLoader.instance.isLoadLocal) {
                _localVersion = LTLocalVersion.TryLoad();
                LTDebug.LogFormat("本地版本号:{0},包内版本号:{1}", _localVersion.ToString(), _packVersion.ToString());
                //当前本地版本比包内版本版本小，需要解压包内资源
                if (_localVersion.Compare(_packVersion) <= 0) {
                    LTDebug.Log("包内资源版本大于等于本地,开始解压包内资源");
                    LTABLoader.instance.StartRelease(_OnReleaseUpdate, _OnReleaseEnd);
                }
                //检查服务器更新
                else {
                    LTDebug.Log("不需要解压资源");
                    _CheckUpdate();
                }
            }
            else {
                LTDebug.Log("本地资源列表为空,开始解压包内资源");
                LTABLoader.instance.StartRelease(_OnReleaseUpdate, _OnReleaseEnd);
            }
        }
        /// <summary>
        /// 解压资源更新进度回调
        /// </summary>
        /// <param name="currentCount"></param>
        /// <param name="totalCount"></param>
        /// <param name="currentName"></param>
        private void _OnReleaseUpdate(int currentCount, int totalCount, string currentName) {
            LTDebug.LogError(string.Format("解压进度{0}/{1},正在解压{2}", currentCount, totalCount, currentName));
        }

        /// <summary>
        /// 释放资源完成
        /// </summary>
        /// <param name="success">成功与否</param>
        private void _OnReleaseEnd(bool success) {
            if (success) {
                //更新本地版本文件
                _localVersion = _packVersion;
                _localVersion.Save();
                LTDebug.Log("解压资源完成,无逻辑更新");
                _CheckUpdate();
            }
            else {
                LTDebug.LogError("致命错误，解压资源失败，请重启游戏");
            }
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        private void _CheckUpdate() {
            // The reply arrives in _OnDownloadVersionFile.
            LTABLoader.instance.WWWDownload(_versionUrl, null, _OnDownloadVersionFile);
        }

        /// <summary>
        /// 获得服务器管理版本文件
        /// </summary>
        /// <param name="data"></param>
        private void _OnDownloadVersionFile(bool result, byte[] data) {
            if (result) {
                // The server file is parsed as "a.b.c:address", but _downloadUrl keeps using the
                // packaged address.
                _serverVersion = LTLocalVersion.TryLoad(data);
                LTDebug.LogFormat("服务器版本号:{0},客户端版本号:{1}", _serverVersion.ToString(), _localVersion.ToString());
                // Only a strictly newer server version triggers a download. Example: local 1.2.3
                // against server 1.3.0 gives -1, so StartUpdate runs.
                if (_localVersion.Compare(_serverVersion) < 0) {
                    LTDebug.Log("服务器资源版本高于本地资源，需要更新资源");
                    LTABLoader.instance.StartUpdate(_downloadUrl, _OnUpdateUpdate, _OnUpdateEnd);
                }
                else {
                    LTDebug.Log("服务器资源版本小于等于本地资源,直接启动游戏");
                    _StartRealLoad();
                }
            }
            else {
                // On failure the data bytes are read as UTF-8 error text, and the game starts with
                // the current resources.
                string errMsg = Encoding.UTF8.GetString(data);
                LTDebug.LogErrorFormat("下载ver文件失败{0},url:{1},直接启动游戏", errMsg, _versionUrl);
                _StartRealLoad();

            }
        }
        /// <summary>
        /// 更新资源更新进度监听
        /// </summary>
        /// <param name="currentCount">当前下载数</param>
        /// <param name="totalCount">总下载数</param>
        /// <param name="currentName">当前下载名称</param>
        private void _OnUpdateUpdate(int currentCount, int totalCount, string currentName) {
            LTDebug.LogError(string.Format("解压进度{0}/{1},正在下载{2}", currentCount, totalCount, currentName));
        }


        /// <summary>
        /// 更新游戏完毕
        /// </summary>
        /// <param name="result">是否成功</param>
        private void _OnUpdateEnd(bool result) {
            if (result) {
                LTDebug.LogError("更新游戏完成,");
                // The server version becomes the saved local version, so the next launch compares
                // from it.
                _localVersion = _serverVersion;
                _localVersion.Save();
                LTDebug.LogError("启动游戏"); 
                _StartRealLoad();
            }
            else {
                LTDebug.LogError("更新游戏失败,请重新启动游戏"); 
            }
        }

        /// <summary>
        /// 启动游戏
        /// </summary>
        private void _StartRealLoad() {
            if (_onFinished != null) {
                _onFinished.Invoke();
            }
        }
    }
}
