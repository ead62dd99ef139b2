// Stand-in for the game engine (UnityEngine): math, time, logging, attributes, assets, saved
// preferences, JSON, the network state and the social platform. Not the engine: a plain
// replacement with the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var distance = Distance(current, target);
            return distance <= maxDistanceDelta || distance == 0 ? target : current + (target - current) * (maxDistanceDelta / distance);
        }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        internal static void Seed(int seed) => random = new System.Random(seed);

        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        public static float deltaTime => Host.FrameTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine($"[error] {message}");
    }

    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped in this stub; Unity keeps it in the attribute's header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public class HideInInspector : Attribute { }

    public class SerializeField : Attribute { }

    public class Sprite : Object
    {
        public float height;
    }

    public class AudioClip : Object { }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts = true;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal System.Threading.Tasks.Task task;

        public bool isDone => task.IsCompleted;
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>
        /// Any available network gives the local area network value here, so this stub never
        /// reports the carrier data value, unlike Unity on a phone's mobile data.
        /// </summary>
        public static NetworkReachability internetReachability =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        /// <summary>A browser is another program: the address is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine($"[open url] {url}");
    }

    /// <summary>
    /// Typed preferences, as on a device: a key read as another type gives the default. Save writes
    /// them to the file named by PLAYERPREFS_PATH (else playerprefs.json in the working directory),
    /// which the next start reads.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json";

        static Dictionary<string, object> Values => values ??= Read();

        static Dictionary<string, object> Read()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, object>();
            var saved = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath));
            return saved.ToDictionary(kv => kv.Key, kv => kv.Value[0].GetString() switch
            {
                "int" => (object)kv.Value[1].GetInt32(),
                "float" => kv.Value[1].GetSingle(),
                _ => kv.Value[1].GetString()
            });
        }

        internal static void Forget() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        /// <summary>
        /// The Set methods change only memory: this stub writes to the file in Save alone, while
        /// Unity also writes preferences when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save()
        {
            var typed = Values.ToDictionary(kv => kv.Key, kv => new object[] { kv.Value is int ? "int" : kv.Value is float ? "float" : "string", kv.Value });
            File.WriteAllText(FilePath, JsonSerializer.Serialize(typed));
        }
    }

    /// <summary>Public fields to and from JSON; a malformed text throws.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// This serializer still reads and writes public properties, which Unity's JsonUtility
        /// leaves out; IncludeFields only adds public fields.
        /// </summary>
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
    }

    /// <summary>
    /// Finds path.* under the Resources folder beside the program: a .png gives a Sprite, any other
    /// file an AudioClip, named after the file.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var asset)) return asset;
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var name = Path.GetFileName(full);
            var dir = Path.GetDirectoryName(full);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            if (Path.GetExtension(file) == ".png")
            {
                // The height stands in the PNG header, bytes 20 to 23.
                var header = File.ReadAllBytes(file);
                asset = new Sprite { name = name, height = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20)) };
            }
            else asset = new AudioClip { name = name };
            return loaded[path] = asset;
        }
    }

    public static class Social
    {
        /// <summary>
        /// Starts null in this stub, so localUser and ReportScore throw until a platform is set,
        /// where Unity supplies a default one.
        /// </summary>
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}
