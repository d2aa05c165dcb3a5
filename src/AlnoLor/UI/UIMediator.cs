/*
 * Base for objects that group several UIs and open them together. A subclass stores its message
 * handlers in _OnRegistMsg, which the constructor calls. It picks its UIs with _BindUI inside
 * _OnBindUI, which runs lazily on the first open. Opening shows each bound UI and counts the
 * callbacks; when the last one arrives, the mediator is marked shown and _OnAllUIShowed runs,
 * which by default calls _OnBindUIEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlnoLor.UI
{
    public abstract class UIMediator
    {
        protected List<BaseUGUI> _controlUIs = null;
        protected LTEventContainer _eventContainer;
        int _needOpenUICount = 0;
        bool _isUIBinded = false;
        protected bool _isShowed = false;

        public UIMediator()
        {
            _controlUIs = new List<BaseUGUI>();
            _eventContainer = new LTEventContainer();
            // The override runs before the subclass constructor body, so it must not depend on
            // fields that body assigns. Handlers are only stored here and take effect once
            // RegistMsg is called.
            _OnRegistMsg();
            _isUIBinded = false;
        }

        protected abstract void _OnBindUI();

        protected abstract void _OnRegistMsg();

        internal void UnRegistMsg()
        {
            _eventContainer.UnRegistAll();
        }

        internal void RegistMsg()
        {
            _eventContainer.RegistAll();
        }

        protected virtual void _OnAllUIShowed()
        {
            _OnBindUIEvent();
        }

        protected virtual void _OnBindUIEvent()
        {
        }

        protected virtual void _OnOpenUI(object o)
        {
            _OpenAllUI();
        }

        protected void _OpenAllUI()
        {
            if (_isShowed)
            {
                return;
            }
            if (!_isUIBinded)
            {
                _OnBindUI();
                _isUIBinded = true;
            }
            // Example: three bound UIs set the count to 3, each show callback subtracts one, and
            // the third callback triggers the all-shown step. With no bound UIs the count starts
            // at 0 and that step never runs.
            _needOpenUICount = _controlUIs.Count;
            for (int i = 0; i < _needOpenUICount; ++i)
            {
                BaseUGUI ui = _controlUIs[i];
                ui.Show(null, _OnSingleUIShowed);
            }
        }

        protected void _CloseAllUI(object o = null)
        {
            // Hiding is synchronous, so _OnAllUIHide runs straight after the loop. Clearing
            // _isShowed lets the next open show everything again.
            _isShowed = false;
            _needOpenUICount = _controlUIs.Count;
            for (int i = 0; i < _needOpenUICount; ++i)
            {
                BaseUGUI ui = _controlUIs[i];
                ui.Hide(true);
            }
            _OnAllUIHide();
        }

        protected virtual void _OnAllUIHide()
        {

        }

        protected void _OnSingleUIShowed()
        {
            _needOpenUICount--;
            if (_needOpenUICount == 0)
            {
                _isShowed = true;
                _OnAllUIShowed();
            }
        }

        protected void _RegistMsg(string msgID, System.Action<object> callBack, bool doImd = false)
        {
            _eventContainer.BindEvent(msgID, callBack, doImd);
        }

        protected T _GetUI<T>() where T : BaseUGUI, new()
        {
            return UIManager.instance.Get<T>();
        }

        protected void _BindUI<T>() where T : BaseUGUI, new()
        {
            // Because Get caches per type, a UI bound here is the same instance that other
            // mediators and UIManager see.
            T ui = UIManager.instance.Get<T>();
            if (ui == null)
            {
                LTDebug.LogError("UI创建异常:" + typeof(T));
                return;
            }
            if (_controlUIs.Contains(ui))
            {
                LTDebug.LogError("重复注册UI:" + ui.GetUIData().uiName);
                return;
            }
            _controlUIs.Add(ui);
        }
    }
}
