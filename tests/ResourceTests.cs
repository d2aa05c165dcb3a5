/*
 * Checks the resource side of the game. LTUpdateComponent's start-up check copies the packaged
 * bundles into the persistent cache and updates them from a resource server. LTABLoader,
 * MultiLoader, LTLocalVersion and LTPackConfig load and describe those bundles. ResourceTests runs
 * the check on the game's own packaged data, against either a port with nothing listening or
 * ResServer, a local HTTP server whose request log shows what was fetched and in which order.
 * LoaderTests packages a small config of its own under the persistent folder instead. Restart
 * between steps makes each start read only what was saved on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AlnoLor.Res;
using AlnoLor.UI;
using MainGame.Config;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MainGame.Tests
{
    public class ResourceTests : TestWorld
    {
        /// <summary>
        /// Packaged holds the bundles shipped with the game; Cache is where the check copies them
        /// and where downloads end up.
        /// </summary>
        static readonly string Packaged = Path.Combine(Repo, "Assets/StreamingAssets/data/PC");
        string Cache => Path.Combine(persistent, "data/PC");

        /// <summary>
        /// Runs LTUpdateComponent.StartCheck as the game's start does, until onFinished or, for an
        /// update that fails, until it says so.
        /// </summary>
        void StartCheck(string resServer, bool fails = false)
        {
            // The loader is set up first, and output is captured so a failed update can be found
            // by its log message. The wait steps 0.02 s per frame for up to 3000 frames.
            LTABLoader.InitLoader();
            bool finished = false;
            CaptureOutput();
            new LTUpdateComponent(new LTLocalVersion(1, 0, 0, resServer)).StartCheck(() => finished = true);
            FramesUntil(() => fails ? output.ToString().Contains("更新游戏失败") : finished, 0.02f, 3000);
        }

        [Fact]
        public void FirstStartReleasesThePackagedBundlesAndStartsWhenNoServerAnswers()
        {
            // Nothing listens on a free port, so the version request fails and the game goes on
            // with its packaged data.
            StartCheck("http://127.0.0.1:" + FreePort());

            Assert.Single(Object.FindObjectsOfType(typeof(UIRoot)));
            GameObject root = UIRoot.instance.gameObject;
            // Only the UI root is built: BaseCanvas inactive and empty, TopCanvas active, Cache
            // inactive.
            Assert.False(root.transform.Find("BaseCanvas").gameObject.activeSelf);
            Assert.Equal(0, root.transform.Find("BaseCanvas").childCount);
            Assert.True(root.transform.Find("TopCanvas").gameObject.activeSelf);
            Assert.False(root.transform.Find("Cache").gameObject.activeSelf);
            foreach (string file in Directory.GetFiles(Packaged, "*", SearchOption.AllDirectories))
            {
                // Each packaged file must be copied byte for byte to the same relative path under
                // the cache.
                string copy = Path.Combine(Cache, Path.GetRelativePath(Packaged, file));
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(copy));
            }
            Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(Cache, "LocalVersion.ver")));
            Assert.True(LTABLoader.instance.isLoadLocal);
        }

        /// <summary>A resource server on this machine that serves the given files under lttest/PC.</summary>
        sealed class ResServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            public readonly string address;
            /// <summary>
            /// Request paths in arrival order; the server thread adds to the list under its lock.
            /// </summary>
            public readonly List<string> asked = new List<string>();

            public ResServer(Dictionary<string, byte[]> files)
            {
                // Binds to a free port on the loopback address.
                address = "http://127.0.0.1:" + FreePort();
                listener.Prefixes.Add(address + "/");
                listener.Start();
                new Thread(() =>
                {
                    // Serves one request at a time on a background thread, which doesn't keep the
                    // test process alive.
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try
                        {
                            context = listener.GetContext();
                        }
                        catch (HttpListenerException)
                        {
                            // Dispose closes the listener; an HttpListenerException from
                            // GetContext ends the thread.
                            return;
                        }
                        // Drops the first two path segments, so /lttest/PC/ab/road is looked up as
                        // ab/road.
                        string path = string.Join("/", context.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Skip(2));
                        lock (asked)
                        {
                            asked.Add(path);
                        }
                        if (files.TryGetValue(path, out byte[] body))
                        {
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        }
                        else
                        {
                            // Unknown paths get 404, which is how a test makes a bundle download
                            // fail.
                            context.Response.StatusCode = 404;
                        }
                        context.Response.Close();
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() => listener.Close();
        }

        [Fact]
        public void ANewerServerVersionDownloadsTheChangedBundleAndAnEqualOneDoesNot()
        {
            // Builds a road bundle body in the JSON form the loader reads, with the given name as
            // the Road's one child, so the test can tell which download the cache holds.
            static byte[] Road(string lane) => Encoding.UTF8.GetBytes("{\"assets\":[{\"name\":\"Road\",\"gameObject\":{\"name\":\"Road\",\"children\":[{\"name\":\"" + lane + "\"}]}},{\"name\":\"middleLine\",\"gameObject\":{\"name\":\"middleLine\"}}]}");
            string config = File.ReadAllText(Path.Combine(Packaged, "PackConfig.bin"));
            // The Road prefab's packaged md5 is replaced in the served config, so the server lists
            // that bundle as changed.
            string oldMd5 = LTPackConfig.LoadDataFromString(config).GetPackDataByNameAndType("Assets/data/prefab/road/Road", "prefab").md5;
            var files = new Dictionary<string, byte[]>
            {
                ["LocalVersion.ver"] = Encoding.UTF8.GetBytes("1.0.0:here"),
                ["PackConfig.bin"] = Encoding.UTF8.GetBytes(config.Replace(oldMd5, "changed")),
            };
            using (var server = new ResServer(files))
            {
                StartCheck(server.address);
                // The server's 1.0.0 equals the local version, so only the version file is
                // fetched.
                Assert.Equal(new[] { "LocalVersion.ver" }, server.asked);

                // A bundle that the server fails to send fails the update: the cache keeps its
                // bundle and version.
                files["LocalVersion.ver"] = Encoding.UTF8.GetBytes("1.0.1:here");
                Restart();
                StartCheck(server.address, true);
                // 1.0.1 is newer, so the check fetches the config and then the changed ab/road,
                // which isn't served and gets 404.
                Assert.Equal(new[] { "LocalVersion.ver", "LocalVersion.ver", "PackConfig.bin", "ab/road" }, server.asked);
                Assert.Equal(File.ReadAllBytes(Path.Combine(Packaged, "ab/road")), File.ReadAllBytes(Path.Combine(Cache, "ab/road")));
                Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(Cache, "LocalVersion.ver")));

                files["ab/road"] = Road("NewLane");
                Restart();
                StartCheck(server.address);
                // Skip(4) drops the earlier requests. This time the download succeeds and the
                // cache holds the new bundle.
                Assert.Equal(new[] { "LocalVersion.ver", "PackConfig.bin", "ab/road" }, server.asked.Skip(4));
                Assert.Equal(Road("NewLane"), File.ReadAllBytes(Path.Combine(Cache, "ab/road")));

                // A later start, with the cached 1.0.1, still asks the packaged address.
                files["LocalVersion.ver"] = Encoding.UTF8.GetBytes("1.0.2:here");
                files["PackConfig.bin"] = Encoding.UTF8.GetBytes(config.Replace(oldMd5, "changed again"));
                files["ab/road"] = Road("NewerLane");
                Restart();
                StartCheck(server.address);
                // Skip(7) again keeps only this start's three requests.
                Assert.Equal(new[] { "LocalVersion.ver", "PackConfig.bin", "ab/road" }, server.asked.Skip(7));
            }
            Assert.Equal(Road("NewerLane"), File.ReadAllBytes(Path.Combine(Cache, "ab/road")));
            // After the last update the cache holds the newest bundle and no copy is left under
            // downloadCache. The version and config match the server's, with the version saved
            // without its ":here" part.
            Assert.False(File.Exists(Path.Combine(persistent, "downloadCache/PC/ab/road")));
            Assert.Equal("1.0.2", File.ReadAllText(Path.Combine(Cache, "LocalVersion.ver")));
            Assert.Equal("changed again", LTPackConfig.LoadDataFromFile(Path.Combine(Cache, "PackConfig.bin")).GetPackDataByNameAndType("Assets/data/prefab/road/Road", "prefab").md5);
            // LTABLoader now loads the downloaded prefab, whose first child is NewerLane.
            var road = LTABLoader.instance.LoadDataImmediate<GameObject>("Assets/data/prefab/road/Road.prefab");
            Assert.Equal("NewerLane", road.transform.GetChild(0).name);
        }
    }
}

namespace MainGame.Tests
{
    public class LoaderTests : TestWorld
    {
        /// <summary>A packaged config of the test's own: a prefab whose bundle requires another, and a text asset.</summary>
        void Package()
        {
            // The test's own packaged data is written under this dataPath instead of the game's
            // Assets folder.
            dataPath = Path.Combine(persistent, "Assets");
            string packaged = Path.Combine(dataPath, "StreamingAssets/data/PC");
            Directory.CreateDirectory(Path.Combine(packaged, "ab"));
            File.WriteAllText(Path.Combine(packaged, "ab/main"), "{\"assets\":[{\"name\":\"Main\",\"gameObject\":{\"name\":\"Main\",\"children\":[{\"name\":\"Wheel\"}]}}]}");
            File.WriteAllText(Path.Combine(packaged, "ab/shared"), "{\"assets\":[{\"name\":\"Shared\",\"gameObject\":{\"name\":\"Shared\"}},{\"name\":\"rules\",\"text\":\"{\\\"speed\\\":3}\"}]}");
            var config = new LTPackConfig();
            // Main lists Shared as a required asset, so Shared's bundle is needed before Main can
            // load.
            config.AddPackData(new LTPackData { keyName = "Assets/x/Main", objName = "Main", bundlePath = "ab/main", md5 = "1", mType = "prefab",
                requireAssetbundles = new[] { new LTPackDepenceData { pKeyName = "Assets/x/Shared", pType = "prefab" } } });
            config.AddPackData(new LTPackData { keyName = "Assets/x/Shared", objName = "Shared", bundlePath = "ab/shared", md5 = "2", mType = "prefab", requireAssetbundles = new LTPackDepenceData[0] });
            // rules is a json text asset in the same bundle as Shared.
            config.AddPackData(new LTPackData { keyName = "Assets/x/rules", objName = "rules", bundlePath = "ab/shared", md5 = "2", mType = "json", requireAssetbundles = new LTPackDepenceData[0] });
            // Broken uses the main bundle but requires a key the config doesn't contain.
            config.AddPackData(new LTPackData { keyName = "Assets/x/Broken", objName = "Main", bundlePath = "ab/main", md5 = "1", mType = "prefab",
                requireAssetbundles = new[] { new LTPackDepenceData { pKeyName = "Assets/x/Nowhere", pType = "prefab" } } });
            config.SaveToPath(Path.Combine(packaged, "PackConfig.bin"));
            // Restart comes before InitLoader, so the loader starts on the config just saved.
            Restart();
            LTABLoader.InitLoader();
        }

        [Fact]
        public void LoadDataAsyncLoadsPrefabsTextAndRequiredBundlesFirst()
        {
            Package();
            var loaded = new List<string>();
            // A failed load gives a null object, which prints as an empty name after "False".
            Action<bool, Object> record = (ok, obj) => loaded.Add(ok + " " + (obj is TextAsset t ? t.text : obj?.name));
            LTABLoader.instance.LoadDataAsync("Assets/x/Main.prefab", record);
            LTABLoader.instance.LoadDataAsync("Assets/x/rules.json", record);
            LTABLoader.instance.LoadDataAsync("Assets/x/Broken.prefab", record);
            FramesUntil(() => loaded.Count == 3);
            // Results don't arrive in request order: Broken fails first, rules comes next, and
            // Main comes last, after the bundle it requires.
            Assert.Equal(new[] { "False ", "True {\"speed\":3}", "True Main" }, loaded);

            // Two assets of a bundle that the loader holds, asked for in one frame, each get their own.
            loaded.Clear();
            LTABLoader.instance.LoadDataAsync("Assets/x/Shared.prefab", record);
            LTABLoader.instance.LoadDataAsync("Assets/x/rules.json", record);
            FramesUntil(() => loaded.Count == 2);
            Assert.Equal(new[] { "True Shared", "True {\"speed\":3}" }, loaded);
        }

        [Fact]
        public void MultiLoaderReportsOnceWhenAllPathsAreInEvenMissingOnes()
        {
            Package();
            var loader = new MultiLoader();
            loader.AddLoadData("Assets/x/Main.prefab");
            loader.AddLoadData("Assets/x/rules.json");
            loader.AddLoadData("Assets/x/Missing.prefab");
            // Main is added twice, and Missing isn't in the config.
            loader.AddLoadData("Assets/x/Main.prefab");
            int calls = 0;
            loader.StartLoad(l => calls++);
            Frames(20);
            // Within 20 frames the callback runs once, although one path can't load.
            Assert.Equal(1, calls);
            Assert.Null(loader.GetObj("Assets/x/Missing.prefab"));
            Assert.Equal("Wheel", loader.GetInstance("Assets/x/Main.prefab").transform.GetChild(0).name);
            // GetInstance returns a clone of the loaded prefab that keeps its Wheel child.
            Assert.Equal("Main(Clone)", loader.GetInstance("Assets/x/Main.prefab").name);

            bool configsLoaded = false;
            ConfigManager.instance.LoadAllConfig(() => configsLoaded = true);
            // The callback has already run when LoadAllConfig returns, with no frame in between.
            Assert.True(configsLoaded);
        }

        [Fact]
        public void LoadDataImmediateLoadsAndABundleLoadsAgainAfterTheLoaderReleasedIt()
        {
            Package();
            CaptureOutput();
            // LOG_ENABLE is static, so finally turns it off again for later tests.
            LTABLoader.LOG_ENABLE = true;
            try
            {
                Assert.Equal("Main", LTABLoader.instance.LoadDataImmediate<GameObject>("Assets/x/Main.prefab").name);
                // Asking for the prefab key as a TextAsset gives null.
                Assert.Null(LTABLoader.instance.LoadDataImmediate<TextAsset>("Assets/x/Main.prefab"));
                Frames(20);
                // Within 20 frames the loader releases the main bundle and logs it. The next load
                // opens it again without an "already loaded" message.
                Assert.Contains("[回收]释放资源:main", output.ToString());
                Assert.Equal("Main", LTABLoader.instance.LoadDataImmediate<GameObject>("Assets/x/Main.prefab").name);
            }
            finally
            {
                LTABLoader.LOG_ENABLE = false;
            }
            Assert.DoesNotContain("already loaded", output.ToString());
        }

        [Fact]
        public void LocalVersionComparesSavesAndLoadsBothForms()
        {
            // 1.4.0 beats 1.2.9 on the minor number, and 2.0.0 beats 1.2.9 on the major number,
            // whatever follows.
            Assert.True(new LTLocalVersion(1, 4, 0).Compare(new LTLocalVersion(1, 2, 9)) > 0);
            Assert.True(new LTLocalVersion(1, 2, 9).Compare(new LTLocalVersion(2, 0, 0)) < 0);
            Assert.Equal(0, new LTLocalVersion(3, 1, 4).Compare(new LTLocalVersion(3, 1, 4)));
            // With no saved file, TryLoad gives 0.0.0 with an empty server part.
            Assert.Equal("0.0.0:", LTLocalVersion.TryLoad().ToString());
            Directory.CreateDirectory(Path.Combine(persistent, "data/PC"));
            new LTLocalVersion(1, 2, 3, "server").Save();
            // The saved file keeps only the numbers, so "server" reads back empty, while TryLoad
            // from bytes keeps "res".
            Assert.Equal("1.2.3:", LTLocalVersion.TryLoad().ToString());
            Assert.Equal("2.0.1:res", LTLocalVersion.TryLoad(Encoding.UTF8.GetBytes("2.0.1:res")).ToString());
        }

        [Fact]
        public void PackConfigFindsByNameAndTypeDropsDuplicatesAndSurvivesBadText()
        {
            var config = new LTPackConfig();
            config.AddPackData(new LTPackData { keyName = "UI/Main", bundlePath = "ab/a", md5 = "1", mType = "prefab" });
            // This entry differs from the first only in case. GetABList lists a single bundle, so
            // it is dropped as a duplicate and ab/b never appears. The json entry, with the same
            // name but another type, is kept.
            config.AddPackData(new LTPackData { keyName = "ui/main", bundlePath = "ab/b", md5 = "2", mType = "prefab" });
            config.AddPackData(new LTPackData { keyName = "UI/Main", bundlePath = "ab/a", md5 = "1", mType = "json" });
            Assert.Equal("json", config.GetPackDataByNameAndType("UI/Main", "json").mType);
            // Lookups need the full key and the matching type.
            Assert.Null(config.GetPackDataByNameAndType("Main", "json"));
            Assert.Null(config.GetPackDataByNameAndType("UI/Main", "png"));
            Assert.Single(config.GetABList());

            string path = Path.Combine(persistent, "saved/PackConfig.bin");
            config.SaveToPath(path);
            LTPackConfig read = LTPackConfig.LoadDataFromString(File.ReadAllText(path));
            // After saving and reading back, the first prefab entry, with ab/a, is the one that
            // remains.
            Assert.Equal("ab/a", read.GetPackDataByNameAndType("UI/Main", "prefab").bundlePath);
            // Text that isn't a config loads as an empty config rather than throwing.
            Assert.Empty(LTPackConfig.LoadDataFromString("not a config").GetABList());
        }
    }
}
