/*
 * Drives the menu and result screen. After loading it finds its widgets and forwards button clicks
 * to assignable actions. A blinking hint alternates between two timers. PlayStart tweens the menu
 * elements away before its callback. PlayOver brings them back with either a new-high-score banner
 * or the best score. ResetToEnter snaps the screen to its entry layout, and SetCover fades a black
 * overlay.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AlnoLor.UI;
using AlnoLor;
using DG.Tweening;

namespace MainGame
{
    public class UI_Main : BaseUGUI
	{
        public EventTrigger img_bg;
        public Text text_title;
        public Text text_hint;
        public Text text_score;
        public Text text_score_hint;
        public Button btn_rank;
        public Button btn_share;
        public Button btn_music_on;
        public Button btn_switch;
        public Button btn_music_off;
        public Button btn_rate;
        public Image img_cover;
        /// <summary>
        /// Callers assign these actions. Each is checked at click time, so it can be set after
        /// loading, and a null action makes its click do nothing.
        /// </summary>
        public System.Action onClick_btn_rank;
        public System.Action onClick_btn_share;
        public System.Action onClick_btn_music_on;
        public System.Action onClick_btn_switch;
        public System.Action onClick_btn_music_off;
        public System.Action onClick_btn_rate;
        /// <summary>
        /// While true, both _ShowHint and _HideHint return at once, so the next pending timer ends
        /// the blink chain.
        /// </summary>
        private bool _disableHint;
        /// <summary>
        /// Id of the pending blink timer, kept so _ShowHint can cancel it.
        /// </summary>
        private int _hintTimerId;
        /// <summary>
        /// Anchored Y values of the title: HIDE_Y moves it up out of view and SHOW_Y puts it in
        /// place.
        /// </summary>
        private const float HIDE_Y = 100;
        private const float SHOW_Y = -60;
        /// <summary>
        /// The hint stays visible for 1 second, then hidden for 0.4 seconds, so one blink cycle
        /// takes 1.4 seconds.
        /// </summary>
        float showTime = 1f;
        float hideTime = 0.4f;

        public UI_Main()
        {
			 _uiData.uiName = "UI_Main";
		    _uiData.pkgName = "Assets/data/ui/ui_main.prefab";
        }

        protected override void _OnLoaded()
        {
            _uiSeeker = new UISeeker(_uiData.rootObj.transform);
            img_bg = _uiSeeker.SeekUI<EventTrigger>("*img_bg");
            text_title = _uiSeeker.SeekUI<Text>("*text_title");
            text_hint = _uiSeeker.SeekUI<Text>("*text_hint");
            text_score = _uiSeeker.SeekUI<Text>("*text_score");
            text_score_hint = _uiSeeker.SeekUI<Text>("*text_score_hint");
            btn_rank = _uiSeeker.SeekUI<Button>("*btn_rank");
            btn_share = _uiSeeker.SeekUI<Button>("*btn_share");
            btn_music_on = _uiSeeker.SeekUI<Button>("*btn_music_on");
            btn_switch = _uiSeeker.SeekUI<Button>("*btn_switch");
            btn_music_off = _uiSeeker.SeekUI<Button>("*btn_music_off");
            btn_rate = _uiSeeker.SeekUI<Button>("*btn_rate");
            img_cover = _uiSeeker.SeekUI<Image>("*img_cover");

            btn_rank.onClick.AddListener(() =>
            {
                if (onClick_btn_rank != null)
                {
                    onClick_btn_rank();
                }
            });
            btn_share.onClick.AddListener(() =>
            {
                if (onClick_btn_share != null)
                {
                    onClick_btn_share();
                }
            });
            btn_music_on.onClick.AddListener(() =>
            {
                if (onClick_btn_music_on != null)
                {
                    onClick_btn_music_on();
                }
            });
            btn_switch.onClick.AddListener(() =>
            {
                if (onClick_btn_switch != null)
                {
                    onClick_btn_switch();
                }
            });
            btn_music_off.onClick.AddListener(() =>
            {
                if (onClick_btn_music_off != null)
                {
                    onClick_btn_music_off();
                }
            });
            btn_rate.onClick.AddListener(() =>
            {
                if (onClick_btn_rate != null)
                {
                    onClick_btn_rate();
                }
            });
        }

        protected override void _OnPreShow()
        {
            _ShowHint();
            UpdateMusicBtn();
            // The best score is read from GameManager each time the screen is shown.
            text_score.text = GameManager.instance.bestScore + "";
            _disableHint = false;
            // The cover starts hidden every time the screen is shown.
            img_cover.gameObject.SetActive(false);
            base._OnPreShow();
        }

        public void UpdateMusicBtn()
        {
            btn_music_on.gameObject.SetActive(AudioManager.instance.isMusicOn);
            btn_music_off.gameObject.SetActive(!AudioManager.instance.isMusicOn);
        }

        void _HideHint()
        {
            //如果已经禁用，则不执行
            if (_disableHint)
            {
                return;
            }
            text_hint.gameObject.SetActive(false);
            // This continues the chain. A hide at t=1.0 schedules a show at t=1.4, which schedules
            // the next hide at t=2.4.
            _hintTimerId = LTTimeManager.instance.AddTimer(hideTime, _ShowHint);
        }

        void _ShowHint()
        {
            //如果已经禁用，则不执行
            if (_disableHint)
            {
                return;
            }
            // A new chain replaces a pending one, so only one blinks the hint.
            LTTimeManager.instance.RemoveTimer(_hintTimerId);
            text_hint.gameObject.SetActive(true);
            _hintTimerId = LTTimeManager.instance.AddTimer(showTime, _HideHint);
        }

        /// <summary>
        /// Disabling the hint first makes any pending blink timer return without showing it again.
        /// </summary>
        public void PlayStart(System.Action onFinished)
        {
            text_hint.gameObject.SetActive(false);
            _disableHint = true;
            text_title.rectTransform.DOAnchorPosY(HIDE_Y, 0.2f);
            text_score_hint.transform.DOScale(0, 0.15f);
            // The score display is reset to 0 for the new run.
            text_score.text = 0 + "";

            // Timeline: the title, score hint, rank and music buttons start at 0, then share,
            // switch and rate at 0.1, then the score text at 0.2. onFinished also fires at 0.2,
            // while the last tween runs until 0.4.
            LTTimeManager.instance.AddTimer(0f, () =>
            {
                btn_rank.transform.DOScale(0, 0.15f);
            });

            LTTimeManager.instance.AddTimer(0.1f, () =>
            {
                btn_share.transform.DOScale(0, 0.15f);
            });
            LTTimeManager.instance.AddTimer(0.1f, () =>
            {
                btn_switch.transform.DOScale(0, 0.15f);
                btn_rate.transform.DOScale(0, 0.15f);
            });
            LTTimeManager.instance.AddTimer(0f, () =>
            {
                btn_music_off.transform.DOScale(0, 0.15f);
                btn_music_on.transform.DOScale(0, 0.15f);
            });
            LTTimeManager.instance.AddTimer(0.2f, () =>
            {
                text_score.rectTransform.DOAnchorPosY(230, 0.2f);
            });
            LTTimeManager.instance.AddTimer(0.2f, onFinished);

        }

        /// <summary>
        /// Clearing the flag and calling _ShowHint starts a new blink chain, which replaces an old
        /// chain that is still pending.
        /// </summary>
        public void PlayOver(bool isNew, System.Action onFinished)
        {
            text_hint.text = "TAP TO CONTINUE";
            _disableHint = false;
            _ShowHint();

            // On a new best, the score first moves to y 175, and after 0.15 seconds the banner at
            // (-10, 270) scales in with a sound. Otherwise the best score shows at (-10, 130)
            // right away.
            if (isNew)
            {
                text_score_hint.text = "New High Score!!!";
                text_score_hint.rectTransform.anchoredPosition3D = new Vector3(-10, 270, 0);
                text_score.rectTransform.DOAnchorPosY(175, 0.15f);
                LTTimeManager.instance.AddTimer(0.15f, () =>
                {
                    text_score_hint.transform.DOScale(1, 0.15f);
                    AudioManager.instance.PlayOneShot(AudioManager.instance.newScore);
                });
            }
            else
            {
                // Shows whatever bestScore holds at the moment PlayOver is called.
                text_score_hint.text = "BEST: " + GameManager.instance.bestScore;
                text_score_hint.rectTransform.anchoredPosition3D = new Vector3(-10, 130, 0);
                text_score_hint.transform.DOScale(1, 0.15f);
            }

            LTTimeManager.instance.AddTimer(0f, () =>
            {
                btn_rank.transform.DOScale(1, 0.15f);
            });

            LTTimeManager.instance.AddTimer(0.1f, () =>
            {
                btn_share.transform.DOScale(1, 0.15f);
            });
            LTTimeManager.instance.AddTimer(0.1f, () =>
            {
                // After a game the rate button takes the switch button's place, and ResetToEnter
                // swaps them back. Switch is scaled to 1 while inactive, so it is full size when
                // shown again.
                btn_rate.gameObject.SetActive(true);
                btn_switch.gameObject.SetActive(false);
                btn_switch.transform.DOScale(1, 0.15f);
                btn_rate.transform.DOScale(1, 0.15f);
            });
            LTTimeManager.instance.AddTimer(0f, () =>
            {
                btn_music_off.transform.DOScale(1, 0.15f);
                btn_music_on.transform.DOScale(1, 0.15f);
            });
            // Fires at 0.5 seconds, after every tween here has ended: the latest ends at 0.3 on
            // the new-best path.
            LTTimeManager.instance.AddTimer(0.5f, onFinished);
        }

        /// <summary>
        /// The 0.01-second tweens move the title, score and hint almost at once. Button scales are
        /// left as they are, and PlayOver restores them to 1.
        /// </summary>
        public void ResetToEnter()
        {
            text_hint.text = "TAP TO START";
            text_score_hint.text = "BEST:";
            text_score.text = GameManager.instance.bestScore + "";
            text_score_hint.rectTransform.DOAnchorPos3D(new Vector3(-110, 227, 0), 0.01f);
            text_title.rectTransform.DOAnchorPosY(SHOW_Y, 0.01f);
            text_score.rectTransform.DOAnchorPosY(150, 0.01f);
            btn_rate.gameObject.SetActive(false);
            btn_switch.gameObject.SetActive(true);
        }

        public void SetCover(bool isShow)
        {
            // Showing activates the cover before fading to opaque so the fade is visible. Hiding
            // deactivates it only once the fade to transparent completes.
            if (isShow)
            {
                img_cover.gameObject.SetActive(true);
                img_cover.DOColor(new Color(0, 0, 0, 1), 0.2f);
            }
            else
            {
                img_cover.DOColor(new Color(0, 0, 0, 0), 0.2f).OnComplete(() =>
                {
                    img_cover.gameObject.SetActive(false);
                });
            }
        }
	}
}
