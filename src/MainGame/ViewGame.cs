/*
 * Runs one round of a car lane-switching game. It lays out a six-point road, creates a player car
 * and three enemy cars on it, loads their prefabs, and reacts to events sent through
 * LTEventCenter. CreateAll must run first: its load callback binds colliders and then picks random
 * car models, and that second load ends with LOAD_VIEW_END. While _isRunning is true, ViewUpdate
 * moves every car, and timed turn boundaries split off enemy groups and reroll their switch flags.
 * The player collider's callbacks turn trigger exits into pass notices and a hit into GAME_OVER,
 * followed by a shrinking circle mask.
 */
using System.Collections.Generic;
using UnityEngine;

using System;

using DG.Tweening;

using AlnoLor;
using AlnoLor.Utils;
using AlnoLor.Res;

namespace MainGame
{
    class ViewGame
    {
        #region VAR
        // res
        const string CAR_PATH = "Assets/data/prefab/car/SR_Veh_{0}_{1}.prefab";

        // views
        const string RES_ROAD_PATH = "Assets/data/prefab/road/Road.prefab";
        const string MID_LINE_PATH = "Assets/data/prefab/road/middleLine.prefab";

        const string RES_PLAYER_PATH = "Assets/data/prefab/car/SR_Veh_DerbyCar_Yellow.prefab";
        const string RES_COLLISION_PATH = "Assets/data/prefab/controller/collision.prefab";
        const string RES_ENEMYCOLLISION_PATH = "Assets/data/prefab/controller/enemyCollision.prefab";
        const string RES_CAMERA_PATH = "Assets/data/prefab/fightCamera.prefab";
        const string RES_AUDIO_PATH = "Assets/data/prefab/AudioManager.prefab";

        /// <summary>
        /// Found on the camera object once loading ends. It is disabled until a hit, shown on the
        /// hit, and hidden again by a reset.
        /// </summary>
        LTCircleMask _endMask;

        string[] carTypes = new string[]
        {
            "DerbyCar",
            "F1Car",
            "Kart",
            "MonsterTruck",
            "MuscleCar",
            "MuscleSports",
            "OffRoadTruck",
            "RacingTruck",
            "RalleyCar",
            "SuperSports"
        };

        string[] carColors = new string[]
        {
            "Black",
            "Blue",
            "Green",
            "LightBlue",
            "Lime",
            "Orange",
            "Purple",
            "Red",
            "White",
            "Yellow"
    };

        /// <summary>
        /// The indices last picked for the player. Both start at 0, so the first pick can never use
        /// index 0.
        /// </summary>
        int _lastCarType = 0;
        int _lastCarColor = 0;

        ViewCar _mainPlayer;
        ViewCar[] _enemys;
        ModelRoad _road;
        /// <summary>
        /// Seconds left for each enemy to run at double speed. Adding to an entry moves that enemy
        /// ahead of the others on the road.
        /// </summary>
        float[] _enemyDelay;

        /// <summary>
        /// Gates ViewUpdate, taps and pass handling. GAME_START sets it, the first hit clears it,
        /// and a reset is refused while it is true.
        /// </summary>
        bool _isRunning;

        LTEventContainer _eventContainer;

        float _passTime;

        /// <summary>
        /// Countdown to the next turn boundary, where enemy groups may split and switch flags are
        /// rerolled.
        /// </summary>
        float _changeRemainTime;
        int _turnCount;

        /// <summary>
        /// Step passed to PlayPoint. It rises with each counted far pass and drops back to 1 after
        /// a gap of more than one second.
        /// </summary>
        int _audioIndex = 1;
        /// <summary>
        /// How many independently switching enemy groups exist, from 1 to 3.
        /// </summary>
        int _enemyCount;
        float _lastPassTime;
        /// <summary>
        /// Far-trigger exits still to ignore after a start. It is set to 3 there.
        /// </summary>
        int _skipFirst = 0;


        CameraController _camera;

        AudioManager _audioManager;

        /// <summary>
        /// Whether each enemy switches side at its next checkpoint. The flags are rerolled at each
        /// turn boundary.
        /// </summary>
        bool[] _enemySwitch = new bool[3];
        int _noSwitchCount = 0;

        #endregion

        // Constructor
        public ViewGame()
        {
            // Bindings are only collected here. CreateAll calls RegistAll after the cars and the
            // loader exist.
            _eventContainer = new LTEventContainer();
            _eventContainer.BindEvent("GAME_START", _HandleGameStart);
            _eventContainer.BindEvent("TAP_SWITCH", _HandleTapSwitch);
            _eventContainer.BindEvent("RESET_GAME", _ResetGame);
            _eventContainer.BindEvent("PLAY_CLICK_AUDIO", _PlayClickAudio);
            // _LoadViewData's parameter defaults to null, so it fits the event handler signature.
            _eventContainer.BindEvent("RE_RANDOM_CAR", _LoadViewData);
            _isRunning = false;
            _road = new ModelRoad();
            _enemyDelay = new float[] { 0.2f, 0.1f, 0 };
        }

