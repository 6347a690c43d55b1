// A stand-in for the engine's application facts, not the engine: every path lies under the host's
// data folder.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }

        public static string persistentDataPath
        {
            get { return Folder("persistent"); }
        }

        public static string temporaryCachePath
        {
            get { return Folder("cache"); }
        }

        public static string dataPath
        {
            get { return Folder("data"); }
        }

        public static string streamingAssetsPath
        {
            get { return Folder(Path.Combine("data", "StreamingAssets")); }
        }

        private static string Folder(string name)
        {
            string path = Path.Combine(Host.DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
