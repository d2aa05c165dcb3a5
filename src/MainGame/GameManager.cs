/*
 * Keeps the current and best score for a run and reacts to named events. The lazily built
 * singleton binds its handlers and reads the stored best score, and Init registers them.
 * GAME_START zeroes the score and opens the run. Each PASS_NEAR or PASS_FAR adds one point while
 * the run is open and sends UPDATE_SCORE. GAME_OVER closes the run, posts and saves the score, and
 * then sends NEW_HIGH_SCORE or NORMAL_END. UPDATE_BEST_SCORE can raise the best score from
 * outside.
 */
using AlnoLor;
using AlnoLor.Utils;

namespace MainGame
{
    /// <summary>
    /// Timing values in seconds, kept as mutable static fields rather than constants.
    /// </summary>
    class GameConfig
    {
        /// <summary>
        /// 预计每张的秒数
        /// </summary>
        public static float PER_TURN_TIME = 5;
        /// <summary>
        /// 切换的动画秒数
        /// </summary>
        public static float SWITCH_TIME = 0.25f;

    }


    class GameManager
    {
        private static GameManager _instance;

        /// <summary>
        /// The local storage key under which the best score is kept as a decimal string.
        /// </summary>
        const string SCORE_KEY = "SCORE_KEY";

        private LTEventContainer _eventContainer;

        /// <summary>
        /// Gates scoring so that pass events outside a run leave the score unchanged.
        /// </summary>
        private bool _isRunning = false;

        public int score { get; private set; }

        public int bestScore { get; private set; }

        private GameManager()
        {
            _eventContainer = new LTEventContainer();
            _eventContainer.BindEvent("GAME_START", _OnHandleGameStart);
            _eventContainer.BindEvent("GAME_OVER", _OnHandleGameOver);
            _eventContainer.BindEvent("PASS_FAR", _OnHandlePassFar);
            _eventContainer.BindEvent("PASS_NEAR", _OnHandlePassNear);
            _eventContainer.BindEvent("UPDATE_BEST_SCORE", _OnHandleBestScore);


            var str = LocalData.instance.GetStr(SCORE_KEY);
            var score = 0;
            // A missing or non-numeric string makes TryParse set score to 0, so the best score
            // starts at 0. A stored "42" gives 42.
            int.TryParse(str, out score);
            bestScore = score;
        }

        public static GameManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Registers the handlers bound in the constructor and marks the game as not running.
        /// </summary>
        public void Init()
        {
            _eventContainer.RegistAll();
            _isRunning = false;
        }

        void _OnHandleBestScore(object o)
        {
            // The payload is the score as a boxed int.
            int curScore = (int)o;
            // The check is strict, so with a best of 10 a payload of 10 causes no write.
            if (curScore > bestScore)
            {
                bestScore = curScore;
                LocalData.instance.SaveStr(SCORE_KEY, bestScore + "");
                LocalData.instance.SaveAll();
            }
        }

        void _OnHandlePassNear(object o)
        {
            if (!_isRunning)
            {
                return;
            }
            score++;
            LTEventCenter.SendNotify("UPDATE_SCORE");
        }

        void _OnHandlePassFar(object o)
        {
            if (!_isRunning)
            {
                return;
            }
            score++;
            LTEventCenter.SendNotify("UPDATE_SCORE");
        }

        public void _OnHandleGameStart(object o)
        {
            score = 0;
            _isRunning = true;
        }

        public void _OnHandleGameOver(object o)
        {
            _isRunning = false;
            var isNew = false;

            // The score is posted after every game, whether or not it is a new best.
            GameServiceHelper.instance.PostScore(score);

            //更新最好分数
            if (bestScore < score)
            {
                isNew = true;
                bestScore = score;
            }

            // The best score is written and flushed on every game over, even when it did not
            // change.
            LocalData.instance.SaveStr(SCORE_KEY, bestScore + "");
            LocalData.instance.SaveAll();

            if (isNew)
            {
                LTEventCenter.SendNotify("NEW_HIGH_SCORE");
            }
            else
            {
                LTEventCenter.SendNotify("NORMAL_END");
            }
        }

    }
}
