using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlnoLor
{
    /// <summary>
    /// Hands Unity's frame callbacks to plain classes: the actions added for UPDATE, LATE_UPDATE and
    /// FIXED_UPDATE run in the matching callbacks, those in onDestory when it is destroyed. It
    /// survives scene loads.
    /// </summary>
    public class MonoHelper : MonoSingleton<MonoHelper>
    {
        public List<Action> onDestory = new List<Action>();

        private readonly Dictionary<EUpdateType, List<Action>> _actions = new Dictionary<EUpdateType, List<Action>>()
        {
            { EUpdateType.UPDATE, new List<Action>() },
            { EUpdateType.LATE_UPDATE, new List<Action>() },
            { EUpdateType.FIXED_UPDATE, new List<Action>() },
        };

        void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }

        public void AddAction(EUpdateType type, Action action)
        {
            _actions[type].Add(action);
        }

        public void RemoveAction(EUpdateType type, Action action)
        {
            _actions[type].Remove(action);
        }

        void _Run(List<Action> actions)
        {
            // A copy, so an action may add or remove actions while they run.
            foreach (var action in actions.ToArray())
            {
                action();
            }
        }

        void Update()
        {
            _Run(_actions[EUpdateType.UPDATE]);
        }

        void LateUpdate()
        {
            _Run(_actions[EUpdateType.LATE_UPDATE]);
        }

        void FixedUpdate()
        {
            _Run(_actions[EUpdateType.FIXED_UPDATE]);
        }

        void OnDestroy()
        {
            _Run(onDestory);
        }
    }
}
