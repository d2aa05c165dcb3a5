using System;
using UnityEngine;

namespace AlnoLor.Res {
    /// <summary>
    /// 资源公共处理
    /// </summary>
    public class LTResCommon {
        /// <summary>
        /// 客户端项目名
        /// </summary>
        public const string PROJECT_NAME = "MainGame";

        public const string DLL_NAME = "MainGame.dll";
        public const string PDB_NAME = "MainGame.pdb";
        public const string MDB_NAME = "MainGame.dll.mdb";

        /// <summary>
        /// 游戏下载的ab包在应用程序下的存储位置
        /// 对其他目录操作以编辑器下路径为准
        /// </summary>
        public static readonly string ABCachePath = Application.dataPath + "/../AssetBundles/ClientRes";

        /// <summary>
        /// 游戏发行时使用的内置ab文件读取路径
        /// 对其他目录操作以编辑器下路径为准
        /// </summary>
        public static readonly string ABReleasePath = Application.dataPath + "/StreamingAssets/data";

        /// <summary>
        /// 总配置文件的存储格式
        /// </summary>
        public static readonly string configPathName = "PackConfig.bin";

        /// <summary>
        /// The platform segments include their leading "/" so they are appended without a
        /// separator. LTUpdateComponent also puts them in its download URL.
        /// </summary>
        public static readonly string Path_Android = "/Android";

        public static readonly string Path_PC = "/PC";

        public static readonly string Path_IOS = "/IOS";

        /// <summary>
        /// 当前版本的文件名
        /// </summary>
        public static readonly string localVersionName = "LocalVersion.ver";

        public static readonly string logicFileName = "logicpack";
        
        public static readonly string debugFileName = "helptodebug";

        /// <summary>
        /// 缓存目录的版本文件路径
        /// </summary>
        public static string versionPathInCache {
            // A plain path with no URL prefix, because LTLocalVersion opens it with FileStream. It
            // throws on unlisted platforms through appCachePath.
            get { return appCachePath + "/" + localVersionName; }
        }

        /// <summary>
        /// 缓存目录的打包配置路径
        /// </summary>
        public static string configPathInCache {
            get { return appCachePath + "/" + configPathName; }
        }

        /// <summary>
        /// 内置目录逻辑资源目录
        /// </summary>
        public static string inAssetLogicPath {
            // Ends in "/" so callers append a file name directly.
            get { return inAssetPath + "/ab/"; }
        }

        /// <summary>
        /// 工程库项目目录
        /// </summary>
        public static string projectPath {
            // "{1}" appears twice. With PROJECT_NAME "MainGame" this gives
            // "<dataPath>/../Dlls/MainGame/MainGame/bin/All/".
            get { return string.Format("{0}/../Dlls/{1}/{1}/bin/All/", Application.dataPath, PROJECT_NAME); }
        }

        /// <summary>
        /// 缓存目录逻辑资源目录
        /// </summary>
        public static string inCacheLogicPath {
            get { return "file:///" + appCachePath + "/ab/"; }
        }

        /// <summary>
        /// 加载时使用的内置目录完整路径，实际加载时需要拼接文件名
        /// 移动端
        /// 安卓被压缩在jar包里，使用www加载
        /// IOS可以使用File类读取
        /// </summary>
        public static string inAssetPath {
            get {
                string path = string.Empty;
                switch (Application.platform) {
                    case (RuntimePlatform.Android):
                        path = Application.streamingAssetsPath + "/data" + Path_Android;
                        break;
                    case (RuntimePlatform.IPhonePlayer):
                        path = "file:///" + Application.streamingAssetsPath + "/data" + Path_IOS;
                        break;
                    case (RuntimePlatform.WindowsEditor):
                        path = "file:///" + Application.dataPath + "/../AssetBundles/ClientRes/" + Path_PC;
                        break;
                    case (RuntimePlatform.WindowsPlayer):
                        path = "file:///" + Application.streamingAssetsPath + "/data" + Path_PC;
                        break;
                    default:
                        // WebGL, macOS and every other unlisted platform throw here, and
                        // configPathInAsset inherits this.
                        throw new Exception("未处理的平台:" + Application.platform);
                }
                return path;
            }
        }

        /// <summary>
        /// 内置目录总配置完整路径
        /// </summary>
        public static string configPathInAsset {
            get { return inAssetPath + "/" + configPathName; }
        }

        /// <summary>
        /// 整个资源缓存路径
        /// </summary>
        public static string appDownCachePath {
            get {
                // WebGL is listed here and in appCachePath but not in inAssetPath, so only the
                // built-in paths throw there.
                switch (Application.platform) {
                    case (RuntimePlatform.Android):
                        return Application.persistentDataPath + "/downloadCache" + Path_Android;
                    case (RuntimePlatform.IPhonePlayer):
                        return Application.persistentDataPath + "/downloadCache" + Path_IOS;
                    case (RuntimePlatform.WindowsEditor):
                        return Application.dataPath + "/../AssetBundles/downloadCache" + Path_PC;
                    case (RuntimePlatform.WindowsPlayer):
                    case (RuntimePlatform.WebGLPlayer):
                        return Application.persistentDataPath + "/downloadCache" + Path_PC;
                    default:
                        throw new Exception("未处理的平台:" + Application.platform);
                }
            }
        }
        
        /// <summary>
        /// 整个资源缓存路径
        /// </summary>
        public static string appCachePath {
            get {
                // In the editor the cache is ClientRes/PC, the same tree the editor's built-in
                // path reads from.
                switch (Application.platform) {
                    case (RuntimePlatform.Android):
                        return Application.persistentDataPath + "/data" + Path_Android;
                    case (RuntimePlatform.IPhonePlayer):
                        return Application.persistentDataPath + "/data" + Path_IOS;
                    case (RuntimePlatform.WindowsEditor):
                        return Application.dataPath + "/../AssetBundles/ClientRes" + Path_PC;
                    case (RuntimePlatform.WindowsPlayer):
                    case (RuntimePlatform.WebGLPlayer):
                        return Application.persistentDataPath + "/data" + Path_PC;
                    default:
                        throw new Exception("未处理的平台:" + Application.platform);
                }
            }
        }

        /// <summary>
        /// 获取 AppStreamAssetPath
        /// </summary>
        public static string AppStreamAssetPath {
            get {
                switch (Application.platform) {
                    case (RuntimePlatform.Android):
                        return _AppStreamAssetPath + "/data" + Path_Android;
                    case (RuntimePlatform.IPhonePlayer):
                        return _AppStreamAssetPath + "/data" + Path_IOS;
                    case (RuntimePlatform.WindowsEditor):
                        return Application.dataPath + "/../AssetBundles/ClientRes" + Path_PC;
                    case (RuntimePlatform.WindowsPlayer):
                    case (RuntimePlatform.WebGLPlayer):
                        return _AppStreamAssetPath + "/data" + Path_PC;
                    default:
                        throw new Exception("未处理的平台:" + Application.platform);
                }
            }
        }

        /// <summary>
        /// On Android dataPath is the package file, and appending "!assets" addresses its assets
        /// folder as a file path instead of the jar URL form.
        /// </summary>
        private static string _AppStreamAssetPath {
            get {
                if (Application.platform == RuntimePlatform.Android) {
                    return Application.dataPath + "!assets";
                }
                return Application.streamingAssetsPath;
            }
        }
    }
}
