/*
 * Lazily created singleton that caches one BaseUGUI per type, tracks which UIs are open and owns
 * the list of UIMediators. Mediators are added by type, by instance or by scanning loaded
 * assemblies, and InitMediators must run afterwards to switch their message bindings on. Show and
 * Hide forward a UI's root object, order and top flag to UIRoot. Preloading counts outstanding
 * loads and reports completion from a per-frame update hooked into MonoHelper; Exit unhooks that
 * update along with every mediator's messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace AlnoLor.UI
{
    public class UIManager
    {
        private readonly Dictionary<Type, BaseUGUI> _uguicache;//ui缓存
        private readonly List<BaseUGUI> _openuiList;//已经展示的ui
        private readonly List<UIMediator> _mediatorList;

        private UIManager()
        {
            _uguicache = new Dictionary<Type, BaseUGUI>();
            _openuiList = new List<BaseUGUI>();
            _mediatorList = new List<UIMediator>();

            // Hooks _OnUpdate into MonoHelper's per-frame update so that preload completion gets
            // noticed.
            MonoSingleton<MonoHelper>.instance.AddAction(EUpdateType.UPDATE, _OnUpdate);
        }
        static UIManager _instance;
        public static UIManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UIManager();
                }
                return _instance;
            }
        }

        public void Exit()
        {
            // Clearing the singleton means the next access to instance builds a new manager with
            // empty caches and no mediators.
            _instance = null;

            for (int i = 0; i < _mediatorList.Count; ++i)
            {
                var mediator = _mediatorList[i];
                mediator.UnRegistMsg();
            }

            MonoSingleton<MonoHelper>.instance.RemoveAction(EUpdateType.UPDATE, _OnUpdate);
        }

        //自动注册所有对应的mediator
        public void AutoRegistAllUIMediator()
        {
            if (LTShare.useILR)
            {
                LTDebug.LogError("ILRuntime模式下暂时不支持自动注册UIMediator");
                return;
            }

            Type baseType = typeof(UIMediator);

            var assemblyArray = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assemblyItem in assemblyArray)
            {
                var typeArray = assemblyItem.GetTypes();
                foreach (var typeItem in typeArray)
                {
                    // Only direct subclasses of UIMediator match, so a class deriving from another
                    // mediator subclass is skipped. Each match is built through its parameterless
                    // constructor.
                    if (typeItem.BaseType == baseType)
                    {
                        var mediator = typeItem.Assembly.CreateInstance(typeItem.FullName) as UIMediator;
                        UIManager.instance.RegistMediator(mediator);
                    }
                }
            }
        }

        public void RegistMediator<T>() where T : UIMediator, new()
        {
            _mediatorList.Add(new T());
        }

        public void RegistMediator(UIMediator mediator)
        {
            _mediatorList.Add(mediator);
        }

        public void InitMediators()
        {
            for (int i = 0; i < _mediatorList.Count; ++i)
            {
                var mediator = _mediatorList[i];
                mediator.UnRegistMsg();//防止重复注册
                mediator.RegistMsg();
            }
        }

        int _preLoads;
        bool _isPreLoading;
        public System.Action onPreLoadFinish;
        public bool isPreloading
        {
            get
            {
                return _isPreLoading;
            }
        }

        /// <summary>
        /// 预加载UI
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void PreLoad<T>() where T : BaseUGUI, new()
        {
            Type type = typeof(T);
            // One count per call: two PreLoad calls give 2, and each load callback takes one off.
            // Completion is only reported from _OnUpdate, so the count is judged once per frame
            // rather than inside a callback.
            _preLoads++;
            _isPreLoading = true;
            BaseUGUI ui;
            // A cached UI is loaded again rather than skipped, and it still counts toward the
            // pending total.
            if (_uguicache.TryGetValue(type, out ui))
            {
                ui.Load((obj) =>
                {
                    _preLoads--;
                });
                return;
            }

            ui = new T();
            _uguicache[type] = ui;
            ui.Load((obj) =>
            {
                _preLoads--;
            });
        }

        void _OnUpdate()
        {
            // Fires onPreLoadFinish once per batch, on the first update after the counter reaches
            // zero. For example, after two preloads both call back, the next frame fires it.
            if (_isPreLoading && _preLoads < 1)
            {
                _isPreLoading = false;
                if (onPreLoadFinish != null)
                {
                    onPreLoadFinish();
                }
            }
        }

        /// <summary>
        /// 隐藏除了传入的UI
        /// </summary>
        /// <param name="uis"></param>
        public void HideExcept(params BaseUGUI[] uis)
        {
            for (int i = 0; i < _openuiList.Count; ++i)
            {
                BaseUGUI tUI = _openuiList[i];
                // An empty uis array hides every open UI.
                if (uis.Contains(tUI))
                {
                    continue;
                }

                tUI.Hide(true);
                // Steps back to re-check this index, relying on Hide(true) removing the UI from
                // _openuiList, which shifts the next entry into this slot.
                --i;
            }
        }

        public void AddShowUI(BaseUGUI ui)
        {
            _openuiList.Add(ui);
        }

        /// <summary>
        /// Show does not add the UI to the open list. AddShowUI is the separate step that makes a
        /// UI visible to HideExcept.
        /// </summary>
        public void Show(BaseUGUI ui)
        {
            UIData uiData = ui.GetUIData();
            UIRoot.instance.ShowUI(uiData.rootObj, uiData.sortOrder, uiData.isUseOver);
        }

        public void Hide(BaseUGUI ui)
        {
            UIData uiData = ui.GetUIData();
            UIRoot.instance.HideUI(uiData.rootObj);
            _openuiList.Remove(ui);
        }

        public T Get<T>() where T : BaseUGUI, new()
        {
            // Creates and caches the UI on its first request, so every caller, mediators included,
            // shares one instance per type.
            Type type = typeof(T);
            BaseUGUI ui;
            if (_uguicache.TryGetValue(type, out ui))
            {
                return ui as T;
            }
            ui = new T();
            _uguicache[type] = ui;
            return ui as T;
        }
    }

}
