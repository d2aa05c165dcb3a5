/*
 * Plays the whole game through Program.Start in the engine world and checks it from outside: the
 * start and best score, enemy groups and lane switches over a round, pass scoring, the crash and
 * reset, the car switch and stage changes. Private state of MainLogic, its stage machine and the
 * main stage's ViewGame is read by reflection through the small helpers. Input goes through
 * Engine.Press on named UI objects, followed by fixed 1/60 s frames. Each test begins with
 * StartGame, and Dispose removes the CUDLR servers the start leaves behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AlnoLor;
using AlnoLor.Logic;
using AlnoLor.UI;
using MainGame.Stage;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MainGame.Tests
{
    public class GameTests : TestWorld
    {
        const float Frame = 1 / 60f;

        public override void Dispose()
        {
            foreach (Object server in Object.FindObjectsOfType(typeof(CUDLR.Server)))
            {
                Object.Destroy(server);
            }
            // A zero-length frame lets the queued Destroy calls take effect before base.Dispose
            // tears the world down.
            Engine.Frame(0);
            base.Dispose();
        }

        /// <summary>The program's start, until the cars are in and the logo has gone.</summary>
        void StartGame()
        {
            // Output is captured before the start so tests can search the logs it writes. The wait
            // ends on the first frame with a UIRoot, no Logo left under LogoCanvas and some
            // visible text, with 6000 as FramesUntil's limit.
            CaptureOutput();
            Program.Start(Path.Combine(Repo, "Assets"), persistent, FreePort(), 7);
            FramesUntil(() => Object.FindObjectsOfType(typeof(UIRoot)).Length > 0 && UIRoot.instance.transform.Find("LogoCanvas/Logo") == null
                && Engine.VisibleTexts().Count > 0, Frame, 6000);
        }

        /// <summary>
        /// Reads an instance field of any visibility by name. A wrong name makes GetField return
        /// null, and then GetValue throws.
        /// </summary>
        static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        static MainLogic Logic => (MainLogic)typeof(MainStart).GetField("_mainLogic", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

        /// <summary>
        /// Looks up a stage in MainLogic's private state machine by the int value of its
        /// EStageType.
        /// </summary>
        static BaseState Stage(EStageType type) => ((StateMachine)Field(Logic, "_stageFSM")).Find((int)type);

        static ViewGame View => (ViewGame)Field(Stage(EStageType.MAIN), "_viewGame");

        static IEnumerable<GameObject> Named(string name) =>
            Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(o => o.name == name);

        static GameObject Player => Named("player").Single();

        static GameObject[] Enemies => Named("enemyCollision(Clone)").ToArray();

        /// <summary>The car model on a car's collider object.</summary>
        static string Model(GameObject car) => car.transform.GetChild(car.transform.childCount - 1).name;

        /// <summary>
        /// Presses the background image, then gives the game 15 frames (0.25 s) to react.
        /// </summary>
        void Tap()
        {
            Engine.Press("img_bg");
            Frames(15, Frame);
        }

        /// <summary>
        /// Reads a car's private _isInner flag, which the lane checks compare.
        /// </summary>
        static bool IsInner(object car) => (bool)Field(car, "_isInner");

        [Fact]
        public void StartReachesTheMainStageWithTheBestScoreAndTheCars()
        {
            // Written before the start, so the best score of 12 comes from the saved preferences.
            File.WriteAllText(Path.Combine(persistent, "PlayerPrefs.json"), "{\"SCORE_KEY\":\"12\"}");
            StartGame();
            Assert.Contains("[Umeng] analytics started", output.ToString());
            Assert.Equal("12", UIManager.instance.Get<UI_Main>().text_score.text);
            Assert.Equal("TAP TO START", UIManager.instance.Get<UI_Main>().text_hint.text);
            // Model names are split on '_' and '('. The third and fourth parts must differ between
            // player and enemy, while all enemies share one model.
            string[] player = Model(Player).Split('_', '(');
            string[] enemy = Model(Enemies[0]).Split('_', '(');
            Assert.All(Enemies, e => Assert.Equal(Model(Enemies[0]), Model(e)));
            Assert.NotEqual(player[2], enemy[2]);
            Assert.NotEqual(player[3], enemy[3]);

            // Stage_Main hands a best score that the leaderboard loads on to GameManager.
            Social.ReportScore(30, "YOUR_LEADERBOARD_ID", ok => { });
            // Init runs after a score of 30 was reported, so the loaded best raises GameManager's
            // best from 12 to 30.
            GameServiceHelper.instance.Init();
            Assert.Equal(30, GameManager.instance.bestScore);
        }

        [Fact]
        public void ARoundRunsEnemiesInGroupsAndATapSwitchesThePlayersLane()
        {
            StartGame();
            // With the player's collider off no crash can end the round, so the test can watch
            // many turns.
            Player.GetComponent<SphereCollider>().enabled = false;
            Vector3[] before = Enemies.Select(e => e.transform.position).ToArray();
            Engine.Press("img_bg");
            FramesUntil(() => Enemies[2].transform.position != before[2], Frame);
            float first = Vector3.Distance(before[0], Enemies[0].transform.position);
            float third = Vector3.Distance(before[2], Enemies[2].transform.position);
            // Measured on the first frame in which enemy 2 has moved: by then enemy 0 has gone 1.9
            // to 2.1 times as far.
            Assert.InRange(first / third, 1.9f, 2.1f);

            var player = Field(View, "_mainPlayer");
            var cars = (object[])Field(View, "_enemys");
            var flags = (bool[])Field(View, "_enemySwitch");
            // One tap puts the player on the inner lane within two frames, and a second tap
            // returns it to the outer lane within 20 frames.
            Engine.Press("img_bg");
            Frames(2, Frame);
            Assert.True(IsInner(player));
            Engine.Press("img_bg");
            Frames(20, Frame);
            Assert.False(IsInner(player));
            var road = (ModelRoad)Field(View, "_road");
            float lap = (float)Field(player, "_passTime") / GameConfig.PER_TURN_TIME;
            // The player must then sit within 0.1 of the road's OUTER point at the lap fraction
            // _passTime / PER_TURN_TIME.
            Assert.True(Vector3.Distance(road.GetPostionByPercent(lap, ModelRoad.ESide.OUTER), Player.transform.position) < 0.1f);

            var calls = new List<bool>();
            var groupsAtTurn = new List<int>();
            int switches = 0;
            // Steps one frame at a time until six turns have ended. It counts lane changes of the
            // three enemy cars and notes the group count and switch flags whenever _turnCount
            // rises.
            while (groupsAtTurn.Count < 6)
            {
                int turn = (int)Field(View, "_turnCount");
                bool[] inner = cars.Select(IsInner).ToArray();
                Engine.Frame(Frame);
                for (int i = 0; i < 3; i++)
                {
                    if (IsInner(cars[i]) != inner[i])
                    {
                        // A car may change lane only when its _enemySwitch flag is set.
                        Assert.True(flags[i]);
                        switches++;
                    }
                }
                if ((int)Field(View, "_turnCount") > turn)
                {
                    int groups = (int)Field(View, "_enemyCount");
                    groupsAtTurn.Add(groups);
                    // Only the flags of the groups in play are kept: flags[0] for one group,
                    // flags[1] then flags[0] for two, and all three in array order for three.
                    calls.AddRange(groups == 1 ? new[] { flags[0] } : groups == 2 ? new[] { flags[1], flags[0] } : flags);
                    // With one group all three flags agree, and with two groups flags[1] and
                    // flags[2] agree.
                    Assert.True(groups > 1 || flags.Distinct().Count() == 1);
                    Assert.True(groups > 2 || flags[1] == flags[2]);
                }
            }
            Assert.Equal(new[] { 1, 2, 2, 3, 3, 3 }, groupsAtTurn);
            Assert.True(switches > 0);
            // No three recorded flags in a row may all be false.
            for (int i = 2; i < calls.Count; i++)
            {
                Assert.True(calls[i - 2] || calls[i - 1] || calls[i], "three misses in a row");
            }
        }

        [Fact]
        public void LeavingTheZonesScoresAfterTheFirstThreeFarPassesAndNotTooOften()
        {
            StartGame();
            // As above, the disabled collider keeps a crash from ending the round.
            Player.GetComponent<SphereCollider>().enabled = false;
            List<string> seen = Record("PASS_FAR", "PASS_NEAR");
            Tap();
            var checker = Player.GetComponent<CollisionChecker>();
            Collider far = Enemies[0].transform.Find("far").GetComponent<Collider>();
            Collider near = Enemies[0].transform.Find("near").GetComponent<Collider>();
            // The first three far exits score nothing and the fourth scores. Entering the far zone
            // never scores.
            for (int i = 0; i < 4; i++)
            {
                checker.onTriggerExit(far);
            }
            checker.onTriggerEnter(far);
            Assert.Equal(new[] { "PASS_FAR" }, seen);
            // A far exit 50 frames later scores again, but one 12 frames after it is dropped. The
            // near exit right after that is counted.
            Frames(50, Frame);
            checker.onTriggerExit(far);
            Frames(12, Frame);
            checker.onTriggerExit(far);
            checker.onTriggerExit(near);
            Assert.Equal(new[] { "PASS_FAR", "PASS_FAR", "PASS_NEAR" }, seen);

            // Once two groups run, three far exits 12 and 8 frames apart add two passes. The one
            // 12 frames after a scored exit is dropped again, while the third, 8 frames after the
            // dropped one but 20 after the scored one, counts.
            FramesUntil(() => (int)Field(View, "_enemyCount") == 2, Frame, 1000);
            checker.onTriggerExit(far);
            Frames(12, Frame);
            checker.onTriggerExit(far);
            Frames(8, Frame);
            checker.onTriggerExit(far);
            Assert.Equal(5, seen.Count);
            // A pass within a second of the last steps up the point sound; a longer gap starts again at 1.
            Assert.EndsWith("point1,point1,point1,point2", string.Join(",", output.ToString().Split('\n')
                .Where(l => l.Contains(" plays point")).Select(l => l.Split(' ')[3])));
            Assert.Contains("5", Engine.VisibleTexts());
        }

        [Fact]
        public void HittingAnEnemyEndsTheRoundOnceAndATapResetsTheCars()
        {
            StartGame();
            List<string> seen = Record("GAME_OVER", "UPDATE_SCORE", "RESET_GAME", "GAME_START", "LOAD_VIEW_END");
            GameObject camera = Named("fightCamera(Clone)").Single();
            var mask = camera.GetComponent<LTCircleMask>();
            Vector3 cameraPlace = camera.transform.position;
            string[] models = { Model(Player), Model(Enemies[0]) };
            Vector3[] places = Enemies.Select(e => e.transform.position).Append(Player.transform.position).ToArray();
            Tap();
            // Waits up to 3600 frames (one minute at 1/60 s) for the player to run into an enemy.
            FramesUntil(() => seen.Contains("GAME_OVER"), Frame, 60 * 60);
            Assert.True(mask.enabled);
            // The mask opens at the full screen width, and on the next frame the camera has moved
            // away from its place.
            Assert.Equal(Screen.width, mask._item.radius, 0);
            Frames(1, Frame);
            Assert.NotEqual(cameraPlace, camera.transform.position);
            Frames(40, Frame);
            Assert.Single(seen, "GAME_OVER");
            Assert.True(cameraPlace == camera.transform.position);
            // After 40 more frames there is still one GAME_OVER, the camera is back, and the
            // radius has closed to Screen.width / 10 * 0.8. Screen.width is an int, so 1024 gives
            // 102 * 0.8 = 81.6.
            Assert.Equal(Screen.width / 10 * 0.8f, mask._item.radius, 3);
            var material = (Material)Field(mask, "_material");
            // The shader material gets the same radius and centre x, and the circle sits within
            // 2.5 units of the player.
            Assert.Equal(mask._item.radius, material.GetFloat("_Radius"));
            Assert.True(Vector3.Distance(Player.transform.position, mask._item.pos) < 2.5f);
            Assert.Equal(mask._item.pos.x, material.GetVector("_Center").x);
            int score = GameManager.instance.score;
            // The score equals the number of UPDATE_SCORE events and is saved under SCORE_KEY in
            // PlayerPrefs.json.
            Assert.Equal(score, seen.Count(e => e == "UPDATE_SCORE"));
            Assert.Contains("\"SCORE_KEY\":\"" + score + "\"", File.ReadAllText(Path.Combine(persistent, "PlayerPrefs.json")));
            Assert.Equal("TAP TO CONTINUE", UIManager.instance.Get<UI_Main>().text_hint.text);

            Tap();
            // The tap after the crash resets the round. Once LOAD_VIEW_END is the last event, the
            // mask is off, every car is back on its starting place and the player has a new model.
            FramesUntil(() => seen.Last() == "LOAD_VIEW_END", Frame);
            Assert.Contains("RESET_GAME", seen);
            Assert.False(mask.enabled);
            Assert.True(places.SequenceEqual(Enemies.Select(e => e.transform.position).Append(Player.transform.position)));
            Assert.NotEqual(models[0], Model(Player));
            Frames(15, Frame);
            // Another tap after 15 frames starts the next round.
            Tap();
            Assert.Equal("GAME_START", seen.Last());
        }

        [Fact]
        public void SwitchCarGivesNewModelsOnTheSamePlaces()
        {
            StartGame();
            string[] models = { Model(Player), Model(Enemies[0]) };
            Vector3 place = Player.transform.position;
            Engine.Press("btn_switch");
            Frames(30, Frame);
            // The switch changes the player's model without moving it. The player then has one
            // child and each enemy has three.
            Assert.NotEqual(models[0], Model(Player));
            Assert.True(place == Player.transform.position);
            Assert.Equal(1, Player.transform.childCount);
            Assert.Equal(3, Enemies[0].transform.childCount);
        }

        [Fact]
        public void MainLogicIgnoresUnknownStagesAndSelfChangesAndExitUnhooksIt()
        {
            StartGame();
            BaseState main = Stage(EStageType.MAIN);
            // Neither change happens; both are logged as errors.
            Logic.ChangeStage(EStageType.NONE, null);
            // Setting the main stage's private _nextStage to the main stage itself reaches the
            // self-change check.
            typeof(BaseStage).GetField("_nextStage", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, EStageType.MAIN);
            Frames(2, Frame);
            Assert.Contains("[Error] NONE尚未注册!", output.ToString());
            Assert.Contains("[Error] _nextStage is self:MAIN", output.ToString());

            Tap();
            // After Exit(false) the round stops: the player's position doesn't change over 10
            // frames.
            Logic.Exit(false);
            Vector3 place = Player.transform.position;
            Frames(10, Frame);
            Assert.True(place == Player.transform.position);
        }
    }
}
