// Stand-in for the Unity engine, written from what SynoVio calls; a real game uses Unity itself.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        // The folder that plays the part of the game's Resources folders; the host may point it elsewhere.
        public static string Folder = "Resources";

        private static readonly string[] _extensions = { ".xml", ".txt", ".bytes", ".png", ".jpg" };

        public static Object Load(string path, Type systemTypeInstance)
        {
            return LoadFile(Path.Combine(Folder, path), systemTypeInstance);
        }

        // Text files load as TextAsset and images as Texture; null when none is of the type asked.
        internal static Object LoadFile(string pathWithoutExtension, Type type)
        {
            foreach (string extension in _extensions)
            {
                string file = pathWithoutExtension + extension;
                if (!File.Exists(file))
                    continue;
                Object asset = extension == ".png" || extension == ".jpg" ? new Texture() : (Object)new TextAsset(File.ReadAllText(file));
                asset.name = Path.GetFileNameWithoutExtension(file);
                if (type.IsInstanceOfType(asset))
                    return asset;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        internal TextAsset(string text)
        {
            _text = text;
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    // A bundle here is a folder of asset files, loaded by bare name as Resources loads them.
    public class AssetBundle : Object
    {
        private string _folder;

        public static AssetBundle CreateFromFile(string path)
        {
            return new AssetBundle { _folder = path };
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = Resources.LoadFile(Path.Combine(_folder, name), type) };
        }
    }

    public class AssetBundleRequest
    {
        public Object asset { get; internal set; }
    }
}
