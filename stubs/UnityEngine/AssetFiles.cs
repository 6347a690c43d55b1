// A stand-in for the engine's asset database, not the engine: an asset file names the asset's type
// and its serialised fields; a prefab is a game object with its components and children, and an
// object a field refers to is written inline with its type named, as the path of another asset, or
// as { "path": "Child/Name" } for an object of the same prefab ("." is the prefab's root; the game
// object itself in a field of any object's type), or as "#Name" for an object (such as a data node)
// written elsewhere in the same file ("Asset#Name" for one in another asset's file).
//
//   { "type": "UnityEngine.GameObject", "name": "Prefab", "active": true, "tag": "Untagged",
//     "components": [ { "type": "Game.Thing", "fields": { "count": 2, "asset": "OtherAsset",
//                                                        "target": { "path": "Child" } } } ],
//     "children": [ { "type": "UnityEngine.GameObject", "name": "Child" } ] }
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Reads each asset from a JSON file under a Resources folder beside the program and caches it
    /// by path until Reset or Unload, unlike Unity, which loads assets built into the player;
    /// references to other objects are filled in only after the whole file is read, then
    /// deserialisation callbacks run, then Awake and OnEnable on each scriptable object read.
    /// </summary>
    internal static class AssetFiles
    {
        /// <summary>
        /// What reading one file has made so far.
        /// </summary>
        private sealed class Reading
        {
            public readonly List<object> created = new List<object>();
            public readonly List<Action> references = new List<Action>();
            public Transform prefab;
        }

        private static readonly Dictionary<string, Object> assetsByPath = new Dictionary<string, Object>();
        private static readonly Dictionary<string, List<object>> objectsByPath = new Dictionary<string, List<object>>();
        private static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        private static readonly Type[] placeholderTypes = { typeof(Material), typeof(Sprite), typeof(AudioClip) };

        public static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static void Reset()
        {
            assetsByPath.Clear();
            objectsByPath.Clear();
        }

        /// <summary>
        /// Drops the file the asset was read from, so the next load reads it again.
        /// </summary>
        public static void Unload(Object asset)
        {
            foreach (string path in objectsByPath.Where(pair => pair.Value.Contains(asset)).Select(pair => pair.Key).ToArray())
            {
                assetsByPath.Remove(path);
                objectsByPath.Remove(path);
            }
        }

        /// <summary>
        /// The asset at the path, or the component of that type on a prefab's root; null when
        /// there is no such asset.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            Object asset;
            if (!assetsByPath.TryGetValue(path, out asset))
            {
                var reading = new Reading();
                asset = Read(path, type, reading);
                if (asset == null)
                {
                    return null;
                }
                assetsByPath[path] = asset;
                objectsByPath[path] = reading.created;
            }
            if (asset is GameObject gameObject && typeof(Component).IsAssignableFrom(type))
            {
                return gameObject.GetComponent(type);
            }
            // Unity's Resources.Load can choose, among assets sharing a path, the one of the asked
            // type; here a path holds one asset, the first one read, so any other type gives null.
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        private static Object Read(string path, Type type, Reading reading)
        {
            string file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file))
            {
                // A missing file still gives a blank material, sprite or audio clip, named after
                // the last part of the path and cached like a read asset; Unity's Resources.Load
                // returns null for any missing asset.
                if (placeholderTypes.Contains(type))
                {
                    var placeholder = (Object)Serialisation.CreateInstance(type);
                    placeholder.name = Path.GetFileName(path);
                    reading.created.Add(placeholder);
                    return placeholder;
                }
                return null;
            }

            Object asset;
            Host.creatingAsset++;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    asset = (Object)ReadValue(document.RootElement, typeof(Object), reading);
                    reading.prefab = (asset as GameObject)?.transform;
                    reading.references.ForEach(resolve => resolve());
                }
            }
            finally
            {
                Host.creatingAsset--;
            }
            foreach (ISerializationCallbackReceiver receiver in reading.created.OfType<ISerializationCallbackReceiver>())
            {
                receiver.OnAfterDeserialize();
            }
            foreach (ScriptableObject scriptableObject in reading.created.OfType<ScriptableObject>())
            {
                Host.Send(scriptableObject, "Awake");
                Host.Send(scriptableObject, "OnEnable");
            }
            return asset;
        }

        private static Type FindType(string name)
        {
            Type type;
            if (!typesByName.TryGetValue(name, out type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(name)).FirstOrDefault(found => found != null);
                if (type == null)
                {
                    // Unity still loads an asset whose script cannot be found, leaving that
                    // component missing and logging a warning; here the whole load throws and
                    // nothing is cached for that path.
                    throw new InvalidDataException("Unknown type in asset file: " + name);
                }
                typesByName[name] = type;
            }
            return type;
        }

        private static object ReadValue(JsonElement value, Type type, Reading reading)
        {
            if (value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return value.ValueKind == JsonValueKind.String ? Load(value.GetString(), type) : ReadObject(value, reading);
            }
            if (type == typeof(string))
            {
                return value.GetString();
            }
            if (type.IsEnum)
            {
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt64());
            }
            if (type == typeof(bool))
            {
                return value.GetBoolean();
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(value.GetDouble(), type);
            }
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                JsonElement[] elements = value.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(elementType, elements.Length);
                for (int i = 0; i < elements.Length; ++i)
                {
                    int index = i;
                    SetOrRefer(elements[i], elementType, reading, read => array.SetValue(read, index));
                }
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement element in value.EnumerateArray())
                {
                    list.Add(ReadValue(element, type.GetGenericArguments()[0], reading));
                }
                return list;
            }
            object instance = Serialisation.CreateInstance(type);
            ReadFields(value, instance, reading);
            return instance;
        }

        private static Object ReadObject(JsonElement value, Reading reading)
        {
            Type type = FindType(value.GetProperty("type").GetString());
            JsonElement name;
            string objectName = value.TryGetProperty("name", out name) ? name.GetString() : type.Name;
            if (type == typeof(GameObject))
            {
                return ReadGameObject(value, objectName, reading);
            }
            var instance = (Object)Serialisation.CreateInstance(type);
            instance.name = objectName;
            reading.created.Add(instance);
            JsonElement fields;
            if (value.TryGetProperty("fields", out fields))
            {
                ReadFields(fields, instance, reading);
            }
            return instance;
        }

        private static GameObject ReadGameObject(JsonElement value, string name, Reading reading)
        {
            var gameObject = new GameObject(name);
            JsonElement property;
            if (value.TryGetProperty("active", out property))
            {
                gameObject.SetActive(property.GetBoolean());
            }
            if (value.TryGetProperty("tag", out property))
            {
                gameObject.tag = property.GetString();
            }
            if (value.TryGetProperty("components", out property))
            {
                foreach (JsonElement componentValue in property.EnumerateArray())
                {
                    Component component = gameObject.AddComponentInstance(FindType(componentValue.GetProperty("type").GetString()));
                    reading.created.Add(component);
                    JsonElement fields;
                    if (componentValue.TryGetProperty("fields", out fields))
                    {
                        ReadFields(fields, component, reading);
                    }
                }
            }
            if (value.TryGetProperty("children", out property))
            {
                foreach (JsonElement childValue in property.EnumerateArray())
                {
                    var child = (GameObject)ReadObject(childValue, reading);
                    child.transform.parentValue = gameObject.transform;
                    gameObject.transform.children.Add(child.transform);
                }
            }
            return gameObject;
        }

        private static bool IsPrefabReference(JsonElement value)
        {
            return value.ValueKind == JsonValueKind.Object && value.TryGetProperty("path", out _);
        }

        private static void ReadFields(JsonElement fields, object target, Reading reading)
        {
            foreach (FieldInfo field in Serialisation.Fields(target.GetType()))
            {
                JsonElement value;
                if (!fields.TryGetProperty(field.Name, out value))
                {
                    continue;
                }
                SetOrRefer(value, field.FieldType, reading, read => field.SetValue(target, read));
            }
        }

        /// <summary>
        /// Sets the value read, or, once the whole file is read, the object a reference names: an
        /// object of the same prefab by its path, or an object of that name and type for "#Name".
        /// </summary>
        private static void SetOrRefer(JsonElement value, Type type, Reading reading, Action<object> set)
        {
            if (IsPrefabReference(value))
            {
                string path = value.GetProperty("path").GetString();
                reading.references.Add(() => set(FindInPrefab(reading.prefab, path, type)));
                return;
            }
            string reference = value.ValueKind == JsonValueKind.String && typeof(Object).IsAssignableFrom(type) ? value.GetString() : null;
            int hash = reference == null ? -1 : reference.IndexOf('#');
            if (hash < 0)
            {
                set(ReadValue(value, type, reading));
                return;
            }
            string file = reference.Substring(0, hash), name = reference.Substring(hash + 1);
            reading.references.Add(() =>
            {
                IEnumerable<object> objects = file.Length == 0 ? reading.created : Load(file, typeof(Object)) != null ? objectsByPath[file] : Enumerable.Empty<object>();
                set(objects.OfType<Object>().FirstOrDefault(found => found.name == name && type.IsInstanceOfType(found)));
            });
        }

        private static object FindInPrefab(Transform prefab, string path, Type type)
        {
            Transform found = prefab;
            foreach (string name in path.Split('/').Where(name => name != "."))
            {
                found = found?.children.Find(child => child.name == name);
            }
            return type == typeof(GameObject) || type == typeof(Object) ? (object)found?.gameObject : found?.GetComponent(type);
        }
    }
}
