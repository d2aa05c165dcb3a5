/*
 * Holds a three-part resource version and a resource server address. A version is read from either
 * of two sources: a one-line "a.b.c" file in the cache directory, or bytes shipped in the package
 * whose text splits on ":" into the version and the address. Versions are compared level by level
 * and written back to the cache file as "a.b.c" only, so a version reloaded from the cache always
 * has an empty address.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace AlnoLor.Res {
    /// <summary>
    /// 当前客户端的版本，具体数据保存在 LocalVersion.ver 文件中
    /// </summary>
    public class LTLocalVersion {
        public LTLocalVersion(int l1, int l2, int l3, string ip = "") {
            this.level1 = l1;
            this.level2 = l2;
            this.level3 = l3;
            this.resSeverIp = ip;
        }

        /// <summary>
        /// 尝试从本地资源目录中加载
        /// </summary>
        /// <returns></returns>
        public static LTLocalVersion TryLoad() {
            // With no cache file, or a line that does not split into exactly three parts, the
            // result stays 0.0.0, which compares at or below any non-negative version. int.Parse
            // throws on a non-numeric part.
            LTLocalVersion version = new LTLocalVersion(0, 0, 0);
            if (File.Exists(LTResCommon.versionPathInCache)) {
                FileStream fileStream = new FileStream(LTResCommon.versionPathInCache, FileMode.Open, FileAccess.Read);
                StreamReader streamReader = new StreamReader(fileStream);
                string strLine = streamReader.ReadLine(); //版本文件只有一行
                string[] version_level = LTStringEx.Split(strLine, ".");
                if (version_level.Length == 3) {
                    version = new LTLocalVersion(int.Parse(version_level[0]), int.Parse(version_level[1]), int.Parse(version_level[2]));
                }
                streamReader.Close();
                fileStream.Close();
            }
            return version;
        }

        /// <summary>
        /// 包内路径下的 LocalVersion.ver
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static LTLocalVersion TryLoad(byte[] bytes) {
            LTLocalVersion version = new LTLocalVersion(0, 0, 0);
            string str = Encoding.Default.GetString(bytes);
            string[] strs = LTStringEx.Split(str, ":");
            string[] version_level = LTStringEx.Split(strs[0], ".");
            if (version_level.Length == 3) {
                version = new LTLocalVersion(int.Parse(version_level[0]), int.Parse(version_level[1]), int.Parse(version_level[2]), strs[1]);
            }
            return version;
        }

        public int level1 { get; private set; }

        public int level2 { get; private set; }

        public int level3 { get; private set; }

        public string resSeverIp { get; private set; }

        public override string ToString() {
            return String.Format("{0}.{1}.{2}:{3}", this.level1, this.level2, this.level3, this.resSeverIp);
        }

        /// <summary>
        /// 对比两个版本的大小
        /// </summary>
        /// <param name="other">被比较的版本</param>
        /// <returns>-1表示 当前小于被比较版本 1表示大于被比较版本 0表示相同版本</returns>
        public int Compare(LTLocalVersion other) {
            // Returns the first non-zero difference, not strictly -1/0/1, so callers must test
            // only the sign. Example: 1.2.5 against 1.4.0 has equal level1, so it returns 2 - 4 =
            // -2, meaning this version is older.
            if (this.level1 == other.level1) {
                if (this.level2 == other.level2) {
                    return (this.level3 - other.level3);
                } else {
                    return (this.level2 - other.level2);
                }
            } else {
                return (this.level1 - other.level1);
            }
        }

        /// <summary>
        /// 保存到本地文件夹
        /// </summary>
        public void Save() {
            // FileMode.Create truncates an existing file, so the single line TryLoad() reads is
            // replaced rather than appended to.
            FileStream fileStream = new FileStream(LTResCommon.versionPathInCache, FileMode.Create, FileAccess.Write);
            StreamWriter streamWriter = new StreamWriter(fileStream);
            // The server address is not written, so it cannot survive a save and reload.
            streamWriter.Write(level1 + "." + level2 + "." + level3);
            streamWriter.Close();
            fileStream.Close();
        }
    }
}