        #region Create
        // Create All Game Units
        public void CreateAll()
        {
            GameManager.instance.Init();

            List<Vector3> road = new List<Vector3>();
            road.Add(new Vector3(55, 0f, -35));
            road.Add(new Vector3(55, 0f, 5));
            road.Add(new Vector3(15f, 0f, 5));         
            road.Add(new Vector3(-15f, 0f, 5));
            road.Add(new Vector3(-55f, 0f, 5));         
            road.Add(new Vector3(-55, 0f, -35));
        
            _road.Init(road, 20f, 4f);

            _mainPlayer = new ViewCar(_road, false, 0.977f);

            _enemys = new ViewCar[3];

            _enemys[0] = new ViewCar(_road, true, 0.023f);
            _enemys[1] = new ViewCar(_road, true, 0.045f);
            _enemys[2] = new ViewCar(_road, true, 0.066f);

            // _camera, _audioManager and _endMask stay null until _OnAllLoaded runs, so the
            // handlers that use them depend on this load finishing.
            MultiLoader loader = new MultiLoader();
            loader.AddLoadData(RES_ROAD_PATH);
            loader.AddLoadData(RES_PLAYER_PATH);
            loader.AddLoadData(MID_LINE_PATH);
            loader.AddLoadData(RES_COLLISION_PATH);
            loader.AddLoadData(RES_CAMERA_PATH);
            loader.AddLoadData(RES_ENEMYCOLLISION_PATH);
            loader.AddLoadData(RES_AUDIO_PATH);

            loader.StartLoad(_OnAllLoaded);

            LTEventCenter.SendNotify("OPEN_MAIN_UI", null);
            _eventContainer.RegistAll();
        }

        #endregion

        #region EventHandle
        /// <summary>
        /// Restores the cars, the delays and the switch flags to their start values, then rolls new
        /// car models. It touches _endMask, so it needs the first load to have finished.
        /// </summary>
        void _ResetGame(object o)
        {
            if (_isRunning)
            {
                return;
            }
            _mainPlayer.Init();

            _enemys[0].Init();
            _enemys[1].Init();
            _enemys[2].Init();

            _enemySwitch = new bool[3];
            _enemyDelay = new float[] { 0.2f, 0.1f, 0 };

            _LoadViewData();

            _endMask.enabled = false;
        }

        void _PlayClickAudio(object o)
        {
            _audioManager.PlayButton();
        }
        void _HandleTapSwitch(object o)
        {
            if (!_isRunning)
            {
                return;
            }
            _mainPlayer.SwitchSide();
            _audioManager.PlaySwitch();
        }

        void _HandleGameStart(object o)
        {
            if (_isRunning)
            {
                return;
            }
            _isRunning = true;
            _passTime = 0;
            _turnCount = 0;
            _enemyCount = 1;
            _skipFirst = 3;
            // This evaluates left to right as (PER_TURN_TIME / 8) * 5, so the first turn ends
            // after five eighths of a normal turn. If PER_TURN_TIME is an integer, the division
            // truncates first.
            _changeRemainTime = GameConfig.PER_TURN_TIME / 8*5;
            _audioManager.PlaySperate();

        }

        #endregion

        #region view data init
        void _OnAllLoaded(MultiLoader l)
        {
            GameObject road = l.GetInstance(RES_ROAD_PATH);
            GameObject middle = l.GetInstance(MID_LINE_PATH);

            _camera = l.GetInstance(RES_CAMERA_PATH).GetComponent<CameraController>();
            _endMask = _camera.gameObject.GetComponent<LTCircleMask>();
            _endMask.enabled = false;

            _audioManager = l.GetInstance(RES_AUDIO_PATH).GetComponent<AudioManager>();

            // The name "player" and the CollisionChecker callbacks make this the only collider
            // whose physics events reach this class.
            GameObject pCollison = l.GetInstance(RES_COLLISION_PATH);
            pCollison.name = "player";
            CollisionChecker playerChecker = pCollison.AddComponent<CollisionChecker>();
            playerChecker.onCollisionEnter = _OnCollisionEnter;
            playerChecker.onTriggerExit = _OnTiggerExit;
            playerChecker.onTriggerEnter = _OnTriggerEnter;
           
            _mainPlayer.BindCollider(pCollison);

            _enemys[0].BindCollider(l.GetInstance(RES_ENEMYCOLLISION_PATH));
            _enemys[1].BindCollider(l.GetInstance(RES_ENEMYCOLLISION_PATH));
            _enemys[2].BindCollider(l.GetInstance(RES_ENEMYCOLLISION_PATH));

            _LoadViewData();
        }

