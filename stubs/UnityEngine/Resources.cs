// Stand-in for Unity's Resources folder and TextAsset: assets read from EngineLoop.ResourcesPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [NonSerialized] byte[] data = new byte[0];

        public TextAsset()
        {
        }

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly string[] Extensions = { ".prefab", ".txt", ".xml", ".json", ".bytes", ".png", ".anim", ".controller", ".wav", ".ogg", ".mp3" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            foreach (string ext in Extensions)
            {
                string file = Locate(path + ext);
                if (file is null)
                {
                    continue;
                }
                Object asset = LoadFile(file, ext);
                if (type.IsInstanceOfType(asset))
                {
                    return asset;
                }
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                {
                    return go.GetComponent(type);
                }
            }
            return null;
        }

        internal static void Reset()
        {
            cache.Clear();
        }

        static Object LoadFile(string file, string ext)
        {
            if (cache.TryGetValue(file, out Object cached))
            {
                return cached;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            switch (ext)
            {
                case ".prefab":
                    return PrefabText.LoadPrefab(file, name, root => cache[file] = root);
                case ".png":
                    Texture2D tex = new Texture2D(1, 1) { name = name };
                    tex.LoadImage(File.ReadAllBytes(file));
                    asset = tex;
                    break;
                case ".anim":
                    asset = AnimationClip.Parse(name, File.ReadAllText(file));
                    break;
                case ".controller":
                    asset = RuntimeAnimatorController.Parse(name, File.ReadAllText(file));
                    break;
                case ".wav":
                case ".ogg":
                case ".mp3":
                    AudioClip clip = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
                    clip.name = name;
                    byte[] wav = File.ReadAllBytes(file);
                    // Only .wav files get a length, computed from the byte rate in a 44-byte
                    // header. .ogg and .mp3 clips, and any file without a usable rate, report 0 in
                    // this stub, unlike Unity, which decodes the audio to give its length.
                    int byteRate = ext == ".wav" && wav.Length > 44 ? BitConverter.ToInt32(wav, 28) : 0;
                    clip.m_Length = byteRate > 0 ? (wav.Length - 44) / (float)byteRate : 0f;
                    asset = clip;
                    break;
                default:
                    asset = new TextAsset(name, File.ReadAllBytes(file));
                    break;
            }
            cache[file] = asset;
            return asset;
        }

        // Unity's resource paths ignore case; so does this lookup when the exact file is missing.
        static string Locate(string relative)
        {
            string exact = Path.Combine(EngineLoop.ResourcesPath, relative);
            if (File.Exists(exact))
            {
                return exact;
            }
            string dir = EngineLoop.ResourcesPath;
            string[] parts = relative.Split('/', '\\');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                IEnumerable<string> entries = i == parts.Length - 1 ? Directory.EnumerateFiles(dir) : Directory.EnumerateDirectories(dir);
                string match = null;
                foreach (string e in entries)
                {
                    if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        match = e;
                        break;
                    }
                }
                if (match is null)
                {
                    return null;
                }
                dir = match;
            }
            return dir;
        }
    }
}
