/*
 * Defines the serializable records stored in LTPackConfig and round-tripped with it through JSON.
 * LTPackData describes one packed asset: its bundle path, its md5 for comparison with the server,
 * whether it prefers remote loading, and its dependencies. LTPackDepenceData gives each dependency
 * as a key-name/type pair.
 */
using System;
using AlnoLor.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace AlnoLor.Res {
    [Serializable]
    public class LTPackDepenceData {
        /// <summary>
        /// 目标资源KeyName
        /// </summary>
        public string pKeyName;

        /// <summary>
        /// 目标资源类型
        /// </summary>
        public string pType;

        /// <summary>
        /// Renders the pair as "[key|type]" for log output.
        /// </summary>
        public override string ToString() {
            return string.Format("[{0}|{1}]", this.pKeyName, this.pType);
        }
    }

    /// <summary>
    /// 一个文件的ab信息
    /// </summary>
    [Serializable]
    public class LTPackData {
        /// <summary>
        /// 在资源目录中的真实名称
        /// </summary>
        public string keyName;

        /// <summary>
        /// 加载出来的实例名称
        /// </summary>
        public string objName;

        /// <summary>
        /// ab包路径 供使用 
        /// </summary>
        public string bundlePath;

        /// <summary>
        /// 打包时生成的MD5，服务器版本比较和客户端下载时使用
        /// </summary>
        public string md5;

        /// <summary>
        /// 是否优先寻找资源服务器比较md5并加载
        /// </summary>
        public bool isRemoteLoad;

        /// <summary>
        /// 加载时需要从此文件获取的assetbundle
        /// </summary>
        public LTPackDepenceData[] requireAssetbundles;

        /// <summary>
        /// 资源真实文件类型
        /// </summary>
        public string mType = "none";

        /// <summary>
        /// Plain concatenation with no separator, so the load path must end with "/" or the bundle
        /// path must start with one. Before InitLoadPath runs the static is null, which
        /// concatenation treats as empty, giving the bare bundlePath.
        /// </summary>
        public string RealPath => LTPackConfig.LOCAL_LOAD_PATH + this.bundlePath;

        public override string ToString() {
            // A null dependency array is reported as a count of 0.
            return string.Format("[Type:{0}|KeyName:{1}|ObjName:{2}|ABPath:{3}|RequireCount:{4}]",
                this.mType, this.keyName, this.objName, this.bundlePath,
                this.requireAssetbundles == null ? 0 : this.requireAssetbundles.Length);
        }
    }
}
