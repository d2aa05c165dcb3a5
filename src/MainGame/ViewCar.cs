/*
 * Moves one car around a ModelRoad by lap time: the ratio of _passTime to PER_TURN_TIME is the
 * road fraction, rising for the player and falling for an enemy. BindCollider must come first; it
 * sets the transform and calls Init, and ViewUpdate does nothing before that. Each update advances
 * the time, places the car on its lane (blending while a switch runs) and turns it toward its
 * motion.
 */
using DG.Tweening;
using AlnoLor;
using UnityEngine;

namespace MainGame
{
    class ViewCar 
    {
        /// <summary>
        /// startP is the lap fraction, 0 to 1, where Init places the car.
        /// </summary>
        public ViewCar(ModelRoad road, bool isEnemy, float startP)
        {
            _road = road;
            _isEnemy = isEnemy;
            _startP = startP;
        }

        private Transform _trans;
        private GameObject _viewObj;
        private ModelRoad _road;
        private bool _isInner;
        private Vector3 _lastPosition;
        private Vector3 _lastVolecity;
        private float _lastYaw;
        private float _passTime;
        private readonly bool _isEnemy;

        private float _remainSwitchTime;
        private bool _isSwitching;
        private float _startP;
        private bool _isAutoSwitched;

        public Vector3 pos { get { return _trans.position; } }
        public bool isCheckPoint
        {
            get
            {
                // Reading consumes a true result, so it is true at most once per lap; only an
                // enemy's wrap clears the flag, so a player car always reads false. With
                // PER_TURN_TIME 8 the bound is 2: an enemy wraps to about 8 and reads true once
                // below 2.
                bool result = !_isAutoSwitched && _passTime < GameConfig.PER_TURN_TIME / 8 * 2;
                if(result)
                {
                    _isAutoSwitched = true;
                }
                return result;
            }
        }

        public void BindCollider(GameObject obj)
        {
            _trans = obj.transform;
            Init();
        }

        public void BindView(GameObject obj)
        {
            if (_viewObj != null)
            {
                GameObject.Destroy(_viewObj);
            }
            _viewObj = obj;
            _viewObj.transform.SetParent(_trans, true);
            _viewObj.transform.localPosition = Vector3.zero;
            _viewObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        public void Init()
        {
            // Enemies start on the inner lane and the player on the outer; yaw 90 faces +x and -90
            // faces -x.
            _isInner = _isEnemy;
            _passTime = GameConfig.PER_TURN_TIME * _startP;
            _trans.position = _road.GetPostionByPercent(_passTime / GameConfig.PER_TURN_TIME, _isInner ? ModelRoad.ESide.INNER : ModelRoad.ESide.OUTER);
            _lastYaw = _isEnemy ? -90 : 90;
            _trans.rotation = Quaternion.Euler(0, _lastYaw, 0);
            _lastPosition = _trans.position;
            _isAutoSwitched = true;
            _isSwitching = false;
    }

        public void SwitchSide()
        {
            //正在变道
            if(_isSwitching)
            {
                //已经在变道的后半段,被重复激活
                if(_remainSwitchTime > 0.5f)
                {
                    return;
                }

                // Reversing mid-switch keeps the car in place: with SWITCH_TIME 1 and 0.3 left it
                // is 70% toward the old target; after the flip 0.7 is left, 70% from the new
                // target, the same spot.
                _remainSwitchTime = GameConfig.SWITCH_TIME - _remainSwitchTime;
                _isInner = !_isInner;
            }
            else
            {
                _remainSwitchTime = GameConfig.SWITCH_TIME;
                _isSwitching = true;
                _isInner = !_isInner;
            }
        }

        public void ViewUpdate(float deltaTime)
        {
            if(_trans == null)
            {
                return;
            }
            _UpdatePassTime(deltaTime);
            _UpdatePosAndRot(deltaTime);
        }

        private void _UpdatePosAndRot(float deltaTime)
        {
            Vector3 pos = Vector3.zero;
            if (_isSwitching)
            {
                _remainSwitchTime -= deltaTime;
                if (_remainSwitchTime < 0)
                {
                    _remainSwitchTime = 0;
                    _isSwitching = false;
                }

                Vector3 targetPos = _road.GetPostionByPercent(_passTime / GameConfig.PER_TURN_TIME, _isInner ? ModelRoad.ESide.INNER : ModelRoad.ESide.OUTER);
                Vector3 lastPos = _road.GetPostionByPercent(_passTime / GameConfig.PER_TURN_TIME, !_isInner ? ModelRoad.ESide.INNER : ModelRoad.ESide.OUTER);
                // The weight falls from 1 to 0, so the car moves from the other lane onto the
                // target lane.
                pos = Vector3.Lerp(targetPos, lastPos, _remainSwitchTime / GameConfig.SWITCH_TIME);
            }
            else
            {
                pos = _road.GetPostionByPercent(_passTime / GameConfig.PER_TURN_TIME, _isInner ? ModelRoad.ESide.INNER : ModelRoad.ESide.OUTER);
            }

            //计算朝向
            Vector3 volecity = pos - _lastPosition;
            // Without movement there is no direction, so the transform and last yaw stay as they
            // are.
            if (pos == _lastPosition)
            {
                return;
            }
            _lastVolecity = volecity;
            volecity.y = 0;
            // Heading from +x around up, plus 90, so local +z follows motion: moving +x gives 90,
            // moving +z gives 0; turning is capped at 360° per second.
            float newYaw = Vector3.SignedAngle(Vector3.right, volecity, Vector3.up) + 90;
            _lastYaw = Mathf.MoveTowardsAngle(_lastYaw, newYaw, 360 * deltaTime);
            var rot = Quaternion.Euler(0, _lastYaw, 0);
            _trans.SetPositionAndRotation(pos, rot);
            _lastPosition = pos;
        }

        private void _UpdatePassTime(float deltaTime)
        {
            if (_isEnemy)
            {
                _passTime -= deltaTime;
                // Loops so a step longer than a lap still lands within 0 to PER_TURN_TIME; each
                // enemy wrap rearms isCheckPoint.
                while(_passTime < 0)
                {
                    _passTime += GameConfig.PER_TURN_TIME;
                    _isAutoSwitched = false;
                }
            }
            else
            {
                _passTime += deltaTime;
                while (_passTime > GameConfig.PER_TURN_TIME)
                {
                    _passTime -= GameConfig.PER_TURN_TIME;
                }
            }
        }
    }
}
