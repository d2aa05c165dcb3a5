using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AlnoLor;
using UnityEngine;

namespace MainGame.Tests
{
    /// <summary>
    /// Starts each test on a fresh engine, as a new run of the game: the repository's Assets
    /// folder, a fresh persistent folder, and the game's own singletons forgotten.
    /// </summary>
    public class TestWorld : IDisposable
    {
        public static readonly string Repo = Program.RepositoryFolder();
        public readonly string persistent = Directory.CreateTempSubdirectory("maingame").FullName;
        /// <summary>Standard output, once CaptureOutput has been called; Dispose gives it back.</summary>
        public readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;
        /// <summary>The data folder (Application.dataPath) of the next Restart.</summary>
        public string dataPath = Path.Combine(Repo, "Assets");

        public TestWorld()
        {
            Restart();
        }

        /// <summary>A new run on the same persistent folder.</summary>
        public void Restart()
        {
            foreach (string name in new[] { "MainGame.GameManager", "AlnoLor.Utils.LocalData", "MainGame.GameServiceHelper", "AlnoLor.UI.UIManager", "MainGame.Config.ConfigManager" })
            {
                Type type = typeof(GameManager).Assembly.GetType(name);
                type?.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            typeof(GameManager).Assembly.GetType("MainGame.MainStart")?.GetField("_mainLogic", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            var handlers = (System.Collections.IDictionary)typeof(LTEventCenter).GetField("_handlers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            handlers.Clear();
            Engine.Boot(dataPath, persistent, 7);
        }

        public void Frames(int count, float step = 0.1f)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame(step);
            }
        }

        /// <summary>Runs frames until the condition holds; fails after a bound.</summary>
        public void FramesUntil(Func<bool> done, float step = 0.1f, int max = 600)
        {
            // Real time passes too, for what the game waits for on other threads (an HTTP answer).
            for (int i = 0; i < max && !done(); i++)
            {
                System.Threading.Thread.Sleep(1);
                Engine.Frame(step);
            }
            if (!done())
            {
                throw new TimeoutException("the game did not get there");
            }
        }

        /// <summary>Records the events of the given ids, in the order they are sent.</summary>
        public static List<string> Record(params string[] ids)
        {
            var seen = new List<string>();
            var container = new LTEventContainer();
            foreach (string id in ids)
            {
                container.BindEvent(id, o => seen.Add(id));
            }
            container.RegistAll();
            return seen;
        }

        public static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void CaptureOutput()
        {
            Console.SetOut(output);
        }

        public virtual void Dispose()
        {
            Console.SetOut(console);
            Directory.Delete(persistent, true);
        }
    }
}
