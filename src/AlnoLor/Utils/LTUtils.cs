using System.IO;

namespace AlnoLor.Utils
{
    public static class LTUtils
    {
        /// <summary>
        /// Makes the folder that the file will be written in.
        /// </summary>
        public static void CheckPathDir(string filePath)
        {
            string dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// The file's extension without its dot: "a/b.prefab" gives "prefab".
        /// </summary>
        public static string GetFileEndDress(this string path)
        {
            return Path.GetExtension(path).TrimStart('.');
        }

        /// <summary>
        /// The path without its extension: "a/b.prefab" gives "a/b".
        /// </summary>
        public static string ConvertPathNameToKeyName(this string path)
        {
            int dot = path.LastIndexOf('.');
            return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
        }
    }
}
