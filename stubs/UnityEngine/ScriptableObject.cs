// A stand-in for the engine's scriptable object, not the engine: an object outside any scene that
// gets Awake and OnEnable when created and OnDisable and OnDestroy when destroyed.
using System;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            Host.Send(instance, "Awake");
            Host.Send(instance, "OnEnable");
            return instance;
        }

        // The class is named without its namespace, as in the engine.
        public static ScriptableObject CreateInstance(string className)
        {
            return CreateInstance(AppDomain.CurrentDomain.GetAssemblies().Where(assembly => !assembly.IsDynamic).SelectMany(assembly => assembly.GetExportedTypes())
                .First(type => type.Name == className && typeof(ScriptableObject).IsAssignableFrom(type)));
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
