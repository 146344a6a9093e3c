// Stand-in for Unity's Resources and prefabs (UnityEngine): a prefab is a JSON file under Resources/ holding a
// GameObject tree (name, layer, position, rotation, scale, components by class name with their fields, children).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, JsonElement> files = new Dictionary<string, JsonElement>();
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        static string Folder(string path)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", path);
        }

        // A loaded prefab is not in the scene; the same path gives the same prefab.
        public static Object Load(string path)
        {
            GameObject prefab;
            if (!prefabs.TryGetValue(path, out prefab) && File.Exists(Folder(path) + ".json"))
            {
                prefabs[path] = prefab = Build(path, false);
            }
            return prefab;
        }

        public static Object[] LoadAll(string path)
        {
            // Only JSON files directly in the folder are read, and a missing folder throws
            // DirectoryNotFoundException, where Unity's LoadAll returns an empty array.
            return Directory.GetFiles(Folder(path), "*.json").Select(f => Load(path + "/" + Path.GetFileNameWithoutExtension(f))).ToArray();
        }

        internal static GameObject Build(string path, bool inScene)
        {
            JsonElement root;
            if (!files.TryGetValue(path, out root))
            {
                files[path] = root = JsonDocument.Parse(File.ReadAllText(Folder(path) + ".json")).RootElement;
            }
            GameObject g = Build(root, null, inScene);
            g.prefab = path;
            return g;
        }

        static GameObject Build(JsonElement node, Transform parent, bool inScene)
        {
            JsonElement e;
            GameObject g = new GameObject(node.GetProperty("name").GetString(), inScene);
            g.layer = node.TryGetProperty("layer", out e) ? LayerMask.NameToLayer(e.GetString()) : 0;
            g.transform.parent = parent;
            g.transform.localPosition = node.TryGetProperty("position", out e) ? (Vector3)Value(e, typeof(Vector3)) : Vector3.zero;
            g.transform.localEulerAngles = node.TryGetProperty("rotation", out e) ? (Vector3)Value(e, typeof(Vector3)) : Vector3.zero;
            g.transform.localScale = node.TryGetProperty("scale", out e) ? (Vector3)Value(e, typeof(Vector3)) : Vector3.one;
            if (node.TryGetProperty("components", out e))
            {
                foreach (JsonProperty c in e.EnumerateObject())
                {
                    Type type = Type.GetType(c.Name + ", Assembly-CSharp") ?? typeof(Object).Assembly.GetTypes().First(t => t.Name == c.Name);
                    Fill(g.Add(type), c.Value);
                }
            }
            if (node.TryGetProperty("children", out e))
            {
                foreach (JsonElement child in e.EnumerateArray())
                {
                    Build(child, g.transform, inScene);
                }
            }
            return g;
        }

        static void Fill(object o, JsonElement fields)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                FieldInfo f = o.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A JSON key with no matching field leaves f null, so this throws; Unity's
                // deserializer skips data for fields a class does not have.
                f.SetValue(o, Value(p.Value, f.FieldType));
            }
        }

        // Numbers, strings, enums by name, arrays, [Serializable] classes as objects, and Vector2, Vector3, Rect
        // and Color as arrays of their numbers.
        static object Value(JsonElement e, Type t)
        {
            if (t.IsEnum)
            {
                return Enum.Parse(t, e.GetString());
            }
            if (t == typeof(string))
            {
                return e.GetString();
            }
            if (t == typeof(bool))
            {
                return e.GetBoolean();
            }
            if (t.IsPrimitive)
            {
                return Convert.ChangeType(e.GetDouble(), t);
            }
            if (t.IsArray)
            {
                Array a = Array.CreateInstance(t.GetElementType(), e.GetArrayLength());
                int i = 0;
                foreach (JsonElement x in e.EnumerateArray())
                {
                    a.SetValue(Value(x, t.GetElementType()), i++);
                }
                return a;
            }
            if (e.ValueKind == JsonValueKind.Array)
            {
                return Activator.CreateInstance(t, e.EnumerateArray().Select(x => (object)x.GetSingle()).ToArray());
            }
            // No constructor runs, so fields absent from the JSON stay zero or null rather than
            // taking their initializers as they do when Unity deserializes a class.
            object o = RuntimeHelpers.GetUninitializedObject(t);
            Fill(o, e);
            return o;
        }
    }
}
