/*
 * Provides the base lifecycle of a UI panel: loading its prefab through UIRoot, showing and hiding
 * it through UIManager, and unloading it, with virtual hooks for subclasses. Show runs a fixed
 * virtual chain (pre-show, enter animation, animation end, showed), and hiding runs a matching
 * chain ending in UIManager.Hide. The default animation steps finish immediately, so an override
 * that plays a real animation must call the matching end method itself. State lives in the _uiData
 * flags isLoaded and isShow. Unload drops _uiData, which a load still in flight checks for. Timers
 * registered through _AutoAddTimer are removed whenever hiding starts.
 */
using System;
using System.Collections.Generic;
using AlnoLor;
using UnityEngine;

namespace AlnoLor.UI {
    public abstract class BaseUGUI {
        protected UIData _uiData;
        protected UISeeker _uiSeeker;
        protected EUIState _state;
        protected List<int> _timerIds;

        /// <summary>
        /// 界面创建完毕 执行外部回调
        /// </summary>
        public Action _onShowed;

        /// <summary>
        /// 开始显示界面，准备各个组件
        /// </summary>
        public Action _onPreShow;

        /// <summary>
        /// 界面隐藏
        /// </summary>
        public Action _onUnload;

        public BaseUGUI() {
            _uiData = new UIData();
            _uiData.isLoaded = false;
            _uiData.isShow = false;
            _uiData.isUseOver = false;
            _state = EUIState.NONE;
            _timerIds = new List<int>();
        }

        protected virtual void _OnLoaded() {

        }

        /// <summary>
        /// 预显示
        /// </summary>
        protected virtual void _OnPreShow() {
            // The panel is registered with UIManager before the pre-show callback and the enter
            // animation run.
            UIManager.instance.Show(this);

            if (this._onPreShow != null) {
                this._onPreShow.Invoke();
            }
            this._PlayEnterAnim();
        }

        /// <summary>
        /// 播放进入动画
        /// </summary>
        protected virtual void _PlayEnterAnim() {
            // Without an animation this ends at once. An override must call _OnEnterAnimEnd when
            // done, or _onShowed never fires.
            this._OnEnterAnimEnd();
        }

        /// <summary>
        /// 进入动画播放完毕
        /// </summary>
        protected virtual void _OnEnterAnimEnd() {
            this._OnShowed();
        }

        /// <summary>
        /// 界面显示完毕
        /// </summary>
        protected virtual void _OnShowed() {
            if (this._onShowed != null) {
                this._onShowed.Invoke();
            }
        }

        /// <summary>
        /// 准备隐藏
        /// </summary>
        protected virtual void _OnPreHide() {
            //移除所有技术计时器
            for (int i = 0; i < this._timerIds.Count; i++) {
                var tid = this._timerIds[i];
                LTTimeManager.instance.RemoveTimer(tid);
            }
            // Clearing the list means a later hide does not remove the same ids again, and timers
            // added on the next show are tracked from scratch.
            this._timerIds.Clear();
            this._PlayHideAnim();
        }

        /// <summary>
        /// 播放退出动画
        /// </summary>
        protected virtual void _PlayHideAnim() {
            // As with the enter animation, an override must call _OnHideAnimEnd or UIManager.Hide
            // is never reached.
            this._OnHideAnimEnd();
        }

        /// <summary>
        /// 退出动画播放完毕
        /// </summary>
        protected virtual void _OnHideAnimEnd() {
            this._OnHidden();
        }

        /// <summary>
        /// 界面隐藏完毕
        /// </summary>
        protected virtual void _OnHidden() {
            UIManager.instance.Hide(this);
        }

        protected virtual void _OnUnload() {
            if (this._onUnload != null) {
                this._onUnload.Invoke();
            }
            // The unload callback has already run with rootObj still set. Nulling _uiData
            // afterwards is what the pending load callback in Load checks to discard a late
            // result.
            this._uiData.isLoaded = false;
            UIRoot.instance.UnLoadUI(_uiData.rootObj);
            this._uiData.rootObj = null;
            this._uiData = null;
            this._onPreShow = null;
            this._onShowed = null;
            this._onUnload = null;
        }

        /// <summary>
        /// 添加一个计时器(自动管理)
        /// </summary>
        /// <param name="deltaTime">计时器执行间隔 单位：秒</param>
        /// <param name="func">时间达到后执行的函数</param>
        /// <param name="loopCount">循环次数</param>
        protected void _AutoAddTimer(float deltaTime, Action func, int loopCount = 1) {
            // The id is kept so _OnPreHide can cancel the timer; loopCount defaults to a single
            // run.
            int tid = LTTimeManager.instance.AddTimer(deltaTime, func, loopCount);
            //加入本局部引用以便管理
            this._timerIds.Add(tid);
        }

        /// <summary>
        /// 加载面板并把自己的引用传出去
        /// </summary>
        public void Load(Action<BaseUGUI> callBack) {
            if (this._uiData.isLoaded) {
                callBack(this);
                return;
            }
            // Set before the async load, so a second Load starts no new request; it gets its
            // callback at once, before rootObj is set. On failure the flags are reset, the panel
            // leaves the open list and callBack is not called. A panel unloaded meanwhile
            // destroys what the load brings.
            this._uiData.isLoaded = true;
            UIRoot.instance.LoadUI(this._uiData.pkgName, this._uiData.uiName, (GameObject obj) => {
                if (this._uiData == null) {
                    UIRoot.instance.UnLoadUI(obj);
                }
                else if (obj != null) {
                    this._uiData.rootObj = obj;
                    this._OnLoaded();
                    callBack(this);
                }
                else {
                    this._uiData.isLoaded = false;
                    this._uiData.isShow = false;
                    UIManager.instance.Hide(this);
                    LTDebug.LogError("UI加载失败");
                }
            });
        }

        public void Show(Action onPreShow = null, Action onShowed = null) {
            if (this._uiData.isShow) {//重复显着
                return;
            }

            if (onPreShow != null) {
                // Callbacks are only replaced when a new one is given, so earlier callbacks
                // persist across later shows.
                this._onPreShow = onPreShow;
            }
            if (onShowed != null) {
                this._onShowed = onShowed;
            }
            //更新时间
            UIManager.instance.AddShowUI(this);
            this._uiData.isShow = true;

            if (this._uiData.isLoaded) {
                this._OnPreShow();
            }
            else {
                this.Load((BaseUGUI self) => {
                    if (!this._uiData.isShow) {
                        return;
                    }
                    this._OnPreShow();
                });
            }
        }

        public void Hide(bool force = false) {
            if (!this._uiData.isShow && !force) {
                return;
            }
            // With force the hide chain runs even when isShow is already false.
            _uiData.isShow = false;
            this._OnPreHide();
        }

        public void Unload(Action onUnload) {
            // isLoaded is already true while a load is in flight, so an unload then proceeds and
            // the later load callback destroys the arriving object.
            if (!this._uiData.isLoaded) {
                return;
            }
            if (onUnload != null) {
                this._onUnload = onUnload;
            }
            if (this._uiData.isShow) {
                // Hiding first cancels timers and runs UIManager.Hide before the root object is
                // unloaded.
                this.Hide(true);
            }
            this._OnUnload();
        }

        public UIData GetUIData() {
            return this._uiData;
        }
    }
}
