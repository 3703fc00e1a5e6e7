// Plain stand-in for Unity's engine: loads what the game keeps by name in its Resources folder,
// which the build copies beside the game.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Resources/&lt;path&gt;.* beside the game: a TextAsset gets the file's text, any other
        /// asset is a named object. Null when no such file is there.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(folder))
            {
                return null;
            }
            foreach (var file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path))
                {
                    continue;
                }
                var asset = (T)Activator.CreateInstance(typeof(T), true);
                asset.name = Path.GetFileName(path);
                if (asset is TextAsset text)
                {
                    text.text = File.ReadAllText(file);
                }
                return asset;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
}
