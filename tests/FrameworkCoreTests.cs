/*
 * Checks the framework pieces the game sits on, inside the TestWorld engine world: GameManager
 * scoring driven by LTEventCenter notifications, LTEventContainer registration, LTTimeManager
 * timers, MonoHelper's per-frame actions and LocalData saving. Record collects the named
 * notifications a test expects, and Restart shows which values outlive a new start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlnoLor;
using AlnoLor.Utils;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MainGame.Tests
{
    public class FrameworkCoreTests : TestWorld
    {
        [Fact]
        public void GameManagerKeepsTheScoreAndTheBestAcrossARestart()
        {
            // Passes sent before GAME_START or after GAME_OVER leave the score alone; only the two
            // sent between them count, giving 2.
            GameManager.instance.Init();
            List<string> seen = Record("UPDATE_SCORE", "NEW_HIGH_SCORE", "NORMAL_END");

            LTEventCenter.SendNotify("PASS_FAR");
            Assert.Equal(0, GameManager.instance.score);
            LTEventCenter.SendNotify("GAME_START");
            LTEventCenter.SendNotify("PASS_FAR");
            LTEventCenter.SendNotify("PASS_NEAR");
            Assert.Equal(2, GameManager.instance.score);
            LTEventCenter.SendNotify("GAME_OVER");
            LTEventCenter.SendNotify("PASS_NEAR");
            // Beating the old best ends the round with NEW_HIGH_SCORE and no NORMAL_END.
            Assert.Equal(new[] { "UPDATE_SCORE", "UPDATE_SCORE", "NEW_HIGH_SCORE" }, seen);
            Assert.Equal(2, GameManager.instance.bestScore);

            Restart();
            GameManager.instance.Init();
            // After the restart, a round of 1 point stays under the kept best of 2, so it ends
            // with NORMAL_END alone and the best is unchanged.
            seen = Record("NEW_HIGH_SCORE", "NORMAL_END");
            Assert.Equal(2, GameManager.instance.bestScore);
            LTEventCenter.SendNotify("GAME_START");
            Assert.Equal(0, GameManager.instance.score);
            LTEventCenter.SendNotify("PASS_NEAR");
            LTEventCenter.SendNotify("GAME_OVER");
            Assert.Equal(new[] { "NORMAL_END" }, seen);
            Assert.Equal(2, GameManager.instance.bestScore);
        }

        [Fact]
        public void ALoadedBestScoreRaisesTheBestAndNeverLowersIt()
        {
            GameManager.instance.Init();
            // The lower second value is ignored, so the best goes from 0 to 5 and stays there.
            // Restart then shows that 5 was saved.
            LTEventCenter.SendNotify("UPDATE_BEST_SCORE", 5);
            LTEventCenter.SendNotify("UPDATE_BEST_SCORE", 3);
            Assert.Equal(5, GameManager.instance.bestScore);
            Restart();
            Assert.Equal(5, GameManager.instance.bestScore);
        }

        [Fact]
        public void EventsReachBoundHandlersOnlyWhileRegisteredInOrder()
        {
            var seen = new List<string>();
            var first = new LTEventContainer();
            var second = new LTEventContainer();
            first.BindEvent("E", o => seen.Add("first " + o));
            second.BindEvent("E", o => seen.Add("second " + o));
            // The first handler unregisters the second during the send, then registers it again.
            first.BindEvent("E", o => second.UnRegistAll());
            // Nothing is registered yet, so send 0 reaches no handler.
            LTEventCenter.SendNotify("E", 0);
            first.RegistAll();
            // A second RegistAll doesn't register first's handlers twice, so "first 1" and "first
            // 2" each appear once.
            first.RegistAll();
            second.RegistAll();
            // first was registered before second, so its unregistering handler runs before second
            // gets send 1, and second misses it. It misses send 2 as well, because it stays
            // unregistered.
            LTEventCenter.SendNotify("E", 1);
            LTEventCenter.SendNotify("E", 2);
            second.RegistAll();
            first.UnRegistAll();
            // Only second is registered for send 3.
            LTEventCenter.SendNotify("E", 3);
            Assert.Equal(new[] { "first 1", "first 2", "second 3" }, seen);
        }

        [Fact]
        public void TimersFireOnTheEnginesClockForTheirLoopsUnlessRemoved()
        {
            int loops = 0, removed = 0, chained = 0;
            LTTimeManager.instance.AddTimer(0.5f, () => loops++, 3);
            int id = LTTimeManager.instance.AddTimer(0.2f, () => removed++);
            LTTimeManager.instance.AddTimer(0f, () => LTTimeManager.instance.AddTimer(0.3f, () => chained++));
            LTTimeManager.instance.RemoveTimer(id);
            // With Frames' default step, the 0.5 s timer hasn't fired after four frames but has
            // after five. By then the 0.3 s timer added by the zero-delay one has fired once.
            Frames(4);
            Assert.Equal(0, loops);
            Assert.Equal(1, chained);
            Frames(1);
            Assert.Equal(1, loops);
            // Three loops cap the repeating timer at 3 however many frames pass, and the removed
            // timer never runs.
            Frames(20);
            Assert.Equal(3, loops);
            Assert.Equal(0, removed);
        }

        [Fact]
        public void MonoHelperRunsItsActionsEachFrameAndSavesLocalDataWhenDestroyed()
        {
            var calls = new List<EUpdateType>();
            Action update = () => calls.Add(EUpdateType.UPDATE);
            MonoHelper.instance.AddAction(EUpdateType.UPDATE, update);
            MonoHelper.instance.AddAction(EUpdateType.LATE_UPDATE, () => calls.Add(EUpdateType.LATE_UPDATE));
            MonoHelper.instance.AddAction(EUpdateType.FIXED_UPDATE, () => calls.Add(EUpdateType.FIXED_UPDATE));
            // Each frame runs the fixed actions first, then the update actions, then the late
            // ones.
            Frames(1);
            MonoHelper.instance.RemoveAction(EUpdateType.UPDATE, update);
            // Loading a scene keeps the remaining actions. The next frame still runs FIXED_UPDATE
            // and LATE_UPDATE, but not the removed UPDATE.
            UnityEngine.SceneManagement.SceneManager.LoadScene("empty1");
            Frames(1);
            Assert.Equal(new[] { EUpdateType.FIXED_UPDATE, EUpdateType.UPDATE, EUpdateType.LATE_UPDATE, EUpdateType.FIXED_UPDATE, EUpdateType.LATE_UPDATE }, calls);

            LocalData.instance.SaveStr("key", "kept");
            // SaveStr alone writes no file. The value reaches disk when MonoHelper's object is
            // destroyed, as Restart then reads it back.
            Assert.False(File.Exists(Path.Combine(persistent, "PlayerPrefs.json")));
            Object.Destroy(MonoHelper.instance.gameObject);
            Frames(1);
            Restart();
            Assert.Equal("kept", LocalData.instance.GetStr("key"));
        }
    }
}
