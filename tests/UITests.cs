/*
 * Exercises the game's screens, ads and event flow on the freshly booted engine that TestWorld
 * gives each test, so every test first builds its world with OpenUIWorld. Tests drive the game by
 * sending LTEventCenter notifications, stepping frames and pressing named elements with
 * Engine.Press, then check visible texts, recorded event ids, panel data and the captured console
 * output. OpenMain brings the main screen to its "TAP TO START" state, which most tests need
 * before pressing anything. Record lists event ids in the order they are sent, so assertions on
 * its list check both order and count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AlnoLor;
using AlnoLor.Res;
using AlnoLor.UI;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MainGame.Tests
{
    public class UITests : TestWorld
    {
        /// <summary>What the game's start and Stage_Main put in place before the screens open.</summary>
        void OpenUIWorld()
        {
            // Capture starts before any setup call, so lines written while the world is built also
            // land in output, which later tests search and count.
            CaptureOutput();
            LTABLoader.InitLoader();
            // The loader must be initialised first; this instantiated root is what
            // UIRoot.instance, FindUI and the canvas lookups below search.
            Object.Instantiate(LTABLoader.instance.LoadDataImmediate<GameObject>("Assets/data/prefab/UIRoot.prefab"));
            Object.Instantiate(LTABLoader.instance.LoadDataImmediate<GameObject>("Assets/data/prefab/AudioManager.prefab"));
            // The ads manager is built by hand and loads its ads here; later tests reach it
            // through ADManager.instance.
            new GameObject("ADManager").AddComponent<ADManager>().LoadOtherAds();
            GameManager.instance.Init();
            // Both mediators are registered before InitMediators, so both screens answer their
            // open notifications.
            UIManager.instance.RegistMediator<UI_MainMediator>();
            UIManager.instance.RegistMediator<UI_GameMediator>();
            UIManager.instance.InitMediators();
        }

        /// <summary>
        /// Matches a whole visible text exactly, not a part of one.
        /// </summary>
        static bool Shows(string text) => Engine.VisibleTexts().Contains(text);

        static T FindUI<T>(string name) where T : Object => new UISeeker(UIRoot.instance.transform).SeekUI<T>("*" + name);

        /// <summary>
        /// Fetched on each use, so it is always the panel of the current world.
        /// </summary>
        static UI_Main Main => UIManager.instance.Get<UI_Main>();

        void OpenMain()
        {
            // The best score is sent first, so the opened screen shows "7" beside "BEST:".
            LTEventCenter.SendNotify("UPDATE_BEST_SCORE", 7);
            LTEventCenter.SendNotify("OPEN_MAIN_UI");
            FramesUntil(() => Shows("TAP TO START"));
        }

        [Fact]
        public void MainScreenTapsFollowItsStates()
        {
            OpenUIWorld();
            // Recording starts before the screen opens; the list stays empty until the first tap
            // below.
            List<string> seen = Record("GAME_START", "TAP_SWITCH", "RESET_GAME");
            OpenMain();
            Assert.Equal(new[] { "LANE SWITCH", "TAP TO START", "7", "BEST:" }, Engine.VisibleTexts());
            // The hint blinks: it must vanish and come back before the round begins.
            FramesUntil(() => !Shows("TAP TO START"));
            FramesUntil(() => Shows("TAP TO START"));

            LTEventCenter.SendNotify("NORMAL_END");
            LTEventCenter.SendNotify("LOAD_VIEW_END");
            Frames(16);
            Assert.Null(UIRoot.instance.transform.Find("LogoCanvas/Logo"));
            // Press returns true here, yet nothing is sent until frames pass; GAME_START arrives
            // within three frames, while the switch tap below is sent at once.
            Assert.True(Engine.Press("img_bg"));
            Assert.Empty(seen);
            Frames(3);
            Assert.Equal(new[] { "GAME_START" }, seen);
            Assert.Equal("0", Engine.VisibleTexts()[1]);
            Engine.Press("img_bg");
            Assert.Equal(new[] { "GAME_START", "TAP_SWITCH" }, seen);

            // A new best before the round ends changes the end screen: the banner shows and the
            // hint asks to continue.
            LTEventCenter.SendNotify("NEW_HIGH_SCORE");
            LTEventCenter.SendNotify("NORMAL_END");
            Frames(6);
            Assert.Contains("New High Score!!!", Engine.VisibleTexts());
            Assert.Equal("TAP TO CONTINUE", Main.text_hint.text);
            Engine.Press("img_bg");
            Frames(3);
            Assert.Equal(new Color(0, 0, 0, 1), FindUI<UnityEngine.UI.Image>("img_cover").color);
            Assert.Equal("RESET_GAME", seen.Last());
            Assert.Equal(new[] { "TAP TO START", "7", "BEST:" }, new[] { Main.text_hint.text, Main.text_score.text, Main.text_score_hint.text });
            // Before LOAD_VIEW_END the tap does nothing: the count stays at three, and only after
            // the cover hides does a tap start the game again.
            Engine.Press("img_bg");
            Assert.Equal(3, seen.Count);
            LTEventCenter.SendNotify("LOAD_VIEW_END");
            Frames(3);
            Assert.False(FindUI<UnityEngine.UI.Image>("img_cover").gameObject.activeSelf);
            Engine.Press("img_bg");
            Frames(3);
            Assert.Equal("GAME_START", seen.Last());
        }

        [Fact]
        public void MainScreenButtonsActAndEachPlaysTheClick()
        {
            OpenUIWorld();
            OpenMain();
            // Recording starts after the screen is open, so only the five button clicks and the
            // car reroll from the switch are seen.
            List<string> seen = Record("PLAY_CLICK_AUDIO", "RE_RANDOM_CAR");
            Engine.Press("btn_music_on");
            Assert.False(AudioManager.instance.isMusicOn);
            // Once music is off, Press returns false for the on button.
            Assert.False(Engine.Press("btn_music_on"));
            Engine.Press("btn_music_off");
            Assert.True(AudioManager.instance.isMusicOn);
            Engine.Press("btn_rank");
            Engine.Press("btn_share");
            Engine.Press("btn_switch");
            Assert.True(FindUI<UnityEngine.UI.Image>("img_cover").gameObject.activeSelf);
            Frames(3);
            Assert.Equal(new[] { "PLAY_CLICK_AUDIO", "PLAY_CLICK_AUDIO", "PLAY_CLICK_AUDIO", "PLAY_CLICK_AUDIO", "PLAY_CLICK_AUDIO", "RE_RANDOM_CAR" }, seen);
            string screenshot = Path.Combine(persistent, "screenshot.png");
            Assert.True(File.Exists(screenshot));
            Assert.Contains("[Social] show leaderboard", output.ToString());
            Frames(3);
            // The share opens the capture only once the frame's end has written it.
            string log = output.ToString();
            // IndexOf gives -1 when a line is missing, so the range fails unless the capture is
            // logged and comes at or before the open of the same file.
            Assert.InRange(log.IndexOf("[Screen] capture screenshot.png"), 0, log.IndexOf("[Application] open file://" + screenshot));

            // Rate cannot be pressed before a round has ended; after one full round the hint joins
            // the best score and the button opens a market link.
            Assert.False(Engine.Press("btn_rate"));
            LTEventCenter.SendNotify("LOAD_VIEW_END");
            Engine.Press("img_bg");
            Frames(3);
            LTEventCenter.SendNotify("NORMAL_END");
            Frames(6);
            Assert.Equal("BEST: 7", Main.text_score_hint.text);
            Assert.True(Engine.Press("btn_rate"));
            Assert.Contains("[Application] open market://", output.ToString());
        }

        [Fact]
        public void UpdateScoreShowsTheScoreAndItsShakeEndsAtScaleOne()
        {
            OpenUIWorld();
            OpenMain();
            LTEventCenter.SendNotify("GAME_START");
            LTEventCenter.SendNotify("PASS_FAR");
            Frames(1);
            // One frame after a far pass the score text is mid-shake, not at scale one.
            Assert.NotEqual(Vector3.one, Main.text_score.transform.localScale);
            LTEventCenter.SendNotify("PASS_NEAR");
            // One far and one near pass make the score 2, shown at once without a frame.
            Assert.Contains("2", Engine.VisibleTexts());
            Frames(5);
            // Five more frames let the shake finish at exactly scale one.
            Assert.True(Main.text_score.transform.localScale == Vector3.one);
        }

        [Fact]
        public void GameScreenStartsTheGameOnceShownAndTurnsTapsIntoSwitches()
        {
            OpenUIWorld();
            List<string> seen = Record("GAME_START", "TAP_SWITCH");
            // Opening twice still sends GAME_START only once, as the exact two-entry list below
            // checks.
            LTEventCenter.SendNotify("OPEN_GAME_UI");
            LTEventCenter.SendNotify("OPEN_GAME_UI");
            FramesUntil(() => seen.Count > 0);
            Engine.Press("img_bg");
            Frames(3);
            Assert.Equal(new[] { "GAME_START", "TAP_SWITCH" }, seen);
        }

        /// <summary>A third screen of the test's own, on the game screen's prefab.</summary>
        class UI_Other : BaseUGUI
        {
            public UI_Other()
            {
                // It reuses the game screen's prefab under its own name, so it loads as a separate
                // panel named UI_Other.
                _uiData.uiName = "UI_Other";
                _uiData.pkgName = "Assets/data/ui/ui_game.prefab";
            }
        }

        [Fact]
        public void UIsShowHideAndUnloadInOrderOnTheirCanvases()
        {
            OpenUIWorld();
            var steps = new List<string>();
            BaseUGUI main = UIManager.instance.Get<UI_Main>(), game = UIManager.instance.Get<UI_Game>(), other = UIManager.instance.Get<UI_Other>();
            UIManager.instance.onPreLoadFinish = () => steps.Add("preloaded");
            UIManager.instance.PreLoad<UI_Main>();
            UIManager.instance.PreLoad<UI_Game>();
            // Preloading is asynchronous; the three extra frames check that the finish callback
            // runs just once for both panels.
            FramesUntil(() => steps.Count > 0);
            Frames(3);
            Assert.Equal(new[] { "preloaded" }, steps);

            main.GetUIData().sortOrder = 20;
            other.GetUIData().isUseOver = true;
            other.GetUIData().sortOrder = 30;
            game.GetUIData().isUseOver = true;
            game.GetUIData().sortOrder = 10;
            // Panels with isUseOver go under TopCanvas in the order shown; main instead gets a
            // Canvas_20 whose sortingOrder matches its sortOrder of 20.
            main.Show(() => steps.Add("main pre-show"), () => steps.Add("main showed"));
            game.Show();
            other.Show();
            // Loading takes frames; rootObj appears only once it is done.
            FramesUntil(() => other.GetUIData().rootObj != null);
            Transform top = UIRoot.instance.transform.Find("TopCanvas");
            Assert.Equal(new[] { "UI_Game", "UI_Other" }, new[] { top.GetChild(0).name, top.GetChild(1).name });
            Assert.Equal(20, UIRoot.instance.transform.Find("Canvas_20").GetComponent<Canvas>().sortingOrder);
            Assert.Equal("Canvas_20", main.GetUIData().rootObj.transform.parent.name);
            Assert.Equal(new[] { "preloaded", "main pre-show", "main showed" }, steps);

            // Hidden panels keep their root objects, moved under Cache.
            UIManager.instance.HideExcept(other);
            Assert.True(other.GetUIData().isShow);
            Assert.False(main.GetUIData().isShow || game.GetUIData().isShow);
            Assert.Equal("Cache", main.GetUIData().rootObj.transform.parent.name);
            Assert.Equal("Cache", game.GetUIData().rootObj.transform.parent.name);

            GameObject shown = other.GetUIData().rootObj;
            // The callback runs a frame later, after which the root is destroyed and the panel's
            // data is null.
            other.Unload(() => steps.Add("unloaded"));
            Frames(1);
            Assert.Equal("unloaded", steps.Last());
            Assert.True(shown == null);
            Assert.Null(other.GetUIData());

            // Unloaded while its load is pending, a panel destroys what the load brings.
            var pending = new UI_Other();
            pending.Show();
            pending.Unload(null);
            Frames(3);
            Assert.Null(UIRoot.instance.transform.Find("Cache/UI_Other"));
        }

        /// <summary>
        /// Reflection writes a private field of the live manager; a misspelled name makes GetField
        /// return null and the call throw.
        /// </summary>
        static void SetAdField(string field, object value) =>
            typeof(ADManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ADManager.instance, value);

        [Fact]
        public void AdsShowAtMostOnceAMinuteAndCallBack()
        {
            OpenUIWorld();
            OpenMain();
            // Splitting on the phrase gives one more piece than it has matches: two shows give
            // three pieces, so 2.
            int interstitials() => output.ToString().Split("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown").Length - 1;
            void replay()
            {
                LTEventCenter.SendNotify("LOAD_VIEW_END");
                Engine.Press("img_bg");
                Frames(3);
                LTEventCenter.SendNotify("NORMAL_END");
                Frames(6);
                Engine.Press("img_bg");
                Frames(3);
            }
            replay();
            Assert.Equal(0, interstitials());
            // Six hundred frames of 0.1 give 60 seconds of game time, enough for the next ad; a
            // switch right after shows none, another 600 frames lets it show.
            Frames(600);
            replay();
            Assert.Equal(1, interstitials());
            LTEventCenter.SendNotify("LOAD_VIEW_END");
            Engine.Press("btn_switch");
            Assert.Equal(1, interstitials());
            Frames(600);
            LTEventCenter.SendNotify("LOAD_VIEW_END");
            Engine.Press("btn_switch");
            Assert.Equal(2, interstitials());

            var calls = new List<string>();
            // Reward callbacks run within the call: the first call reports watched even before
            // rewardID is set.
            ADManager.instance.ShowRewardAds(() => calls.Add("watched"), () => calls.Add("skipped"));
            SetAdField("rewardID", "reward");
            ADManager.instance.LoadOtherAds();
            ADManager.instance.ShowRewardAds(() => calls.Add("watched"), () => calls.Add("skipped"));
            // UserSkips is static and outlives this test, so finally puts it back even if the call
            // throws.
            RewardBasedVideoAd.UserSkips = true;
            try
            {
                ADManager.instance.ShowRewardAds(() => calls.Add("watched"), () => calls.Add("skipped"));
            }
            finally
            {
                RewardBasedVideoAd.UserSkips = false;
            }
            Assert.Equal(new[] { "watched", "watched", "skipped" }, calls);

            // With no banner loaded, RemoveAds leaves isRemovedAds false.
            ADManager.instance.RemoveAds();
            Assert.False(ADManager.instance.isRemovedAds);
            ADManager.instance.LoadBanner();
            ADManager.instance.LoadBanner();
            ADManager.instance.RemoveAds();
            Assert.True(ADManager.instance.isRemovedAds);
            // Two loads make only one banner, and removal logs its destruction.
            Assert.Single(output.ToString().Split('\n'), l => l.Contains("[Ads] banner") && l.Contains("made"));
            Assert.Contains("destroyed", output.ToString());
        }
    }
}
