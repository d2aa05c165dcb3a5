/*
 * Keeps one owner's event bindings as id and handler pairs, and registers or unregisters all of
 * them with LTEventCenter together; the _isRegisted flag records which side they are on.
 */
using System;
using System.Collections.Generic;

namespace AlnoLor
{
    /// <summary>
    /// The event bindings of one owner: a bound handler hears its event only between RegistAll and
    /// UnRegistAll.
    /// </summary>
    public class LTEventContainer
    {
        private readonly List<KeyValuePair<string, Action<object>>> _bindings = new List<KeyValuePair<string, Action<object>>>();
        private bool _isRegisted;

        public void BindEvent(string id, Action<object> callBack, bool doImd = false)
        {
            _bindings.Add(new KeyValuePair<string, Action<object>>(id, callBack));
            // Registered at once, so a binding added after RegistAll hears its event without
            // another RegistAll.
            if (_isRegisted)
            {
                LTEventCenter.Regist(id, callBack);
            }
        }

        public void RegistAll()
        {
            // A second call would register every handler again, and each send would then call it
            // twice.
            if (_isRegisted)
            {
                return;
            }
            _isRegisted = true;
            foreach (var binding in _bindings)
            {
                LTEventCenter.Regist(binding.Key, binding.Value);
            }
        }

        public void UnRegistAll()
        {
            if (!_isRegisted)
            {
                return;
            }
            _isRegisted = false;
            foreach (var binding in _bindings)
            {
                LTEventCenter.UnRegist(binding.Key, binding.Value);
            }
        }
    }
}
