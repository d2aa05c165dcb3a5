/*
 * Keeps a serializable list of per-file bundle records plus a version code, round-tripped as JSON
 * through Unity's JsonUtility. Records are keyed by key name and type. AddPackData refuses a
 * second record whose key matches ignoring case, while GetPackDataByNameAndType matches
 * case-sensitively. Both loaders return an empty config instead of null on any failure, so callers
 * always get an object. The static load path set by InitLoadPath is the prefix LTPackData.RealPath
 * puts before every bundle path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlnoLor.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AlnoLor.Res {
    /// <summary>
    /// 总打包配置
    /// </summary>
    [Serializable]
    public class LTPackConfig {
        /// <summary>
        /// SerializeField lets JsonUtility write and read this private list along with the public
        /// VersionCode.
        /// </summary>
        [SerializeField]
        private List<LTPackData> packDatas;

        public int VersionCode = 0;

        public LTPackConfig() {
            this.packDatas = new List<LTPackData>();
        }

        /// <summary>
        /// Static and outside JSON serialization, so it is shared by every config and must be set
        /// through InitLoadPath after loading.
        /// </summary>
        public static string LOCAL_LOAD_PATH { get; private set; }

        /// <summary>
        /// 根据文件名判断真正的类型
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetTypeByFileName(string name) {
            return LTUtils.GetFileEndDress(name);
        }

        /// <summary>
        /// 获取所有需要打出ab包的文件信息列表
        /// 可能含相同ab的信息
        /// </summary>
        /// <returns></returns>
        public List<LTABMD5> GetABList() {
            // Several records can share one bundle path. The first record seen supplies that
            // bundle's md5, and later records with the same path are skipped, keeping list order.
            List<LTABMD5> abMd5List = new List<LTABMD5>();
            foreach (LTPackData packData in this.packDatas) {
                if (!LTABMD5Ex.CheckContains(abMd5List, packData.bundlePath)) {
                    abMd5List.Add(new LTABMD5(packData.bundlePath, packData.md5));
                }
            }
            return abMd5List;
        }

        /// <summary>
        /// 添加打包配置
        /// </summary>
        /// <param name="packData"></param>
        public void AddPackData(LTPackData packData) {
            // A duplicate key/type pair is logged and dropped; the record already stored is kept.
            if (this.CheckExistByName(packData.keyName, packData.mType)) {
                Debug.LogError("已存在重名打包配置" + packData.keyName + ",无法添加");
                return;
            }
            this.packDatas.Add(packData);
        }

        /// <summary>
        /// 检查是否已经存在
        /// </summary>
        /// <returns></returns>
        public bool CheckExistByName(string keyName, string type) {
            for (int i = 0; i < this.packDatas.Count; i++) {
                LTPackData packData = this.packDatas[i];
                // Key names compare with current-culture case-insensitivity, while types must
                // match exactly.
                if (string.Equals(packData.keyName, keyName, StringComparison.CurrentCultureIgnoreCase) && packData.mType == type) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 根据名称和文件类型获取配置信息
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public LTPackData GetPackDataByNameAndType(string fileName, string type) {
            for (int i = 0; i < this.packDatas.Count; i++) {
                LTPackData packData = this.packDatas[i];
                // Unlike CheckExistByName this is a case-sensitive match of the whole key, so
                // "ui/main" does not match "old/ui/main". Returns null when nothing matches.
                if (packData.keyName == fileName && packData.mType == type) {
                    return packData;
                }
            }
            Debug.LogWarning("配置中不存在文件:" + fileName + "类型:" + type);
            return null;
        }

        /// <summary>
        /// 将该对象序列化为Json字符串并保存到指定路径
        /// </summary>
        /// <param name="savePath"></param>
        public void SaveToPath(string savePath) {
            //删除原有文件
            if (File.Exists(savePath)) {
                File.Delete(savePath);
            }
            LTUtils.CheckPathDir(savePath);
            // JsonUtility writes only serialized instance fields, here packDatas and VersionCode,
            // so LOCAL_LOAD_PATH is not saved.
            string jsonStr = JsonUtility.ToJson(this);
            File.WriteAllText(savePath, jsonStr);
        }

        public void InitLoadPath(string loadPath) {
            LOCAL_LOAD_PATH = loadPath;
        }

        public static LTPackConfig LoadDataFromString(string jsonStr) {
            try {
                // A null result and a thrown exception both end in a logged, empty config.
                LTPackConfig packConfig = JsonUtility.FromJson<LTPackConfig>(jsonStr);
                if (packConfig == null) {
                    LTDebug.LogError(jsonStr + "解析失败");
                    return new LTPackConfig();
                }
                return packConfig;
            } catch (Exception e) {
                LTDebug.LogException(e);
                return new LTPackConfig();
            }
        }

        public static LTPackConfig LoadDataFromFile(string filePath) {
            // The empty loop blocks the calling thread until the request finishes, making the read
            // synchronous; WWW handles file URLs and the Android in-package path described in
            // LTResCommon alike.
            WWW www = new WWW(filePath);
            while (!www.isDone);
            if (!string.IsNullOrEmpty(www.error)) {
                LTDebug.LogError(filePath + "加载失败:" + www.error);
                www.Dispose();
                return new LTPackConfig();
            }
            string jsonStr = www.text;
            www.Dispose();
            // An empty body is treated as a failure before any JSON parsing is attempted.
            if (jsonStr == null || jsonStr.Length == 0) {
                LTDebug.LogError(filePath + "内容为空");
                return new LTPackConfig();
            }
            return LoadDataFromString(jsonStr);
        }
    }
}
