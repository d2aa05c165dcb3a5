using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using AlnoLor;
using AlnoLor.Utils;
using CUDLR;
using MainGame.Config;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace MainGame.Tests
{
    public class DebugToolsTests : IDisposable
    {
        /// <summary>
        /// The colours the list items' select image is expected to take when chosen and when not,
        /// and the fold arrow's rotation, 90 degrees about z, for a collapsed item.
        /// </summary>
        static readonly Color Selected = new Color(0, 0.75f, 1, 0.5f);
        static readonly Color Unselected = new Color(1, 1, 1, 0);
        static readonly Quaternion Folded = Quaternion.Euler(0, 0, 90);

        /// <summary>
        /// Created per test instance, so files one test writes, such as log.txt, are never seen by
        /// another.
        /// </summary>
        readonly DirectoryInfo temp = Directory.CreateTempSubdirectory("debugtools");

        public DebugToolsTests()
        {
            // Boots the engine on the temp folder, with a persistent subfolder under it, before
            // each test.
            Engine.Boot(temp.FullName, Path.Combine(temp.FullName, "persistent"));
        }

        /// <summary>
        /// Deletes recursively, so files written during the test go with the folder.
        /// </summary>
        public void Dispose() => temp.Delete(true);

        /// <summary>
        /// Adds a child object named name under item, keeping its default local values
        /// (worldPositionStays is false), and returns the requested component on it.
        /// </summary>
        static T Part<T>(Component item, string name) where T : Component
        {
            var part = new GameObject(name);
            part.transform.SetParent(item.transform, false);
            // Every object already has a Transform, so that case returns the child's own
            // transform; the cast through Component is needed because T is only known to be a
            // Component.
            return typeof(T) == typeof(Transform) ? (T)(Component)part.transform : part.AddComponent<T>();
        }

        /// <summary>A list item under the manager, with the parts that its prefab gives it.</summary>
        static LTDebugerListItem NewItem(LTDebugerManager manager)
        {
            var go = new GameObject("item");
            // Parented before AddComponent, so the item already has the manager above it when it
            // wakes; ListItemWithoutManagerAboveItFailsToWake shows what happens without one.
            go.transform.SetParent(manager.transform, false);
            var item = go.AddComponent<LTDebugerListItem>();
            item.m_RTHeader = Part<RectTransform>(item, "header");
            item.m_TextName = Part<Text>(item, "name");
            item.m_ImageActive = Part<Image>(item, "active");
            item.m_TransFold = Part<Transform>(item, "fold");
            item.m_ImageSelect = Part<Image>(item, "select");
            return item;
        }

        [Fact]
        public void ListItemShowsSceneOrObjectAndSelectsThroughItsManager()
        {
            var car = new GameObject("car");
            var wheel = new GameObject("wheel");
            wheel.transform.SetParent(car.transform);
            wheel.SetActive(false);
            var manager = new GameObject("debuger").AddComponent<LTDebugerManager>();
            LTDebugerListItem scene = NewItem(manager), carItem = NewItem(manager), wheelItem = NewItem(manager);

            // The scene item is given the scene name and false.
            scene.InitData(Engine.FirstScene, false);
            scene.UpdateView();
            Assert.Equal(Engine.FirstScene, scene.m_TextName.text);
            Assert.False(scene.m_ImageActive.gameObject.activeSelf);
            Assert.True(scene.m_TransFold.rotation == Folded);
            // The scene's children are its root objects in creation order: wheel sits under car
            // and the items sit under the manager, so only car and the manager are listed.
            Assert.Equal(new[] { car.transform, manager.transform }, scene.GetChildList());

            carItem.InitData(car.transform, 2, true);
            carItem.UpdateView();
            // The level 2 passed to InitData indents the header to x 20.
            Assert.True(carItem.m_RTHeader.anchoredPosition3D == new Vector3(20, 0, 0));
            // Green marks an active object; the inactive wheel below gets red.
            Assert.Equal(Color.green, carItem.m_ImageActive.color);
            carItem.SetExpand(true);
            Assert.True(carItem.m_TransFold.rotation == Quaternion.identity);
            carItem.SetExpand(false);
            Assert.True(carItem.m_TransFold.rotation == Folded);
            Assert.Equal(new[] { wheel.transform }, carItem.GetChildList());

            wheelItem.InitData(wheel.transform, 3, false);
            wheelItem.UpdateView();
            Assert.Equal(Color.red, wheelItem.m_ImageActive.color);
            // With false as the last argument and a wheel that has no children, the fold arrow is
            // hidden.
            Assert.False(wheelItem.m_TransFold.gameObject.activeSelf);

            // Pressing the scene's label selects the scene item; the click on the wheel item then
            // moves the selection, and the scene item loses its highlight, which shows the manager
            // keeps one selected item.
            Assert.True(Engine.Press(Engine.FirstScene));
            Assert.Equal(Selected, scene.m_ImageSelect.color);
            wheelItem.OnPointerClick(null);
            Assert.Equal(Unselected, scene.m_ImageSelect.color);
            Assert.Equal(Selected, wheelItem.m_ImageSelect.color);
        }

        [Fact]
        public void ListItemWithoutManagerAboveItFailsToWake()
        {
            var output = new StringWriter();
            // Console output is captured to read the logged error, and restored in finally so a
            // failing assert cannot leave later tests writing into this buffer.
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Adding the component wakes it at once, with no manager above it to find.
                new GameObject("orphan").AddComponent<LTDebugerListItem>();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Manager初始化异常", output.ToString());
        }

        /// <summary>
        /// Static because the route handler is static; the test sets it before sending the
        /// requests.
        /// </summary>
        static string downloadPath;

        /// <summary>
        /// The one regex group picks how the handler writes its answer; hidden is true.
        /// </summary>
        [Route("^/ext/(string|bytes|file)$", "GET", hidden: true)]
        static void Write(RequestContext context)
        {
            switch (context.match.Groups[1].Value)
            {
                case "string":
                    context.Response.WriteString("{\"a\":1}", "application/json");
                    break;
                case "bytes":
                    context.Response.WriteBytes(new byte[] { 1, 2, 3 });
                    break;
                // The test reaches this case only through "file" and expects the file back as an
                // attachment named after it.
                default:
                    context.Response.WriteFile(downloadPath, "text/plain", true);
                    break;
            }
        }

        /// <summary>Runs a CUDLR Server and sends it the requests one by one while frames run.</summary>
        static List<HttpResponseMessage> Ask(params HttpRequestMessage[] requests)
        {
            // The server is an ordinary component, so it lives on a GameObject and is torn down by
            // destroying that object.
            var server = new GameObject("cudlr").AddComponent<Server>();
            server.Port = TestWorld.FreePort();
            var answers = new List<HttpResponseMessage>();
            var client = new HttpClient(new HttpClientHandler { UseProxy = false })
            {
                BaseAddress = new Uri("http://127.0.0.1:" + server.Port),
                Timeout = TimeSpan.FromSeconds(10),
            };
            try
            {
                // One frame runs before the first request is sent.
                Engine.Frame(0.02f);
                foreach (HttpRequestMessage request in requests)
                {
                    // Requests go out one at a time, each answered before the next is sent, so
                    // answers line up with requests.
                    Task<HttpResponseMessage> answer = client.SendAsync(request);
                    // Up to 500 frames with 10 ms sleeps, about 5 seconds of polling, which is
                    // less than the client's 10 second timeout.
                    for (int i = 0; i < 500 && !answer.IsCompleted; i++)
                    {
                        Engine.Frame(0.02f);
                        Thread.Sleep(10);
                    }
                    // If polling ran out, Result blocks until the request ends or the 10 second
                    // timeout makes it throw.
                    answers.Add(answer.Result);
                }
            }
            finally
            {
                client.Dispose();
                // In Unity, Destroy takes effect at the end of a frame, so a frame follows to let
                // the server go before the next test.
                Object.Destroy(server.gameObject);
                Engine.Frame(0.02f);
            }
            return answers;
        }

        static string Body(HttpResponseMessage answer) => answer.Content.ReadAsStringAsync().Result;

        [Fact]
        public void ServerListsActiveObjects()
        {
            var alpha = new GameObject("alpha");
            new GameObject("delta").transform.SetParent(alpha.transform);
            var beta = new GameObject("beta");
            new GameObject("gamma").transform.SetParent(beta.transform);
            // beta is inactive, so neither it nor gamma under it may appear in the list.
            beta.SetActive(false);

            List<HttpResponseMessage> answers = Ask(new HttpRequestMessage(HttpMethod.Get, "/object/list.json"));

            Assert.Equal(HttpStatusCode.OK, answers[0].StatusCode);
            Assert.Equal("application/json", answers[0].Content.Headers.ContentType.MediaType);
            string[] names = JsonSerializer.Deserialize<string[]>(Body(answers[0]));
            // The server object "cudlr" is active and so is listed too; names are sorted because
            // the order of the answer is not asserted.
            Assert.Equal(new[] { "alpha", "cudlr", "delta" }, names.OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public async Task RoutesWriteThroughResponseExtension()
        {
            downloadPath = Path.Combine(temp.FullName, "log.txt");
            File.WriteAllText(downloadPath, "line one");

            List<HttpResponseMessage> answers = Ask(
                new HttpRequestMessage(HttpMethod.Get, "/ext/string"),
                new HttpRequestMessage(HttpMethod.Get, "/ext/bytes"),
                new HttpRequestMessage(HttpMethod.Get, "/ext/file"));

            Assert.Equal("{\"a\":1}", Body(answers[0]));
            Assert.Equal("application/json", answers[0].Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 1, 2, 3 }, await answers[1].Content.ReadAsByteArrayAsync());
            Assert.Equal("line one", Body(answers[2]));
            // The third argument of WriteFile being true is what makes the server send the file as
            // an attachment named after the file.
            Assert.Equal("attachment; filename=log.txt", answers[2].Content.Headers.ContentDisposition.ToString());
        }

        /// <summary>
        /// Loads glyph into a VertexHelper, runs the effect's ModifyMesh on it and reads the
        /// resulting triangle stream back.
        /// </summary>
        static List<UIVertex> Outline(BetterOutline outline, List<UIVertex> glyph)
        {
            var vh = new VertexHelper();
            vh.AddUIVertexTriangleStream(glyph);
            outline.ModifyMesh(vh);
            var result = new List<UIVertex>();
            vh.GetUIVertexStream(result);
            return result;
        }

        [Fact]
        public void BetterOutlineDrawsEightOutlineCopiesUnderTheGlyph()
        {
            var label = new GameObject("label");
            label.AddComponent<Text>().material = new Material(Shader.Find("Text Effects/Fancy Text"));
            var outline = label.AddComponent<BetterOutline>();
            outline.effectColor = Color.red;
            outline.effectDistance = new Vector2(2, 3);
            // Six vertices, two triangles, all white and with uv1 (1, 1) so the changes in the
            // copies show.
            List<UIVertex> glyph = Enumerable.Range(0, 6)
                .Select(i => new UIVertex { position = new Vector3(i, 10, 0), color = Color.white, uv1 = new Vector2(1, 1) }).ToList();

            List<UIVertex> result = Outline(outline, glyph);

            // Eight outline copies of six vertices plus the six originals: 8 * 6 + 6 = 54.
            Assert.Equal(54, result.Count);
            var directions = new[] { (-0.707f, -0.707f), (-0.707f, 0.707f), (0.707f, -0.707f), (0.707f, 0.707f), (-1f, 0f), (1f, 0f), (0f, -1f), (0f, 1f) };
            // Vertex i belongs to copy i / 6 and copies glyph vertex i % 6; vertex 7, for example,
            // is glyph[1] at (1, 10) moved by (-0.707 * 2, 0.707 * 3), giving (-0.414, 12.121).
            for (int i = 0; i < 48; i++)
            {
                (float x, float y) = directions[i / 6];
                Assert.True(result[i].position == glyph[i % 6].position + new Vector3(2 * x, 3 * y, 0), "vertex " + i);
                Assert.Equal(Color.red, result[i].color);
                Assert.Equal(new Vector2(0, 0), result[i].uv1);
            }
            // The originals come last, so they are drawn over the outline.
            Assert.Equal(glyph, result.Skip(48));

            outline.enabled = false;
            // A disabled outline hands the stream back unchanged.
            Assert.Equal(glyph, Outline(outline, glyph));
        }

        [Fact]
        public void F1LoadsTheEmptySceneKeepingOnlyDontDestroyOnLoadObjects()
        {
            var kept = new GameObject("kept");
            Object.DontDestroyOnLoad(kept);
            var listener = new GameObject("listener");
            listener.AddComponent<ExtKeyListener>();
            // A frame runs first so the listener is in place before the key is pressed.
            Engine.Frame(0.02f);
            // Unity's Object converts to false once destroyed, which is how these asserts see what
            // the scene load removed.
            Assert.True(listener);

            Engine.PressKey(KeyCode.F1);
            Engine.Frame(0.02f);

            Assert.Equal("empty1", SceneManager.GetActiveScene().name);
            Assert.True(kept);
            Assert.False(listener);
        }

        [Fact]
        public void FollowTargetFollowsUnfrozenAxesAndResetsToItsAwakePlace()
        {
            var target = new GameObject("target").transform;
            target.position = new Vector3(3, 9, 2);
            var follower = new GameObject("follower");
            var follow = follower.AddComponent<FollowTarget>();
            // The follower gets its component while at the origin and is moved to (0, 5, 0) only
            // afterwards, so its Awake place is the origin; that is why ResetPostion gives zero
            // and not (0, 5, 0).
            follower.transform.position = new Vector3(0, 5, 0);
            follow.pFollowTarget = target;
            follow.freazeY = true;
            follow.isFollowing = true;

            Engine.Frame(0.02f);
            // With y frozen the follower keeps its own y of 5 and takes the target's x of 3 and z
            // of 2.
            Assert.True(follower.transform.position == new Vector3(3, 5, 2));

            follow.ResetPostion();
            Assert.True(follower.transform.position == Vector3.zero);
        }

        [Fact]
        public void SmallComponentsDestroyDisableAndToggleTheStackTrace()
        {
            var doomed = new GameObject("doomed");
            doomed.AddComponent<DestroyOnAwake>();
            var parent = new GameObject("parent");
            var child = new GameObject("child");
            child.transform.SetParent(parent.transform);
            child.AddComponent<DisableOnAwake>();
            var debugText = new GameObject("log").AddComponent<LTDebugText>();
            debugText.m_Text = debugText.gameObject.AddComponent<Text>();
            debugText.condition = "boom";
            debugText.stackTrace = "at Car.Crash()";

            Engine.Frame(0.02f);
            Assert.False(doomed);
            Assert.False(child.activeSelf);
            // DisableOnAwake deactivates only the object it is on; the parent stays active.
            Assert.True(parent.activeSelf);

            // Each click toggles between the condition alone and the condition followed by a
            // newline and the stack trace.
            debugText.OnClickSelf();
            Assert.Equal("boom\nat Car.Crash()", debugText.m_Text.text);
            debugText.OnClickSelf();
            Assert.Equal("boom", debugText.m_Text.text);
        }

        [Fact]
        public void BrainfuckRunsOutputInputAndLoops()
        {
            // A skipped loop, 8 * 8 + 1 = 'A', a read 'y' plus one, then a read with no input left.
            var program = new global::Brainfuck.Brainfuck("[.]++++++++[>++++++++<-]>+.,+.,.");
            program.input = new List<byte> { (byte)'y' };
            program.Run();
            // A read with the input used up stores 0, which the last "." prints as '\0'.
            Assert.Equal("Az\0", new string(program.output.ToArray()));

            // Spaces and new lines are no commands; a skipped loop and an outer loop each go to
            // their own bracket past the inner pair: 2 * 3 * 8 = '0'.
            program = new global::Brainfuck.Brainfuck("[[-]+.] ++[>+++[>++++++++<-]<-]\n>>.");
            program.Run();
            Assert.Equal("0", new string(program.output.ToArray()));
        }

        [Fact]
        public void TimeHelpersConvert()
        {
            // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds; the helper's
            // value must lie between readings taken before and after it.
            long before = DateTime.Now.Ticks / 10000;
            long now = TimeHelper.GetNowMillions();
            Assert.InRange(now, before, DateTime.Now.Ticks / 10000);
            Assert.Equal(1.5f, TimeUtils.GetFromMillisecond(1500), 5);
            // The byte overload also treats its value as milliseconds: 255 gives 0.255.
            Assert.Equal(0.255f, TimeUtils.GetFromMillisecond((byte)255), 5);
        }

        /// <summary>
        /// The smallest IConfigItem: ID just returns the field.
        /// </summary>
        class Item : IConfigItem
        {
            public int id;

            public int ID() => id;
        }

        [Fact]
        public void FindItemGivesTheFirstWithTheIdOrTheDefault()
        {
            // Two items share id 2; FindItem must return the first of them by reference, and null
            // for an id no item has.
            var items = new List<Item> { new Item { id = 1 }, new Item { id = 2 }, new Item { id = 2 } };
            Assert.Same(items[1], IConfigItemEx.FindItem(items, 2));
            Assert.Null(IConfigItemEx.FindItem(items, 3));
        }
    }
}
