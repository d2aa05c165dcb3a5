/*
 * Mediator for the game UI: it opens on OPEN_GAME_UI, announces GAME_START once all its UI is
 * shown, and turns any pointer press on the background image into a TAP_SWITCH notice.
 */
using AlnoLor;
using AlnoLor.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MainGame
{
    class UI_GameMediator : UIMediator
    {
        #region 重写
        protected override void _OnBindUI()
        {
            _BindUI<UI_Game>();
        }

        protected override void _OnRegistMsg()
        {
            _RegistMsg("OPEN_GAME_UI", _OnOpenUI);
        }

        protected override void _OnAllUIShowed()
        {
            base._OnAllUIShowed();
            LTEventCenter.SendNotify("GAME_START");
        }

        protected override void _OnBindUIEvent()
        {
            base._OnBindUIEvent();
            // Clearing first drops every earlier trigger, so rebinding leaves a single PointerDown
            // entry instead of stacking listeners.
            _GetUI<UI_Game>().img_bg.triggers.Clear();
            EventTrigger.Entry pointerDown = new EventTrigger.Entry();
            pointerDown.eventID = EventTriggerType.PointerDown;
            pointerDown.callback.AddListener(_OnPointDown);
            _GetUI<UI_Game>().img_bg.triggers.Add(pointerDown);
        }

        private void _OnPointDown(BaseEventData eventData)
        {
            LTEventCenter.SendNotify("TAP_SWITCH");
        }
        #endregion

    }
}
