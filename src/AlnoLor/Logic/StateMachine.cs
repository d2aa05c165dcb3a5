using System.Collections.Generic;

namespace AlnoLor.Logic
{
    /// <summary>
    /// Holds states by id and runs the current one; the param of the last ChangeState goes to its
    /// OnRuning on every OnRunning.
    /// </summary>
    public class StateMachine
    {
        private readonly Dictionary<int, BaseState> _states = new Dictionary<int, BaseState>();
        private BaseState _current;
        private object _param;

        public void Add(BaseState state)
        {
            _states[state.id] = state;
        }

        public BaseState Find(int id)
        {
            BaseState state;
            _states.TryGetValue(id, out state);
            return state;
        }

        public void ChangeState(int id)
        {
            ChangeState(id, null);
        }

        /// <summary>
        /// Exits the current state before it enters the next; an unknown id is logged and ignored.
        /// </summary>
        public void ChangeState(int id, object param)
        {
            BaseState next = Find(id);
            if (next == null)
            {
                LTDebug.LogError("状态不存在:" + id);
                return;
            }
            BaseState last = _current;
            if (last != null)
            {
                last.OnExit(next, param);
            }
            _current = next;
            _param = param;
            next.OnEnter(last, param);
        }

        public void OnRunning()
        {
            if (_current != null)
            {
                _current.OnRuning(_param);
            }
        }
    }
}
