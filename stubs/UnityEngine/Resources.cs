// A stand-in for the engine's resource loading, not the engine: assets are read from
// Resources/<path>.json beside the build, art that no file gives is a blank placeholder with
// that name, and each path loads to one shared asset until it is unloaded.
using System;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path, Type type)
        {
            return AssetFiles.Load(path, type);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// The request completes on the next frame the host steps.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest();
            Host.QueueOperation(() => request.asset = Load<T>(path), request);
            return request;
        }

        /// <summary>
        /// The live components of the type in the loaded scenes, inactive ones too.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Host.FindSceneComponents<T>(true);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            AssetFiles.Unload(assetToUnload);
        }

        /// <summary>
        /// Nothing is held that no object uses, so the operation completes on the next frame the
        /// host steps having done nothing.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            Host.QueueOperation(() => { }, operation);
            return operation;
        }
    }
}

// No profiler member is called; SceneInitialiser names the namespace in a using directive, and a
// namespace exists only through a type in it.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
