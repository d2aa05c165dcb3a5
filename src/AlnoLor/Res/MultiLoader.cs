/*
 * Loads a set of asset paths concurrently through LTABLoader and calls onLoad once the number of
 * completed requests reaches the number of queued paths, counting failures as completions. Loaded
 * objects are stored by path, and failed ones are simply absent. onProgress fires after each
 * completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlnoLor.Res {
    public class MultiLoader {

        private Dictionary<string, UnityEngine.Object> _loadObjs;
        private List<string> _needLoadDatas;

        private int _loadCount;

        public MultiLoader() {
            this._loadObjs = new Dictionary<string, UnityEngine.Object>();
            this._needLoadDatas = new List<string>();
            this._loadCount = 0;
        }

        public void AddLoadData(string path) {
            // Duplicates are dropped so each path counts once toward the finishing total.
            if (this._needLoadDatas.Contains(path)) {
                return;
            }
            this._needLoadDatas.Add(path);
        }

        public void StartLoad(Action<MultiLoader> onLoad, Action<MultiLoader> onProgress = null) {
            // With nothing queued, onLoad runs at once and synchronously.
            if (this._needLoadDatas.Count == 0) {
                if (onLoad != null) {
                    onLoad(this);
                }
                return;
            }
            foreach (var path in this._needLoadDatas) {
                LTABLoader.instance.LoadDataAsync(path, (result, obj) => {
                    if (result) {
                        this._loadObjs[path] = obj;
                    }
                    // Failures are counted too. Example: three paths with one failure still fire
                    // onLoad after the third callback, and GetObj returns null for the failed
                    // path.
                    this._loadCount++;
                    if (onProgress != null) {
                        onProgress(this);
                    }
                    if (this._loadCount >= this._needLoadDatas.Count) {
                        if (onLoad != null) {
                            onLoad(this);
                        }
                    }
                });
            }
        }

        public UnityEngine.Object GetObj(string path) {
            UnityEngine.Object obj;
            if (this._loadObjs.TryGetValue(path, out obj)) {
                return obj;
            }
            return null;
        }

        public GameObject GetInstance(string path) {
            // The cast gives null for a path that failed or was never queued and for any asset
            // that is not a GameObject.
            var obj = this.GetObj(path) as GameObject;
            return GameObject.Instantiate(obj);
        }
    }
}
