/*
 * Provides one lazily created shared instance for loading configuration. LoadAllConfig runs a
 * MultiLoader and calls the given callback once the loader reports completion. _LoadConfig reads
 * the text of an object the loader already holds under jsonPath and maps that JSON into T with
 * LitJson.
 */
using System;
using LitJson;
using UnityEngine;
using AlnoLor;

namespace MainGame.Config
{
    /// <summary>
    /// 配置管理器
    /// </summary>
    public class ConfigManager
    {
        private static ConfigManager _instance;

        public static ConfigManager instance
        {
            get
            {
                // The instance is created on first access and reused afterwards.
                if(_instance == null)
                {
                    _instance = new ConfigManager();
                }
                return _instance;
            }
        }

        public void LoadAllConfig(Action onload)
        {
            var loader = new AlnoLor.Res.MultiLoader();

            loader.StartLoad((mloader) =>
            {
                LTDebug.Log("配置加载完成");
                // onload runs inside the loader's completion callback, so callers get control only
                // after loading ends.
                onload();
            });
        }

        T _LoadConfig<T>(AlnoLor.Res.MultiLoader loader, string jsonPath) where T : class
        {
            var text = (loader.GetObj(jsonPath) as TextAsset).text;
            return JsonMapper.ToObject<T>(text);
        }
    }



}
