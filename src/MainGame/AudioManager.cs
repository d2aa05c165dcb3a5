using AlnoLor;
using UnityEngine;

namespace MainGame
{
    /// <summary>
    /// Plays the game's sounds and music through its AudioSource. Asked for before its prefab has
    /// loaded, it stands in on an empty object until the prefab's one wakes and takes over.
    /// </summary>
    public class AudioManager : MonoSingleton<AudioManager>
    {
        [SerializeField]
        AudioSource _musicSource;
        public AudioClip button;
        public AudioClip switchLane;
        public AudioClip sperate;
        public AudioClip enemySwitch;
        public AudioClip hit;
        public AudioClip newScore;
        public AudioClip music;
        /// <summary>
        /// PlayPoint(1) plays the first; higher indexes step up to the last.
        /// </summary>
        public AudioClip[] points;

        static bool _isMusicOn = true;

        void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(_instance.gameObject);
            }
            _instance = this;
            if (_musicSource != null)
            {
                _musicSource.clip = music;
                _musicSource.loop = true;
            }
            isMusicOn = _isMusicOn;
        }

        /// <summary>
        /// Off silences the music and every sound.
        /// </summary>
        public bool isMusicOn
        {
            get { return _isMusicOn; }
            set
            {
                _isMusicOn = value;
                if (_musicSource == null)
                {
                    return;
                }
                if (value)
                {
                    _musicSource.Play();
                }
                else
                {
                    _musicSource.Stop();
                }
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (_isMusicOn && _musicSource != null)
            {
                _musicSource.PlayOneShot(clip);
            }
        }

        public void PlayButton()
        {
            PlayOneShot(button);
        }

        public void PlaySwitch()
        {
            PlayOneShot(switchLane);
        }

        public void PlaySperate()
        {
            PlayOneShot(sperate);
        }

        public void PlayEnemySwitch()
        {
            PlayOneShot(enemySwitch);
        }

        public void PlayHit()
        {
            PlayOneShot(hit);
        }

        public void PlayPoint(int index)
        {
            if (points.Length > 0)
            {
                PlayOneShot(points[Mathf.Clamp(index, 1, points.Length) - 1]);
            }
        }
    }
}
