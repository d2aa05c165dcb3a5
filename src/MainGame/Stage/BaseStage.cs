/*
 * Base for game stages run by the state machine: the constructor creates the event container and
 * calls FollowEvent, entering registers every event and exiting unregisters them. A subclass
 * requests a change by setting _nextStage, which the next OnRuning forwards to owner.ChangeStage.
 */
using AlnoLor;
using AlnoLor.Logic;

namespace MainGame.Stage
{
    public abstract class BaseStage : BaseState
    {
        public BaseStage(EStageType id, MainLogic owner)
        {
            this.id = (int)id;
            this.owner = owner;
            _eventContaner = new LTEventContainer();
            // Runs from the base constructor, before any subclass constructor body has assigned
            // its fields.
            FollowEvent();
        }

        protected MainLogic owner;
        protected LTEventContainer _eventContaner;
        protected abstract void FollowEvent();
        protected EStageType _nextStage = EStageType.NONE;
        protected EStageType _enterStage;

        public override void OnEnter(BaseState exitState, object param)
        {
            base.OnEnter(exitState, param);
            _eventContaner.RegistAll();
            // Cleared on each entry so a request from the previous visit does not fire again.
            _nextStage = EStageType.NONE;

            if (exitState != null)
            {
                _enterStage = (EStageType)exitState.id;
            }
        }

        public override void OnRuning(object param)
        {
            base.OnRuning(param);
            if (_nextStage != EStageType.NONE)
            {
                if ((int)_nextStage == id)
                {
                    LTDebug.LogError("_nextStage is self:" + _nextStage);
                    return;
                }
                owner.ChangeStage(_nextStage, param);
            }
        }

        public override void OnExit(BaseState enterState, object param)
        {
            base.OnExit(enterState, param);
            _eventContaner.UnRegistAll();
        }
    }
}
