/*
 * Main stage: it builds the ViewGame once in its constructor, and on each entry sets a 60 fps
 * target, starts analytics, hooks the best-score callback, starts the game service, loads ads and
 * creates the view; every run tick updates the view.
 */
using MainGame.Config;
using UnityEngine;

namespace MainGame.Stage
{
    class Stage_Main : BaseStage
    {
        private ViewGame _viewGame;
        public Stage_Main(MainLogic owner) : base(EStageType.MAIN, owner)
        {
            _viewGame = new ViewGame();
        }

        protected override void FollowEvent()
        {
        }

        public override void OnEnter(AlnoLor.Logic.BaseState exitState, object param)
        {
            base.OnEnter(exitState, param);
            Application.targetFrameRate = 60;
            Umeng.Analytics.Start();
            Umeng.Analytics.SetLogEnabled(true);

            // Set before Init is called; the long score is cast to int for the UPDATE_BEST_SCORE
            // notice.
            GameServiceHelper.instance.onHighScoreLoaded = delegate(long score)
            {
                AlnoLor.LTEventCenter.SendNotify("UPDATE_BEST_SCORE", (int)score);
            };
            GameServiceHelper.instance.Init();

            ADManager.instance.LoadOtherAds();
            _viewGame.CreateAll();
        }

        public override void OnRuning(object param)
        {
            base.OnRuning(param);
            _viewGame.ViewUpdate();
        }
    }
}
