/*
 * MonoBehaviour singleton that owns the UI canvas tree. The tree has a top canvas, one canvas per
 * sort order cloned on demand from a hidden template, and an inactive cache that holds loaded or
 * hidden UI objects. A shown object moves onto a canvas and is kept in order by its recorded sort
 * order, then goes back to the cache when hidden. It also fades out and destroys a startup logo
 * once. instance throws until Awake has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlnoLor.Res;

namespace AlnoLor.UI
{
    public class UIRoot : MonoBehaviour
    {
        [SerializeField]
        Canvas _baseCanvas;
        [SerializeField]
        Transform _topCanvas;
        [SerializeField]
        Transform _cache;

        [SerializeField]
        GameObject _logo;
        bool _isLogoDestoryed;

        Dictionary<int, Transform> _sortCanvas;
        static UIRoot _instance;
        Dictionary<GameObject, int> _dictOrder;

        public static UIRoot instance
        {
            get
            {
                if (_instance == null)
                {
                    throw new Exception("请先创建UIRoot");
                }
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
            _dictOrder = new Dictionary<GameObject, int>();
            _sortCanvas = new Dictionary<int, Transform>();
            // The base canvas serves as a template for per-order canvases, so it is kept inactive
            // and emptied, and its clones start with no children.
            this._baseCanvas.gameObject.SetActive(false);
            DeleteAllChild(this._baseCanvas.transform);
            this._cache.gameObject.SetActive(false);
            DontDestroyOnLoad(this.gameObject);

            _isLogoDestoryed = false;
        }

        void Start()
        {
            this._topCanvas.gameObject.SetActive(true);
        }

        void DeleteAllChild(Transform transform)
        {
            // Destroy is deferred to the end of the frame, so childCount stays the same during the
            // loop and walking forward reaches every child.
            for (int i = 0; i < transform.childCount; ++i)
            {
                GameObject.Destroy(transform.GetChild(i).gameObject);
            }
        }

        public void LoadUI(string pkgName, string uiName, Action<GameObject> loadCB)
        {
            LTABLoader.instance.LoadDataAsync(pkgName, (result, obj) =>
              {
                  if (result)
                  {
                      // Created under the inactive cache, so it stays hidden until ShowUI
                      // reparents it. On a failed load loadCB gets null.
                      var go = GameObject.Instantiate(obj, this._cache) as GameObject;
                      go.name = uiName;
                      loadCB.Invoke(go);
                  }
                  else
                  {
                      Debug.LogError(pkgName + "无法加载,UI:" + uiName + "加载失败");
                      loadCB.Invoke(null);
                  }

              });
        }

        /// <summary>
        /// 展示UI
        /// </summary>
        /// <param name="obj"></param>
        public void ShowUI(GameObject obj, int sortOrder, bool isTop)
        {
            if (obj == null)
            {
                return;
            }
            if (_dictOrder.ContainsKey(obj))
            {
                _dictOrder[obj] = sortOrder;
            }
            else
            {
                _dictOrder.Add(obj, sortOrder);
            }

            Transform tTransform = this._topCanvas;
            GameObject hisGO;
            int hisOrder;
            // A top UI ignores sortOrder when choosing its canvas but still records it, so it is
            // ordered among the other top UIs.
            if (isTop)
            {
                obj.transform.SetParent(tTransform, false);
            }
            else
            {
                // Each new sort order gets a canvas cloned next to the base canvas with that
                // sortingOrder. It is cached for reuse and activated, since the template is
                // inactive.
                if (!_sortCanvas.TryGetValue(sortOrder, out tTransform))
                {
                    var canvasObj = GameObject.Instantiate(this._baseCanvas.gameObject, this._baseCanvas.transform.parent);
                    canvasObj.name = "Canvas_" + sortOrder;
                    var canvasTmp = canvasObj.GetComponent<Canvas>();
                    canvasTmp.sortingOrder = sortOrder;
                    _sortCanvas.Add(sortOrder, canvasTmp.transform);
                    tTransform = canvasObj.transform;
                    canvasObj.SetActive(true);
                }
                obj.transform.SetParent(tTransform, false);
            }

            bool isSetPos = false;
            // After SetParent the object is the last child, so the scan starts one before it and
            // places the object after the last sibling whose order is not greater. Example: orders
            // 1, 3, 5 plus a new 4 give 1, 3, 4, 5, and an equal order lands after existing ones.
            // Every other child here must have been shown through ShowUI, or the order lookup
            // throws.
            for (int i = tTransform.childCount - 2; i >= 0; --i)
            {
                hisGO = tTransform.GetChild(i).gameObject;
                hisOrder = _dictOrder[hisGO];
                if (hisOrder <= sortOrder)
                {
                    obj.transform.SetSiblingIndex(i + 1);
                    isSetPos = true;
                    break;
                }
            }
            if (!isSetPos)
            {
                obj.transform.SetAsFirstSibling();
            }
        }

        public void HideUI(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }
            if (_dictOrder.ContainsKey(obj))
            {
                _dictOrder.Remove(obj);
            }

            // Parenting under the inactive cache hides the object while keeping it loaded for a
            // later ShowUI.
            obj.transform.SetParent(this._cache, false);
        }

        public void UnLoadUI(GameObject obj)
        {
            GameObject.Destroy(obj);
        }

        public void CloseLogo()
        {
            if (_isLogoDestoryed)
            {
                return;
            }
            _isLogoDestoryed = true;

            // Invoke finds methods by name, so renaming _HideBack or _DestoryLogo stops them
            // running. The two 0.2-second fades start at 0.5 seconds and end by about 0.9, before
            // the destroy at 1.5.
            Invoke("_HideBack", 0.5f);
            Invoke("_DestoryLogo", 1.5f);
        }

        void _HideBack()
        {
            var backImage = _logo.transform.GetComponent<Image>();
            var logoImage = _logo.transform.GetChild(0).GetComponent<Image>();
            logoImage.DOFade(0f, 0.2f).OnComplete(() =>
            {
                backImage.DOFade(0f, 0.2f);
            });
        }

        void _DestoryLogo()
        {
            Destroy(_logo);
        }
    }

}
