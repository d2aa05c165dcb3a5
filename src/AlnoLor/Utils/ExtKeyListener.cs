/*
 * Maps keys to actions and polls them every frame; pressing F1 loads the scene named empty1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace AlnoLor.Utils
{
    class ExtKeyListener : MonoBehaviour
    {
        Dictionary<KeyCode, Action> _registAction;

        private void Awake()
        {
            _registAction = new Dictionary<KeyCode, Action>();
            _registAction.Add(KeyCode.F1, this._HandleF1);
        }

        void _HandleF1()
        {
            SceneManager.LoadScene("empty1");
        }

        private void Update()
        {
            foreach (var keyItem in _registAction)
            {
                // GetKeyDown is true only on the frame the key goes down, so holding F1 triggers a
                // single load.
                if (Input.GetKeyDown(keyItem.Key))
                {
                    keyItem.Value.Invoke();
                }
            }
        }

    }

}
