// Stand-in for Unity's UnityEngine.SceneManagement: scenes hold root objects; loading a scene
// destroys the roots of the loaded scenes except those kept with DontDestroyOnLoad.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name => m_Name;

        public GameObject[] GetRootGameObjects()
        {
            string sceneName = m_Name;
            return Engine.objects.Where(o => !o.destroyed && o.transform.parent == null && o.sceneName == sceneName).ToArray();
        }
    }

    public static class SceneManager
    {
        static string activeScene = Engine.FirstScene;

        internal static void Reset()
        {
            activeScene = Engine.FirstScene;
        }

        public static Scene GetActiveScene() => new Scene(activeScene);

        public static Scene GetSceneByName(string name) => new Scene(name);

        /// <summary>The scene's own objects come with it; the stand-in's scenes are empty.</summary>
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject root in Engine.objects.Where(o => o.transform.parent == null && o.sceneName != Engine.DontDestroyOnLoadScene).ToList())
            {
                Object.Destroy(root);
            }
            activeScene = sceneName;
        }
    }
}
