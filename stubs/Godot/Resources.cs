// Stand-in for the Godot engine: resources by res:// path, scenes that the host builds as node
// trees, and ConfigFile's encrypted files under the user:// folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;

namespace Godot
{
    public class Resource : Object
    {
        internal static readonly Dictionary<string, Resource> Cache = new Dictionary<string, Resource>();

        public string ResourcePath { get; private set; } = "";

        /// <summary>
        /// Gives the resource this path, so that GD.Load finds it there.
        /// </summary>
        public void TakeOverPath(string path)
        {
            ResourcePath = path;
            Cache[path] = this;
        }
    }

    public class Texture : Resource
    {
    }

    public class AudioStream : Resource
    {
    }

    public class Shape2D : Resource
    {
    }

    public class CircleShape2D : Shape2D
    {
        public float Radius { get; set; }
    }

    /// <summary>
    /// A scene as the host program builds it: each instance is a fresh node tree.
    /// </summary>
    public class PackedScene : Resource
    {
        private readonly Func<Node> _build;

        public PackedScene(Func<Node> build)
        {
            _build = build;
        }

        public bool CanInstance()
        {
            return _build != null;
        }

        public Node Instance()
        {
            return _build();
        }

        public T Instance<T>() where T : class
        {
            return (T)(object)Instance();
        }
    }

    public static class GD
    {
        /// <summary>
        /// The resource registered under the path, or null.
        /// </summary>
        public static Resource Load(string path)
        {
            return Resource.Cache.GetValueOrDefault(path);
        }

        public static T Load<T>(string path) where T : class
        {
            return (T)(object)Load(path);
        }
    }

    /// <summary>
    /// Sections of keys and values, saved as text encrypted with AES under a 32-byte key; values
    /// come back as text, which is all the game stores.
    /// </summary>
    public class ConfigFile : Object
    {
        /// <summary>
        /// Names the folder that user:// stands for.
        /// </summary>
        public const string UserDirVariable = "GODOT_USER_DIR";

        private const int NonceSize = 12;

        private const int TagSize = 16;

        private Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>();

        public void SetValue(string section, string key, object value)
        {
            if (!_sections.ContainsKey(section))
            {
                _sections[section] = new Dictionary<string, string>();
            }
            _sections[section][key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public object GetValue(string section, string key, object @default = null)
        {
            return _sections.TryGetValue(section, out var keys) && keys.TryGetValue(key, out var value)
                ? value
                : @default;
        }

        public bool HasSection(string section)
        {
            return _sections.ContainsKey(section);
        }

        public string[] GetSectionKeys(string section)
        {
            return new List<string>(_sections[section].Keys).ToArray();
        }

        public Error SaveEncrypted(string path, byte[] key)
        {
            if (key.Length != 32)
            {
                return Error.InvalidParameter;
            }
            byte[] plain = JsonSerializer.SerializeToUtf8Bytes(_sections);
            byte[] data = new byte[NonceSize + TagSize + plain.Length];
            RandomNumberGenerator.Fill(data.AsSpan(0, NonceSize));
            using (var aes = new AesGcm(key, TagSize))
            {
                aes.Encrypt(data.AsSpan(0, NonceSize), plain, data.AsSpan(NonceSize + TagSize),
                    data.AsSpan(NonceSize, TagSize));
            }
            string file = globalize(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data);
            return Error.Ok;
        }

        /// <summary>
        /// FileNotFound for a missing file, FileCorrupt for one that the key does not open.
        /// </summary>
        public Error LoadEncrypted(string path, byte[] key)
        {
            string file = globalize(path);
            if (key.Length != 32)
            {
                return Error.InvalidParameter;
            }
            if (!File.Exists(file))
            {
                return Error.FileNotFound;
            }
            byte[] data = File.ReadAllBytes(file);
            if (data.Length < NonceSize + TagSize)
            {
                return Error.FileCorrupt;
            }
            byte[] plain = new byte[data.Length - NonceSize - TagSize];
            try
            {
                using (var aes = new AesGcm(key, TagSize))
                {
                    aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize + TagSize),
                        data.AsSpan(NonceSize, TagSize), plain);
                }
            }
            catch (CryptographicException)
            {
                return Error.FileCorrupt;
            }
            _sections = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(plain);
            return Error.Ok;
        }

        private static string globalize(string path)
        {
            if (!path.StartsWith("user://"))
            {
                return path;
            }
            string userDir = Environment.GetEnvironmentVariable(UserDirVariable) ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "godot", "app_userdata", "MagicBook");
            return Path.Combine(userDir, path.Substring("user://".Length));
        }
    }
}
