// Stand-in for UnityEngine.Resources: loads the files of the "Resources" folders that ship with the
// game's code (/work/main/{001_part,002_Network,003_part}/**/Resources/). They are found from the folder
// named by UNITY_RESOURCES_ROOT, else from the first folder holding Game.csproj above the running
// assembly or, failing that, above this engine's source folder (builds may live outside the tree). Text files become TextAsset, .png/.jpg images Texture2D,
// and a .json file asked for as a ScriptableObject type is that asset (its public fields, as Unity keeps them);
// anything else (or a path with no file) loads as null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] PARTS = { "001_part", "002_Network", "003_part" };
        private static readonly string[] TEXT_EXTENSIONS = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly string[] IMAGE_EXTENSIONS = { ".png", ".jpg", ".jpeg" };

        private static List<string> s_Folders;
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary>
        /// Not Unity's: the player adds an asset its build holds under a Resources path (a prefab,
        /// a sound) that has no file here.
        /// </summary>
        public static void AddAsset(string _Path, Object _Asset)
        {
            s_Assets[_Path] = _Asset;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// The asset at path (relative to a Resources folder, without extension) if it loads as systemTypeInstance.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object added;
            if (s_Assets.TryGetValue(path, out added) && systemTypeInstance.IsInstanceOfType(added))
            {
                return added;
            }
            string fileName = Path.GetFileName(path);
            foreach (string folder in Folders())
            {
                string directory = Path.GetDirectoryName(Path.Combine(folder, path));
                if (!Directory.Exists(directory))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(directory, fileName + ".*"))
                {
                    if (Path.GetFileNameWithoutExtension(file) != fileName)
                    {
                        continue;
                    }
                    Object asset = LoadFile(file, systemTypeInstance);
                    if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
                    {
                        return asset;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Every asset of type T in the folder at path (and below it) of the Resources folders.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> result = new List<T>();
            foreach (string folder in Folders())
            {
                string directory = Path.Combine(folder, path);
                if (!Directory.Exists(directory))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
                {
                    T asset = LoadFile(file, typeof(T)) as T;
                    if (asset != null)
                    {
                        result.Add(asset);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Frees a loaded asset: the object stops being usable (it compares equal to null).
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload != null && !(assetToUnload is GameObject) && !(assetToUnload is Component))
            {
                assetToUnload.m_Destroyed = true;
            }
        }

        /// <summary>
        /// Unused assets are left to the garbage collector, which this runs; the operation is done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            GC.Collect();
            return new AsyncOperation(() => true, () => 1f);
        }

        private static readonly JsonSerializerOptions ASSET_OPTIONS = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private static Object LoadFile(string _File, Type _Type)
        {
            string extension = Path.GetExtension(_File).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(_File);
            if (extension == ".json" && typeof(ScriptableObject).IsAssignableFrom(_Type) && _Type != typeof(ScriptableObject))
            {
                Object asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(_File), _Type, ASSET_OPTIONS);
                asset.name = name;
                return asset;
            }
            if (Array.IndexOf(TEXT_EXTENSIONS, extension) >= 0)
            {
                return new TextAsset(name, File.ReadAllBytes(_File));
            }
            if (Array.IndexOf(IMAGE_EXTENSIONS, extension) >= 0)
            {
                Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                texture.LoadImage(File.ReadAllBytes(_File));
                texture.name = name;
                return texture;
            }
            return null;
        }

        private static string FindGameFolder(string _Start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(_Start); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
                {
                    return dir.FullName;
                }
            }
            return null;
        }

        private static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string _Path = "")
        {
            return _Path;
        }

        private static List<string> Folders()
        {
            if (s_Folders != null)
            {
                return s_Folders;
            }
            List<string> folders = new List<string>();
            string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                root = FindGameFolder(AppContext.BaseDirectory) ?? FindGameFolder(Path.GetDirectoryName(SourceFile()));
            }
            if (!string.IsNullOrEmpty(root))
            {
                foreach (string part in PARTS)
                {
                    string partPath = Path.Combine(root, part);
                    if (Directory.Exists(partPath))
                    {
                        folders.AddRange(Directory.GetDirectories(partPath, "Resources", SearchOption.AllDirectories));
                    }
                }
            }
            s_Folders = folders;
            return folders;
        }
    }
}
