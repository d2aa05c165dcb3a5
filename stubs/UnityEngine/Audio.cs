// Stand-in for Unity's audio (AudioClip, AudioSource), a device that is not rebuilt: a clip is a
// named blank placeholder, and a source says on standard output what it is asked to play.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip m_Clip;
        [SerializeField]
        bool m_Loop;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public void Play()
        {
            Console.WriteLine("[Audio] " + name + " plays " + (m_Clip != null ? m_Clip.name : "nothing") + (m_Loop ? " in a loop" : ""));
        }

        public void Stop()
        {
            Console.WriteLine("[Audio] " + name + " stops");
        }

        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("[Audio] " + name + " plays " + clip.name + " once");
        }
    }

    /// <summary>The stand-in renders nothing, so a screenshot is a blank one-pixel image.</summary>
    public static class ScreenCapture
    {
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        internal static readonly System.Collections.Generic.List<string> pending = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Writes the image under persistentDataPath, as Unity does on a device, at the end of the
        /// frame (Engine.Frame calls WritePending).
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            pending.Add(filename);
        }

        internal static void WritePending()
        {
            foreach (string filename in pending)
            {
                Console.WriteLine("[Screen] capture " + filename);
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, filename), BlankPng);
            }
            pending.Clear();
        }
    }
}
