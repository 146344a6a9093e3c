// Stand-in for Unity's camera, renderers, gizmos, scene loading and UI text (UnityEngine, UnityEngine.SceneManagement,
// UnityEngine.UI). Nothing is drawn: renderers keep their values, and a UI Text prints what it would show.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float orthographicSize = 5;

        // An orthographic camera: pixels from the bottom left of the screen, along the camera's forward.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            Vector3 origin = transform.position + transform.right * ((pos.x / Screen.width * 2 - 1) * w) + transform.up * ((pos.y / Screen.height * 2 - 1) * h);
            return new Ray(origin, transform.forward);
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName;
        public int sortingOrder;
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Material : Object
    {
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material(Material source = null)
        {
            if (source != null)
            {
                scales = new Dictionary<string, Vector2>(source.scales);
            }
        }

        public void SetTextureScale(string name, Vector2 scale) { scales[name] = scale; }

        public Vector2 GetTextureScale(string name)
        {
            Vector2 scale;
            return scales.TryGetValue(name, out scale) ? scale : Vector2.one;
        }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public class AsyncOperation
    {
        internal string scene;
        public float progress;
        public bool isDone;
        public bool allowSceneActivation = true;

        // The load rises over frames to 0.9, and ends once the scene may be shown.
        internal void Step()
        {
            if (progress < 0.9f)
            {
                progress = Mathf.Min(progress + 0.3f, 0.9f);
            }
            else if (allowSceneActivation)
            {
                SceneManagement.SceneManager.loads.Remove(this);
                SceneManagement.SceneManager.LoadScene(scene);
                progress = 1;
                isDone = true;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        internal static List<AsyncOperation> loads = new List<AsyncOperation>();
        static Scene active;

        public static Scene GetActiveScene() { return active; }

        // The objects of the current scene go; what the named scene holds is the host's to build.
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject g in Engine.roots.ToArray())
            {
                Object.DestroyImmediate(g);
            }
            active = new Scene { name = sceneName };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation load = new AsyncOperation { scene = sceneName };
            loads.Add(load);
            return load;
        }
    }
}

namespace UnityEngine.UI
{
    // The stand-in for the screen: a change of text prints one line "objectName: text".
    public class Text : Component
    {
        string shown;

        public string text
        {
            get { return shown; }
            set
            {
                if (value != shown)
                {
                    Console.WriteLine("{0}: {1}", name, value);
                }
                shown = value;
            }
        }
    }
}