        /// <summary>
        /// Picks the player's type and color so they differ from the previous pick. The enemies'
        /// type and color differ from the player's new ones, and all three enemies share one prefab
        /// path.
        /// </summary>
        void _LoadViewData(object o = null)
        {
            
            int ranIndexType = UnityEngine.Random.Range(0, carTypes.Length);

            // The type is rerolled until it differs from the last run. This needs more than one
            // entry, or the loop never ends. Since _lastCarType starts at 0, the first run never
            // picks index 0.
            while (ranIndexType == _lastCarType)
            {
                ranIndexType = UnityEngine.Random.Range(0, carTypes.Length);
            }

            _lastCarType = ranIndexType;

            int ranIndexColor = UnityEngine.Random.Range(0, carColors.Length);

            while (ranIndexColor == _lastCarColor)
            {
                ranIndexColor = UnityEngine.Random.Range(0, carColors.Length);
            }

            _lastCarColor = ranIndexColor;

            // _lastCarType already holds the player's new type, so this excludes it. For example,
            // if the player gets type 3, the enemies never do.
            int enemyType = UnityEngine.Random.Range(0, carTypes.Length);

            while (enemyType == _lastCarType)
            {
                enemyType = UnityEngine.Random.Range(0, carTypes.Length);
            }

            int enemyColor = UnityEngine.Random.Range(0, carColors.Length);

            while (enemyColor == _lastCarColor)
            {
                enemyColor = UnityEngine.Random.Range(0, carColors.Length);
            }

             string carPath = string.Format(CAR_PATH, carTypes[ranIndexType], carColors[ranIndexColor]);
             string enemeyPath = string.Format(CAR_PATH, carTypes[enemyType], carColors[enemyColor]);

            MultiLoader loader = new MultiLoader();
            loader.AddLoadData(carPath);
            loader.AddLoadData(enemeyPath);

            // LOAD_VIEW_END is sent only after all four views are bound.
            loader.StartLoad((MultiLoader l) => {
                _mainPlayer.BindView(l.GetInstance(carPath));
                _enemys[0].BindView(l.GetInstance(enemeyPath));
                _enemys[1].BindView(l.GetInstance(enemeyPath));
                _enemys[2].BindView(l.GetInstance(enemeyPath));

                LTEventCenter.SendNotify("LOAD_VIEW_END", null);

            });
        }
        #endregion

        #region update
        public void ViewUpdate()
        {
            if (!_isRunning)
            {
                return;
            }

            float dt = Time.deltaTime;

            _passTime += dt;
            _changeRemainTime -= dt;

            _mainPlayer.ViewUpdate(dt);

            // The bound of 3 matches the size of _enemys and _enemyDelay.
            for (int i = 0; i < 3; i++)
            {
                // A delayed enemy advances at twice the frame time. For example, a delay of 0.4
                // makes it cover 0.8 seconds of travel in 0.4 seconds.
                if (_enemyDelay[i] > 0)
                {
                    _enemyDelay[i] -= dt;
                    _enemys[i].ViewUpdate(dt*2);
                }
                else
                {
                    // Switching waits until the catch-up delay is spent, and then needs both a
                    // checkpoint and this turn's flag.
                    if (_enemys[i].isCheckPoint && _enemySwitch[i])
                    {
                        _enemys[i].SwitchSide();

                        _audioManager.PlayEnemySwitch();
                    }
                    _enemys[i].ViewUpdate(dt);
                }
            }
            if (_changeRemainTime < 0)
            {
                // Adding the turn time instead of assigning it carries the frame's overshoot into
                // the next turn.
                _changeRemainTime += GameConfig.PER_TURN_TIME;
                _turnCount++;
                if (_enemyCount<3)
                {
                    // At turn 2 enemy 0 pulls ahead of the pair behind it and becomes a second
                    // group. At turn 4 enemies 0 and 1 both gain 0.4, which separates enemy 2 as
                    // the third group.
                    if (_turnCount == 2)
                    {
                        _enemyDelay[0] += 0.4f;
                        _enemyCount++;
                        // seperate
                        _audioManager.PlaySperate();
                    }
                    else if (_turnCount == 4)
                    {
                        _enemyDelay[0] += 0.4f;
                        _enemyDelay[1] += 0.4f;
                        _enemyCount++;
                        _audioManager.PlaySperate();
                    }
                }
                // This runs after _enemyCount is updated, so a new group gets its own flag in the
                // same turn.
                _RandomSwitchValue();

            }
        }

