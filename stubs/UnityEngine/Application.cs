// Stand-in of Unity's Application, Debug / ILogger (written to the console), Resources (files in a
// Resources/ folder under the working directory), the asset types (Texture2D keeps the image bytes it is
// given, nothing is decoded), SystemLanguage and the attributes the framework puts on its code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Lies under the system temp folder, unlike Unity, whose path is a per-platform folder
        /// built from the company and product names.
        /// </summary>
        private static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "FrameworkPersistentData");
        /// <summary>
        /// Starts as English whatever the machine's language is, unlike Unity, which reads it from
        /// the operating system.
        /// </summary>
        private static SystemLanguage s_SystemLanguage = SystemLanguage.English;

        // Settable by the host or a test (Unity's own is read-only); the folder is made when it is read.
        public static string persistentDataPath
        {
            get
            {
                try
                {
                    Directory.CreateDirectory(s_PersistentDataPath);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                return s_PersistentDataPath;
            }
            set => s_PersistentDataPath = value ?? throw new ArgumentNullException(nameof(value));
        }

        // Settable by the host or a test (Unity's own is read-only).
        public static SystemLanguage systemLanguage
        {
            get => s_SystemLanguage;
            set => s_SystemLanguage = value;
        }

        /// <summary>
        /// These four are fixed here, while Unity takes company, product and version from Player
        /// Settings and gives isEditor true in the editor.
        /// </summary>
        public static string companyName => "DefaultCompany";

        public static string productName => "Framework";

        public static string version => "0.1";

        public static bool isEditor => false;
    }

    /// <summary>
    /// Holds only some of Unity's languages, with Unknown among the absent ones; the numbers
    /// present match Unity's.
    /// </summary>
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Thai = 36,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }

    public interface ILogHandler
    {
    }

    public interface ILogger : ILogHandler
    {
        void LogError(string tag, object message);

        void LogException(Exception exception);
    }

    public static class Debug
    {
        private static readonly ILogger s_Logger = new ConsoleLogger();

        public static ILogger unityLogger => s_Logger;

        public static void LogError(object message)
        {
            ConsoleLogger.Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            ConsoleLogger.Write("Exception", exception);
        }

        public static void LogWarning(object message)
        {
            ConsoleLogger.Write("Warning", message);
        }

        private sealed class ConsoleLogger : ILogger
        {
            public void LogError(string tag, object message)
            {
                Write("Error", $"{tag}: {message}");
            }

            public void LogException(Exception exception)
            {
                Write("Exception", exception);
            }

            internal static void Write(string kind, object message)
            {
                Console.Error.WriteLine($"[{kind}] {message ?? "Null"}");
            }
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Find(path, typeof(T)) as T;
        }

        /// <summary>
        /// The file is read inside this call, so the request holds its asset from the start; Unity
        /// loads in the background.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest(Find(path, typeof(T)));
            PlayerLoop.RegisterOperation(request);
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
                return;
            }
            // Only drops the cache entry: the object stays as it is and the next Load reads the
            // file into a new object, whereas Unity frees the asset's data.
            var key = default(string);
            foreach (var pair in s_Loaded)
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    key = pair.Key;
                    break;
                }
            }
            if (key != null)
            {
                s_Loaded.Remove(key);
            }
        }

        internal static void Clear()
        {
            s_Loaded.Clear();
        }

        // The first file (by name) in Resources/<folder> whose name without extension is the last part of the
        // path. Images become a Texture2D holding the file's bytes, other files a text asset.
        private static Object Find(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            var root = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            var slash = path.LastIndexOf('/');
            var folder = slash >= 0 ? Path.Combine(root, path.Substring(0, slash)) : root;
            var leaf = slash >= 0 ? path.Substring(slash + 1) : path;
            if (!Directory.Exists(folder))
            {
                return null;
            }
            var files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var file in files)
            {
                if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(Path.GetFileNameWithoutExtension(file), leaf, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var extension = Path.GetExtension(file).ToLowerInvariant();
                bool image = extension == ".png" || extension == ".jpg" || extension == ".jpeg";
                var assetType = image ? typeof(Texture2D) : typeof(TextResource);
                if (!type.IsAssignableFrom(assetType))
                {
                    continue;
                }
                if (s_Loaded.TryGetValue(file, out var loaded) && loaded)
                {
                    return loaded;
                }
                var bytes = File.ReadAllBytes(file);
                Object asset;
                if (image)
                {
                    var texture = new Texture2D(2, 2);
                    texture.LoadImage(bytes);
                    asset = texture;
                }
                else
                {
                    asset = new TextResource(bytes);
                }
                asset.name = Path.GetFileNameWithoutExtension(file);
                s_Loaded[file] = asset;
                return asset;
            }
            return null;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private readonly Object m_Asset;

        internal ResourceRequest(Object asset)
        {
            m_Asset = asset;
        }

        public Object asset => m_Asset;
    }

    // A non-image file loaded through Resources (Unity would give a TextAsset).
    internal sealed class TextResource : Object
    {
        internal readonly byte[] m_Bytes;

        internal TextResource(byte[] bytes)
        {
            m_Bytes = bytes;
        }
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] m_Image;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public static class ImageConversion
    {
        // Keeps the bytes; a PNG header gives the new width and height. Nothing is decoded.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (tex == null || data == null || data.Length == 0)
            {
                return false;
            }
            tex.m_Image = (byte[])data.Clone();
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                // Bytes 16-23 are the big-endian PNG width and height; a JPEG keeps the size the
                // texture had, where Unity would decode it.
                tex.m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                tex.m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            // Gives back the bytes LoadImage kept, so JPEG bytes return unchanged rather than
            // re-encoded as PNG as Unity does.
            return tex.m_Image == null ? Array.Empty<byte>() : (byte[])tex.m_Image.Clone();
        }
    }

    public class Material : Object
    {
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Font : Object
    {
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class SerializeReference : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        protected PropertyAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class ExecuteAlways : Attribute
    {
    }

    // AddComponent honours it: the required component is added first when it is missing.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Only the one-type constructor, where Unity also takes two or three types.
        /// </summary>
        internal readonly Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}

namespace UnityEngine.Device
{
    // Unity's device-simulator-aware mirror of UnityEngine.Application; the framework only imports it.
    public static class Application
    {
    }
}

namespace UnityEngine.SceneManagement
{
    // The framework imports this namespace without binding a type of it.
    internal static class SceneManagementNamespace
    {
    }
}

namespace UnityEngine.Serialization
{
    // The framework imports this namespace without binding a type of it.
    internal static class SerializationNamespace
    {
    }
}

namespace UnityEngine.U2D
{
    // The framework imports this namespace without binding a type of it.
    internal static class U2DNamespace
    {
    }
}
