namespace AlnoLor.Logic
{
    /// <summary>
    /// A state of a StateMachine, known by its id.
    /// </summary>
    public abstract class BaseState
    {
        public int id;

        public virtual void OnEnter(BaseState exitState, object param)
        {
        }

        public virtual void OnRuning(object param)
        {
        }

        public virtual void OnExit(BaseState enterState, object param)
        {
        }
    }
}
