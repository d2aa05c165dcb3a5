/*
 * Static pass-throughs to Unity's Debug logging at error, warning and info levels, each forwarding
 * its arguments unchanged. The Format variants fill string.Format-style placeholders such as {0}
 * from objs.
 */
using System;
using UnityEngine;

namespace AlnoLor
{
    public class LTDebug
    {
        public static void LogError(string str)
        {
            Debug.LogError(str);
        }

        public static void LogErrorFormat(string str, params object[] objs)
        {
            Debug.LogErrorFormat(str, objs);
        }

        public static void LogWarning(string str)
        {
            Debug.LogWarning(str);
        }

        public static void LogWarningFormat(string str, params object[] objs)
        {
            Debug.LogWarningFormat(str, objs);
        }

        public static void Log(string str)
        {
            Debug.Log(str);
        }

        public static void LogFormat(string str, params object[] objs)
        {
            Debug.LogFormat(str, objs);
        }

        /// <summary>
        /// Logs the exception together with its stack trace at error level.
        /// </summary>
        public static void LogException(Exception e)
        {
            Debug.LogException(e);
        }

    }
}
