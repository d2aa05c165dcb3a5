/*
 * First stage: once the UI manager finishes preloading, or at once if it is idle, it loads all
 * config and then sets _nextStage to MAIN, which BaseStage.OnRuning turns into the stage change.
 */
using MainGame.Config;
using UnityEngine;

namespace MainGame.Stage
{
    class Stage_Init : BaseStage
    {
        public Stage_Init(MainLogic owner) : base(EStageType.INIT, owner)
        {
        }

        protected override void FollowEvent()
        {
        }

        public override void OnEnter(AlnoLor.Logic.BaseState exitState, object param)
        {
            base.OnEnter(exitState, param);
            _PreloadUI();
        }

        private void _PreloadUI()
        {            
            if(AlnoLor.UI.UIManager.instance.isPreloading)
            {
                // Assigning replaces any callback set earlier rather than adding one.
                AlnoLor.UI.UIManager.instance.onPreLoadFinish = _OnBaseUIInited;
            }
            else
            {
                _OnBaseUIInited();
            }
        }

        private void _OnBaseUIInited()
        {
            ConfigManager.instance.LoadAllConfig(delegate
            {
                _nextStage = EStageType.MAIN;
            });
        }
    }
}
