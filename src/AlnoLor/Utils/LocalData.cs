/*
 * Lazily created wrapper over PlayerPrefs string storage. It registers a save of all preferences
 * to run when MonoHelper's onDestory callbacks fire.
 */
using UnityEngine;

namespace AlnoLor.Utils
{
    public class LocalData
    {
        private LocalData()
        {
            // Creating the instance registers SaveAll, so writes made through SaveStr are written
            // out at that point even without an explicit SaveAll.
            MonoSingleton<MonoHelper>.instance.onDestory.Add(SaveAll);
        }

        static LocalData _instance;
        public static LocalData instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LocalData();
                }
                return _instance;
            }
        }

        public string GetStr(string key)
        {
            // A missing key yields an empty string.
            return PlayerPrefs.GetString(key);
        }

        public void SaveStr(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }
        public void SaveAll()
        {
            PlayerPrefs.Save();
        }
    }
}
