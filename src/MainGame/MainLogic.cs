/*
 * Boots the game logic. It registers the UI mediators, initializes them, builds a stage state
 * machine with the Init and Main stages, and hooks per-frame Unity callbacks. Start enters the
 * INIT stage. ChangeStage switches to any registered stage and passes a parameter. Exit removes
 * the callbacks and shuts down the UI manager.
 */
using AlnoLor.Logic;
using UnityEngine;
using UnityEngine.UI;
using AlnoLor.UI;
using MainGame.Stage;
using AlnoLor;

namespace MainGame
{
    /// <summary>
    /// 每次使用必须重新创建
    /// </summary>
    public class MainLogic
    {
        /// <summary>
        /// States are keyed by the int value of EStageType.
        /// </summary>
        StateMachine _stageFSM;

        internal MainLogic()
        {
            //注册所有UI信息
            _RegistMediators();
            //初始化所有UI的mediater
            UIManager.instance.InitMediators();
            // Mediators must be registered before InitMediators so that it can initialize them.
            LTDebug.Log("UIMediator初始化完成");
            //初始化逻辑状态机
            _InitStageFSM();
            LTDebug.Log("初始化状态机完成");

            //注册update等unity回调
            MonoHelper.instance.AddAction(EUpdateType.UPDATE, _OnUpdate);
            MonoHelper.instance.AddAction(EUpdateType.LATE_UPDATE, _OnLateUpdate);
            MonoHelper.instance.AddAction(EUpdateType.FIXED_UPDATE, _OnFixedUpdate);
            LTDebug.Log("注册常用unity回调完成");
        }

        internal void Start()
        {
            // Call this only after the constructor has built the state machine.
            _stageFSM.ChangeState((int)EStageType.INIT);
        }

        internal void ChangeStage(EStageType stageType, object param)
        {
            // An unregistered stage is logged, and the current state stays active.
            if (_stageFSM.Find((int)stageType) == null)
            {
                LTDebug.LogError(stageType + "尚未注册!");
                return;
            }
            _stageFSM.ChangeState((int)stageType, param);
        }

        private void _OnUpdate()
        {
            // Each frame drives the current stage's running logic.
            _stageFSM.OnRunning();
        }

        private void _OnLateUpdate()
        {
        }

        private void _OnFixedUpdate()
        {
        }

        void _InitStageFSM()
        {
            _stageFSM = new StateMachine();
            _stageFSM.Add(new Stage_Init(this));
            _stageFSM.Add(new Stage_Main(this));
        }

        private void _RegistMediators()
        {
            UIManager.instance.RegistMediator<UI_MainMediator>();
            UIManager.instance.RegistMediator<UI_GameMediator>();
        }

        internal void Exit(bool isRestart)
        {
            // These removals pass the same method groups that were added. Delegates for the same
            // target and method compare equal, so the removals match.
            MonoHelper.instance.RemoveAction(EUpdateType.UPDATE, _OnUpdate);
            MonoHelper.instance.RemoveAction(EUpdateType.LATE_UPDATE, _OnLateUpdate);
            MonoHelper.instance.RemoveAction(EUpdateType.FIXED_UPDATE, _OnFixedUpdate);
            UIManager.instance.Exit();
        }
    }
}
