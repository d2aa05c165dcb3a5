/*
 * Holds constant addresses for the resource download server and the game server, plus the game
 * server port.
 */
using UnityEngine;

namespace MainGame.Common
{
    class GlobalDefine
    {
        public const string RES_SERVER_IP = "http://127.0.0.1/res";

        /// <summary>
        /// ip
        /// </summary>
        public const string SERVER_IP = "203.0.113.10";
        public const int SERVER_PORT = 8215;
       

    }

}
