// Stand-in for the Unity engine: assets and renderers (nothing is drawn), audio (no sound plays), Animator
// (keeps its parameters), cameras, GUI, JsonUtility, and AndroidJavaClass/Object (this is not Android: they
// construct, and calls return default values).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { public int width = 1, height = 1; }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }
    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Material() { }
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
    }
    public class AudioClip : Object { public float length; }
    public class GUISkin : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Material[] materials = new Material[0];
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; public bool flipX; }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;
        public float normalizedTime => time;
        public bool IsName(string name) => hash == Animator.StringToHash(name);
    }


    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized] readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        public float speed = 1f;
        public int layerCount = 1;
        /// <summary>The state on show: the controller's default state, then the one its transitions lead to.</summary>
        public string currentState = "";
        /// <summary>The controller's transitions: a bool or trigger parameter set to true leads to the named state.</summary>
        public Dictionary<string, string> transitions = new Dictionary<string, string>();

        /// <summary>
        /// This gives other numbers than Unity's hash, so parameter ids must come from this method.
        /// </summary>
        public static int StringToHash(string name) => name == null ? 0 : StringComparer.Ordinal.GetHashCode(name) ^ name.Length * 16777619;
        public void SetBool(string name, bool v) => SetBool(StringToHash(name), v);
        public void SetBool(int id, bool v)
        {
            parameters[id] = v;
            if (v) foreach (var t in transitions) if (StringToHash(t.Key) == id) currentState = t.Value;
        }
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float v) => parameters[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => parameters[id] = v;
        /// <summary>
        /// The damped overload ignores dampTime and deltaTime and sets the value at once, where
        /// Unity eases it toward the target.
        /// </summary>
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => SetFloat(name, v);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;
        /// <summary>
        /// The trigger stays true until SetBool sets it false, where Unity clears a trigger once a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) => SetBool(name, true);
        public void SetLayerWeight(int layer, float w) => layerWeights[layer] = w;
        public float GetLayerWeight(int layer) => layerWeights.TryGetValue(layer, out var w) ? w : layer == 0 ? 1f : 0f;
        /// <summary>
        /// The layer is ignored and normalizedTime is always 1; Unity reports that layer's state
        /// and its real progress.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { hash = StringToHash(currentState), time = 1f };
    }

    public static class GUI
    {
        public static GUISkin skin;
        public static Color color = Color.white;
        public static void Box(Rect position, string text) { }
    }

    public static class JsonUtility
    {
        static readonly System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string method, params object[] args) { }
        public T Call<T>(string method, params object[] args) => default;
        public T Get<T>(string field) => default;
        public T GetStatic<T>(string field) => default;
        public void CallStatic(string method, params object[] args) { }
        public T CallStatic<T>(string method, params object[] args) => default;
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
