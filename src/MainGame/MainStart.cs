/*
 * Serves as the static entry point. OnFirstEnter creates and starts one MainLogic and ignores
 * later calls. GetVersion reports local version 1.0.0 with the resource server address.
 */
using System.Security.Cryptography;
using AlnoLor;
using AlnoLor.Logic;
using AlnoLor.Res;
using AlnoLor.UI;
using MainGame.Common;
using UnityEngine;
using UnityEngine.UI;

namespace MainGame
{
    public class MainStart
    {
        /// <summary>
        /// 主逻辑
        /// </summary>
        private static MainLogic _mainLogic;

        public static void OnFirstEnter()
        {
            // Guards against building a second MainLogic when OnFirstEnter is called again.
            if (_mainLogic != null)
            {
                return;
            }
            _mainLogic = new MainLogic();
            _mainLogic.Start();
        }

        public static LTLocalVersion GetVersion()
        {
            //目前是把anroid的资源更新地址放这里
            return new LTLocalVersion(1, 0, 0, GlobalDefine.RES_SERVER_IP);
        }

    }

}