        #endregion
        #region logic
        void _OnCollisionEnter(Collision other)
        {
            Vector3 hitPos = other.gameObject.transform.position;

            _OnCollisionHit(hitPos);
        }

        void _OnTriggerEnter(Collider other)
        {
        }

        void _OnTiggerExit(Collider other)
        {
            if (!_isRunning)
            {
                return;
            }

            // Only exits from objects named "near" or "far" count. Other names are ignored.
            if (other.gameObject.name == "near")
            {
                _OnCollisionNear();
            }
            if (other.gameObject.name == "far")
            {
                _OnCollisionFar();
            }
        }
        /// <summary>
        /// Skips the first three exits after a start. After that, it counts a pass only when enough
        /// real time has passed since the last counted one.
        /// </summary>
        void _OnCollisionFar()
        {
            if (_skipFirst > 0)
            {
                _skipFirst--;
                return;
            }

            float currentTime = Time.realtimeSinceStartup;

            float passTime = currentTime - _lastPassTime;

            // More groups mean passes can come closer together. The gap is 1 s with one group, 0.3
            // s with two and 0.01 s with three. For example, with two groups, exits 0.2 s apart
            // keep only the first.
            float minGap = 1;
            if (_enemyCount == 2)
            {
                minGap = 0.3f;
            }
            else if(_enemyCount==3)
            {
                minGap = 0.01f;
            }

            if (passTime < minGap)
            {
                return;
            }

            _lastPassTime = currentTime;
            LTEventCenter.SendNotify("PASS_FAR", null);
            // A pause longer than one second restarts the point sound at step 1. Quick passes play
            // steps 1, 2, 3 and so on.
            if (passTime > 1)
            {
                _audioIndex = 1;
            }
            _audioManager.PlayPoint(_audioIndex++);
        }
        void _OnCollisionNear()
        {
            LTEventCenter.SendNotify("PASS_NEAR", null);
        }
        /// <summary>
        /// Only the first hit of a running round takes effect, because _isRunning is cleared before
        /// anything else.
        /// </summary>
        void _OnCollisionHit(Vector3 hitPos)
        {
            if (!_isRunning)
            {
                return;
            }
            _isRunning = false;
            LTEventCenter.SendNotify("GAME_OVER", null);
            _camera.ShakeCamera();
            _audioManager.PlayHit();

            
            // The mask centers on the midpoint between the player and the object it hit. It starts
            // as wide as the screen.
            _endMask._item.pos = (_mainPlayer.pos + hitPos)/2f;
            _endMask._item.radius = Screen.width;

            // Shrinks over 0.4 s. Screen.width is an int, so it is divided by 10 first: a width of
            // 1080 gives 108 * 0.8 = 86.4.
            DOTween.To(() => _endMask._item.radius, x => _endMask._item.radius = x, Screen.width / 10*0.8f , 0.4f);
            _endMask.enabled = true;

        }
        #endregion 

        private bool _RandomSwitch()
        {
            // Range returns 0 to 9999, so 5999 of the 10000 values give true, about 60%.
            bool ret = UnityEngine.Random.Range(0, 10000) > 4000;
            if (ret)
            {
                _noSwitchCount = 0;
            }
            else
            {
                // After two false results in a row, the third roll is forced to true. So at most
                // two consecutive rolls skip a switch.
                _noSwitchCount ++;
                if (_noSwitchCount>2)
                {
                    _noSwitchCount = 0;
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// One group rolls once for all three enemies. With two groups, enemy 0 rolls alone and
        /// enemies 1 and 2 share a roll. With three, each enemy rolls. _noSwitchCount carries
        /// across these rolls.
        /// </summary>
        private void _RandomSwitchValue()
        {
            switch (_enemyCount)
            {
                case 1:
                    bool ret = _RandomSwitch();
                    _enemySwitch[0] = ret;
                    _enemySwitch[1] = ret;
                    _enemySwitch[2] = ret;
                    break;
                case 2:
                    bool r1 = _RandomSwitch();
                    bool r2 = _RandomSwitch();
                    _enemySwitch[0] = r2;
                    _enemySwitch[1] = r1;
                    _enemySwitch[2] = r1;
                    break;
                case 3:
                    _enemySwitch[0] = _RandomSwitch();
                    _enemySwitch[1] = _RandomSwitch();
                    _enemySwitch[2] = _RandomSwitch();
                    break;
                default:
                    break;
            }
        }
    }
}
