/*
 * Pairs a bundle path with its hash and checks lists of such pairs. The loader uses the hash-aware
 * check to decide which bundles it must copy or download. A null list counts as containing
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

using AlnoLor.Utils;

namespace AlnoLor.Res
{
    public class LTABMD5
    {
        public readonly string abPath;
        public readonly string md5;

        public LTABMD5(string abPath, string md5)
        {
            this.abPath = abPath;
            this.md5 = md5;
        }
    }

    public static class LTABMD5Ex
    {
        /// <summary>
        /// Matches on path alone and ignores the hash.
        /// </summary>
        public static bool CheckContains(this List<LTABMD5> list, string abPath)
        {
            if (list == null)
            {
                return false;
            }
            foreach (var item in list)
            {
                if (item.abPath == abPath)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first entry with the same path is compared. A matching path with a different
        /// md5 returns false, so a changed bundle counts as missing.
        /// </summary>
        public static bool CheckContains(this List<LTABMD5> list, LTABMD5 ab)
        {
            if (list == null)
            {
                return false;
            }
            foreach (var item in list)
            {
                if (item.abPath == ab.abPath)
                {
                    return item.md5 == ab.md5;
                }
            }
            return false;
        }
    }
}
