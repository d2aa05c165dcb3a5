/*
 * Drives the main screen through a small state machine. A tap in MAIN plays the start animation,
 * then sends GAME_START and enters GAME; in GAME a tap sends TAP_SWITCH; an end notice in GAME
 * plays the over animation and enters OVER; a tap in OVER covers the screen and resets the game.
 * TRANS marks a running transition in which taps and end notices do nothing; LOAD_VIEW_END or the
 * animation callbacks move it on.
 */
using DG.Tweening;
using AlnoLor;
using AlnoLor.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MainGame
{
    class UI_MainMediator : UIMediator
    {
        private EState _state;
        /// <summary>
        /// Realtime of the last interstitial shown; it starts at 0, so the first ad needs over 60 s
        /// since startup.
        /// </summary>
        private float _lastShowADTime;

        private enum EState
        {
            MAIN,
            GAME,
            OVER,
            TRANS,
        }

        #region 重写
        protected override void _OnBindUI()
        {
            _BindUI<UI_Main>();
        }

        protected override void _OnRegistMsg()
        {
            _RegistMsg("OPEN_MAIN_UI", _OnOpenUI);
            _RegistMsg("NORMAL_END", _OnHandleNormalEnd);
            _RegistMsg("NEW_HIGH_SCORE", _OnHandleNewEnd);
            _RegistMsg("UPDATE_SCORE", _OnHandleUpdateScore);
            _RegistMsg("LOAD_VIEW_END", _OnViewLoaded);
        }

        protected override void _OnAllUIShowed()
        {
            base._OnAllUIShowed();
            _state = EState.MAIN;
        }

        protected override void _OnBindUIEvent()
        {
            base._OnBindUIEvent();
            _GetUI<UI_Main>().img_bg.triggers.Clear();

            EventTrigger.Entry pointerDown = new EventTrigger.Entry();
            pointerDown.eventID = EventTriggerType.PointerDown;
            pointerDown.callback.AddListener(_OnPointDown);
            _GetUI<UI_Main>().img_bg.triggers.Add(pointerDown);
            _GetUI<UI_Main>().onClick_btn_rank = _OnClickRank;
            _GetUI<UI_Main>().onClick_btn_switch = _OnClickSwitch;
            _GetUI<UI_Main>().onClick_btn_share = _OnClickShare;
            _GetUI<UI_Main>().onClick_btn_music_on = _OnClickMusicOn;
            _GetUI<UI_Main>().onClick_btn_music_off = _OnClickMusicOff;
            _GetUI<UI_Main>().onClick_btn_rate = _OnClickRate;
        }

        private void _OnViewLoaded(object o)
        {
            // In MAIN the view load closes the logo; in TRANS it finishes the transition and lifts
            // the cover; GAME and OVER ignore it.
            if(_state == EState.MAIN)
            {
                UIRoot.instance.CloseLogo();
            }
            else if(_state == EState.TRANS)
            {
                _state = EState.MAIN;
                _GetUI<UI_Main>().SetCover(false);
            }
        }

        private void _OnClickRate()
        {
            LTEventCenter.SendNotify("PLAY_CLICK_AUDIO");
            LTPlatform.instance.utils.GoToMarket();
        }

        private void _OnClickRank()
        {
            LTEventCenter.SendNotify("PLAY_CLICK_AUDIO");
            GameServiceHelper.instance.ShowLeaderBoard();
        }

        private void _OnClickSwitch()
        {
            LTEventCenter.SendNotify("PLAY_CLICK_AUDIO");
            _TryShowAds();

            // Covers the screen and blocks taps, then sends RE_RANDOM_CAR after 0.2 s; in this
            // class the cover is lifted only when LOAD_VIEW_END arrives in TRANS.
            _GetUI<UI_Main>().SetCover(true);
            _state = EState.TRANS;
            LTTimeManager.instance.AddTimer(0.2f, delegate
            {
                LTEventCenter.SendNotify("RE_RANDOM_CAR");
            });
        }

        private void _OnClickShare()
        {
            LTEventCenter.SendNotify("PLAY_CLICK_AUDIO");
            string screenshotPath = System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png");
            // Only a file name is passed; the path above assumes the capture lands in
            // persistentDataPath. The file is written at the end of the frame, or later on
            // Android, so the share waits half a second for it.
            ScreenCapture.CaptureScreenshot("screenshot.png");
            LTTimeManager.instance.AddTimer(0.5f, delegate
            {
                LTPlatform.instance.utils.Share("file://" + screenshotPath);
            });
        }

        private void _OnClickMusicOn()
        {
            // The on button sets isMusicOn to false and the off button sets it to true; each then
            // refreshes the buttons.
            AudioManager.instance.isMusicOn = false;
            LTEventCenter.SendNotify("PLAY_CLICK_AUDIO");
            _GetUI<UI_Main>().UpdateMusicBtn();
        }

        private void _OnClickMusicOff()
        {
            AudioManager.instance.isMusicOn = true;
            LTEventCenter.SendNotify("PLAY_CLICK_AUDIO");
            _GetUI<UI_Main>().UpdateMusicBtn();
        }

        private void _OnHandleUpdateScore(object o)
        {
            _GetUI<UI_Main>().text_score.text = GameManager.instance.score + string.Empty;
            // Shakes the score for 0.15 s with strength 1, 10 vibrations and 90 randomness, fading
            // out; OnComplete restores scale one so the shake leaves no residual size.
            _GetUI<UI_Main>().text_score.transform.DOShakeScale(0.15f, 1, 10, 90, true).OnComplete(_ResetScale);
        }

        private void _ResetScale()
        {
            _GetUI<UI_Main>().text_score.transform.localScale = Vector3.one;
        }

        private void _OnHandleNewEnd(object o)
        {
            // Only a running game may end; the notice is dropped in other states so a second end
            // notice does not replay the animation.
            if(_state != EState.GAME)
            {
                return;
            }

            _state = EState.TRANS;
            // true here and false for NORMAL_END; OVER is entered only when the animation calls
            // back.
            _GetUI<UI_Main>().PlayOver(true,delegate {
                _state = EState.OVER;
            });
        }
        private void _OnHandleNormalEnd(object o)
        {
            if (_state != EState.GAME)
            {
                return;
            }

            _state = EState.TRANS;
            _GetUI<UI_Main>().PlayOver(false, delegate {
                _state = EState.OVER;
            });
        }

        private void _OnPointDown(BaseEventData eventData)
        {
            switch (_state)
            {
                case EState.MAIN:
                    LTEventCenter.SendNotify("PLAY_CLICK_AUDIO");
                    // TRANS during the start animation, so further taps are ignored until GAME is
                    // set.
                    _state = EState.TRANS;
                    _GetUI<UI_Main>().PlayStart(delegate
                    {
                        LTEventCenter.SendNotify("GAME_START");
                        _state = EState.GAME;
                    });
                    break;
                case EState.GAME:
                    LTEventCenter.SendNotify("TAP_SWITCH");
                    break;
                case EState.OVER:
                    _TryShowAds();
                    LTEventCenter.SendNotify("PLAY_CLICK_AUDIO");
                    _state = EState.TRANS;
                    _GetUI<UI_Main>().SetCover(true);
                    // After 0.2 s the UI returns to its entry layout and RESET_GAME is sent; the
                    // state stays TRANS until LOAD_VIEW_END.
                    LTTimeManager.instance.AddTimer(0.2f, delegate
                    {
                        _GetUI<UI_Main>().ResetToEnter();
                        LTEventCenter.SendNotify("RESET_GAME");
                    });
                    
                    break;
                default:
                    break;
            }
        }

        private void _TryShowAds()
        {
            // Shows an interstitial only when one is loaded and over 60 s of real time have passed
            // since the last: last at 100 s, a call at 150 s is skipped, one at 161 s shows.
            float d = Time.realtimeSinceStartup - _lastShowADTime;
            if (d > 60 && ADManager.instance.isInterstitialAdsLoaded)
            {
                _lastShowADTime = Time.realtimeSinceStartup;
                ADManager.instance.ShowNormalAds();
            }
        }
        #endregion

    }
}
