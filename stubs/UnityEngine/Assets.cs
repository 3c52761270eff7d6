// Stand-in for Unity's asset loading (AssetBundle, Addressables), UI (Image, TextMeshPro), post-processing
// and UNet networking. The asset bundle is the mod's plain-text placeholder art, read line by line:
//   object NAME / child NAME [x,y,z]   a GameObject (children indented two spaces deeper than their parent)
//   TypeName [field=value ...]          a component on the object above it (ChildLocator: the names it locates)
//   sprite NAME / material NAME         blank art
//   event STATE TIME METHOD             an animation event of a state, TIME seconds after the state starts
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<Object> assets = new List<Object>();

        public T LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(a => a.name == name);

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            var stack = new List<GameObject>();
            var locators = new List<(RoR2ChildLocatorHook locator, string[] names)>();
            foreach (var raw in new StreamReader(stream).ReadToEnd().Split('\n'))
            {
                var line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                int depth = (line.Length - line.TrimStart().Length) / 2;
                var words = line.Trim().Split(' ');
                switch (words[0])
                {
                    case "sprite":
                        bundle.assets.Add(new Sprite { name = words[1], texture = new Texture2D(1, 1) { name = words[1] } });
                        break;
                    case "material":
                        bundle.assets.Add(new Material { name = words[1] });
                        break;
                    case "event":
                        if (!Animator.events.TryGetValue(words[1], out var list)) Animator.events[words[1]] = list = new List<(float, string)>();
                        list.Add((Parse<float>(words[2]), words[3]));
                        break;
                    case "object":
                        var root = new GameObject(words[1], true);
                        bundle.assets.Add(root);
                        stack.Clear();
                        stack.Add(root);
                        break;
                    case "child":
                        var child = new GameObject(words[1], true);
                        child.transform.SetParent(stack[depth - 1].transform, false);
                        if (words.Length > 2) child.transform.localPosition = Parse<Vector3>(words[2]);
                        stack.RemoveRange(depth, stack.Count - depth);
                        stack.Add(child);
                        break;
                    default:
                        if (AddComponent(stack[depth - 1], words) is RoR2ChildLocatorHook locator) locators.Add((locator, words.Skip(1).ToArray()));
                        break;
                }
            }
            foreach (var (locator, names) in locators) locator.Locate(names);
            return bundle;
        }

        private static Component AddComponent(GameObject g, string[] words)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .First(t => t.Name == words[0] && typeof(Component).IsAssignableFrom(t));
            var c = g.AddComponent(type);
            foreach (var pair in words.Skip(1).Select(w => w.Split('=')).Where(p => p.Length == 2))
            {
                var f = type.GetField(pair[0]);
                if (f != null) f.SetValue(c, Parse(pair[1], f.FieldType));
            }
            return c;
        }

        private static T Parse<T>(string s) => (T)Parse(s, typeof(T));
        private static object Parse(string s, Type t)
        {
            if (t == typeof(Vector3)) { var v = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray(); return new Vector3(v[0], v[1], v[2]); }
            if (t.IsEnum) return Enum.Parse(t, s);
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Lets the asset loader fill a ChildLocator with the named descendants of its object.</summary>
    internal interface RoR2ChildLocatorHook { void Locate(string[] names); }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>The game's assets by their Addressables path; an unknown path fails, as in the game.</summary>
        public static Func<string, Object> provider;
        /// <summary>
        /// An unknown or wrongly typed key throws right here at the call, while Unity's
        /// Addressables returns a failed handle that carries the InvalidKeyException.
        /// </summary>
        public static ResourceManagement.AsyncOperations.AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            var asset = provider?.Invoke(key.ToString()) as T;
            if (asset == null) throw new InvalidKeyException(key);
            return new ResourceManagement.AsyncOperations.AsyncOperationHandle<T>(asset);
        }
    }

    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key) : base($"Exception of type 'UnityEngine.AddressableAssets.InvalidKeyException' was thrown., Key={key}") { }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// The handle is complete from the moment it is made and has no Status, Completed event or
    /// release; WaitForCompletion just hands back the stored Result.
    /// </summary>
    public struct AsyncOperationHandle<T>
    {
        public T Result { get; }
        public AsyncOperationHandle(T result) { Result = result; }
        public T WaitForCompletion() => Result;
    }
}

namespace UnityEngine.SceneManagement { public struct Scene { public string name; } }

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color = Color.white; }
    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Type type;
        public FillMethod fillMethod;
        public bool fillCenter = true;
        public float fillAmount = 1f;
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic { public string text = ""; }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessProfile : ScriptableObject { }
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile, sharedProfile;
        public bool isGlobal;
        public float weight = 1f, priority;
    }
}

namespace UnityEngine.Networking
{
    /// <summary>One process is server, client and player at once.</summary>
    public static class NetworkServer { public static bool active = true; }
    public static class NetworkClient { public static bool active = true; }

    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }

    public class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority, serverOnly;
        public bool hasAuthority => true;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// These role flags are fixed at true, while UNet derives them from whether the object was
        /// spawned on a running server or client.
        /// </summary>
        public bool isServer => true;
        public bool isClient => true;
        public bool hasAuthority => true;
        public bool isLocalPlayer => true;
        public virtual void OnStartClient() { }
        public virtual void OnStartServer() { }
    }

    public class NetworkWriter
    {
        /// <summary>
        /// Values are kept as boxed objects, not serialized to bytes, so a NetworkReader must read
        /// the same types in the same order they were written; reading another type throws
        /// InvalidCastException.
        /// </summary>
        internal readonly List<object> values = new List<object>();
        public void Write(byte b) => values.Add(b);
        public void Write(bool b) => values.Add(b);
    }

    public class NetworkReader
    {
        private readonly Queue<object> values;
        public NetworkReader(NetworkWriter writer) { values = new Queue<object>(writer.values); }
        public byte ReadByte() => (byte)values.Dequeue();
        public bool ReadBoolean() => (bool)values.Dequeue();
    }
}

namespace UnityEngine.Bindings
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public class NotNullAttribute : Attribute { }
}
