// Stand-in for Unity's AssetBundle. A bundle file is a JSON text of the stand-in's own format:
// { "scene": false, "assets": [ asset, ... ] }, where an asset is
//   { "name": "config", "text": "..." }                          a TextAsset, or
//   { "name": "UIRoot", "gameObject": tree }                     a GameObject tree (a prefab);
// a tree is { "name", "active" (default true), "components": [ { "type": full type name,
// field name: value, ... } ], "children": [ tree, ... ] }. A field that holds an object of the same
// tree is { "ref": "child/grandchild" } ("" is the root); one that holds an asset is a blank
// placeholder: { "name": "click" } (an AudioClip, say) or { "shader": "UI/Default" } (a Material).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();

        readonly string path;
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        static AssetBundle()
        {
            Engine.EngineReset += loaded.Clear;
        }

        AssetBundle(string path)
        {
            this.path = path;
            name = System.IO.Path.GetFileName(path);
        }

        public bool isStreamedSceneAssetBundle { get; private set; }

        /// <summary>Null, with an error, when the file can't be read, is not a bundle or is loaded already.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string key = System.IO.Path.GetFullPath(path);
            if (loaded.ContainsKey(key))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            if (!File.Exists(key))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            JObject root;
            try
            {
                root = JObject.Parse(File.ReadAllText(key));
            }
            catch (JsonException)
            {
                Debug.LogError("Unable to read header from archive file: " + path);
                return null;
            }
            var bundle = new AssetBundle(key);
            bundle.isStreamedSceneAssetBundle = (bool?)root["scene"] ?? false;
            Engine.creatingAssets = true;
            try
            {
                foreach (JObject asset in root["assets"] ?? new JArray())
                {
                    bundle.assets[(string)asset["name"]] = asset["text"] != null
                        ? new TextAsset((string)asset["text"]) { name = (string)asset["name"] }
                        : (Object)PrefabReader.Read((JObject)asset["gameObject"]);
                }
            }
            finally
            {
                Engine.creatingAssets = false;
            }
            loaded[key] = bundle;
            return bundle;
        }

        /// <summary>Loads the bundle during the next frame.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(path);

        /// <summary>The asset of that name if it is a T, else null.</summary>
        public T LoadAsset<T>(string name) where T : Object =>
            !destroyed && assets.TryGetValue(name, out Object asset) ? asset as T : null;

        /// <summary>Gives the asset during the next frame.</summary>
        public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest(this, name);

        /// <summary>Frees the bundle, so that it can be loaded again; the assets taken from it stay.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(path);
            destroyed = true;
        }
    }

    /// <summary>Work that is done when the engine's next frame has begun.</summary>
    public abstract class NextFrameOperation : AsyncOperation
    {
        readonly int frame = Engine.frameCount;
        bool ran;

        public override bool isDone => Engine.frameCount > frame;

        protected void RunOnce()
        {
            if (isDone && !ran)
            {
                ran = true;
                Run();
            }
        }

        protected abstract void Run();
    }

    public sealed class AssetBundleCreateRequest : NextFrameOperation
    {
        readonly string path;
        AssetBundle bundle;

        internal AssetBundleCreateRequest(string path)
        {
            this.path = path;
        }

        protected override void Run() => bundle = AssetBundle.LoadFromFile(path);

        public AssetBundle assetBundle
        {
            get
            {
                RunOnce();
                return bundle;
            }
        }
    }

    public sealed class AssetBundleRequest : NextFrameOperation
    {
        readonly AssetBundle bundle;
        readonly string name;
        Object result;

        internal AssetBundleRequest(AssetBundle bundle, string name)
        {
            this.bundle = bundle;
            this.name = name;
        }

        protected override void Run() => result = bundle.LoadAsset<Object>(name);

        public Object asset
        {
            get
            {
                RunOnce();
                return result;
            }
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text => m_Text;
    }

    public sealed class Texture2D : Object
    {
    }

    public static class Resources
    {
        /// <summary>The stand-in holds no unused assets.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    /// <summary>Builds a GameObject tree of the bundle format (see AssetBundle).</summary>
    internal static class PrefabReader
    {
        public static GameObject Read(JObject tree)
        {
            var fields = new List<KeyValuePair<Component, JObject>>();
            GameObject root = Build(tree, fields);
            foreach (var pair in fields)
            {
                foreach (JProperty property in pair.Value.Properties().Where(p => p.Name != "type"))
                {
                    var field = SerializedFields.Of(pair.Key.GetType()).FirstOrDefault(f => f.Name == property.Name)
                        ?? throw new InvalidDataException(pair.Key.GetType() + " has no serialized field " + property.Name);
                    field.SetValue(pair.Key, Value(property.Value, field.FieldType, root));
                }
            }
            return root;
        }

        static GameObject Build(JObject tree, List<KeyValuePair<Component, JObject>> fields)
        {
            var go = new GameObject((string)tree["name"]);
            go.SetActiveWithoutMessages((bool?)tree["active"] ?? true);
            foreach (JObject component in tree["components"] ?? new JArray())
            {
                string typeName = (string)component["type"];
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                    ?? throw new InvalidDataException("Unknown component type " + typeName);
                Component added = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                fields.Add(new KeyValuePair<Component, JObject>(added, component));
            }
            foreach (JObject child in tree["children"] ?? new JArray())
            {
                Build(child, fields).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static object Value(JToken token, Type type, GameObject root)
        {
            if (token.Type == JTokenType.Null)
            {
                return null;
            }
            if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                JToken[] items = token.ToArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Value(items[i], type.GetElementType(), root), i);
                }
                return array;
            }
            if (!typeof(Object).IsAssignableFrom(type))
            {
                return token.ToObject(type, JsonUtility.Serializer);
            }
            if (token["ref"] != null)
            {
                string path = (string)token["ref"];
                Transform target = path.Length == 0 ? root.transform : root.transform.Find(path)
                    ?? throw new InvalidDataException("No object " + path + " under " + root.name);
                return type == typeof(GameObject) ? target.gameObject : (object)target.GetComponent(type);
            }
            if (type == typeof(Material))
            {
                return new Material(Shader.Find((string)token["shader"]));
            }
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = (string)token["name"];
            return placeholder;
        }
    }
}
