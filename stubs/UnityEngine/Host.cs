// A stand-in for what the engine does that has no API of its own, not the engine: it keeps the
// scenes, objects and coroutines, sends the messages found by name, steps frames, loads scenes from
// the builders named for them, and quits. Only the example, the tests and other stand-ins call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>
        /// A power of two, so that time summed over frames stays exact.
        /// </summary>
        public const float DefaultDeltaTime = 1f / 64f;

        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public bool isLoaded = true;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        internal sealed class CoroutineState
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public readonly Coroutine handle = new Coroutine();
            public object waitingOn;
            public int resumeFrame;
            public bool finished;
        }

        private static readonly Dictionary<(Type, string), MethodInfo> messageMethods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Behaviour> engineBehaviours = new List<Behaviour>();
        private static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<(Action action, AsyncOperation operation)> pendingOperations = new List<(Action, AsyncOperation)>();
        private static SceneData dontDestroyOnLoadScene;
        private static SceneData buildingScene;
        private static int nextSceneHandle;
        private static string dataFolder;

        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static readonly List<string> loggedErrors = new List<string>();
        internal static SceneData activeScene;

        /// <summary>
        /// The folder that holds the application paths and the player preferences file.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                if (dataFolder == null)
                {
                    dataFolder = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
                }
                return dataFolder;
            }
            set
            {
                dataFolder = value;
                PlayerPrefs.Unload();
            }
        }

        /// <summary>
        /// The errors and exceptions logged since the last reset.
        /// </summary>
        public static IReadOnlyList<string> LoggedErrors
        {
            get { return loggedErrors; }
        }

        public static bool HasQuit { get; private set; }

        /// <summary>
        /// Names the builder that makes a scene's objects when a scene of that name is loaded.
        /// </summary>
        public static void AddScene(string name, Action builder)
        {
            sceneBuilders[name] = builder;
        }

        /// <summary>
        /// Loads the first scene at once, as the player does when it starts.
        /// </summary>
        public static void Start(string firstSceneName)
        {
            LoadScene(firstSceneName, LoadSceneMode.Single);
        }

        /// <summary>
        /// Destroys every object, running its OnDisable and OnDestroy, and clears the engine's state,
        /// keeping the data folder.
        /// </summary>
        public static void Reset()
        {
            DestroyEverything();
            behaviours.Clear();
            engineBehaviours.Clear();
            coroutines.Clear();
            sceneBuilders.Clear();
            pendingOperations.Clear();
            AssetFiles.Reset();
            iOS.NotificationServices.Reset();
            ResetNetwork();
            TouchScreenKeyboard.current = null;
            ResetInput();
            ResetPointer();
            loadedScenes.Clear();
            loggedErrors.Clear();
            activeScene = null;
            dontDestroyOnLoadScene = null;
            HasQuit = false;
            SceneManager.ClearEvents();
            PlayerPrefs.Unload();
            Time.Reset();
        }

        /// <summary>
        /// Runs one frame: scene and asset loads, Start, FixedUpdate, Update, the engine's own
        /// components (audio), coroutines, LateUpdate, OnGUI, then the destruction of the objects
        /// destroyed during the frame.
        /// </summary>
        public static void Step(float deltaTime = DefaultDeltaTime)
        {
            if (HasQuit)
            {
                throw new InvalidOperationException("The application has quit");
            }
            Time.Advance(deltaTime);

            var operations = pendingOperations.ToArray();
            pendingOperations.Clear();
            foreach (var (action, operation) in operations)
            {
                Guard(action);
                Guard(operation.Complete);
            }

            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    Guard(() => StartIfCoroutine(behaviour, Send(behaviour, "Start")));
                }
            }

            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                SendToStarted("FixedUpdate");
            }
            SendToStarted("Update");
            foreach (Behaviour behaviour in engineBehaviours.ToArray())
            {
                if (behaviour.isActiveAndEnabled)
                {
                    Guard(behaviour.EngineUpdate);
                }
            }
            ResumeCoroutines(false);
            SendToStarted("LateUpdate");
            SendGui();
            ResumeCoroutines(true);
            ProcessDestroys();
        }

        public static void Step(int frames, float deltaTime = DefaultDeltaTime)
        {
            for (int i = 0; i < frames; ++i)
            {
                Step(deltaTime);
            }
        }

        /// <summary>
        /// Sends OnApplicationQuit to every behaviour, saves the player preferences and destroys
        /// every object.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.awoken)
                {
                    Guard(() => Send(behaviour, "OnApplicationQuit"));
                }
            }
            PlayerPrefs.Save();
            DestroyEverything();
            HasQuit = true;
        }

        /// <summary>
        /// Types into the open on-screen keyboard, replacing its text.
        /// </summary>
        public static void TypeOnKeyboard(string text)
        {
            TouchScreenKeyboard.current.text = text;
        }

        /// <summary>
        /// Closes the open on-screen keyboard, done or cancelled; a cancelled keyboard is done too.
        /// </summary>
        public static void CloseKeyboard(bool done)
        {
            TouchScreenKeyboard.current.done = true;
            TouchScreenKeyboard.current.wasCanceled = !done;
            TouchScreenKeyboard.current = null;
        }

        /// <summary>
        /// Calls the method with the argument on every live behaviour that has it, as an outside
        /// library's answer arrives by message.
        /// </summary>
        public static void Broadcast(string methodName, object argument)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { argument.GetType() }, null);
                if (behaviour.awoken && method != null)
                {
                    method.Invoke(behaviour, new[] { argument });
                }
            }
        }

        #region Messages

        private static MethodInfo FindMessage(Type type, string message)
        {
            MethodInfo method;
            if (!messageMethods.TryGetValue((type, message), out method))
            {
                for (Type current = type; method == null && current != null && current != typeof(MonoBehaviour) && current != typeof(ScriptableObject); current = current.BaseType)
                {
                    method = current.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messageMethods[(type, message)] = method;
            }
            return method;
        }

        /// <summary>
        /// Calls the message by name, public or not, and throws what it throws.
        /// </summary>
        internal static object Send(Object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                {
                    Guard(() => Send(behaviour, message));
                }
            }
        }

        private static void StartIfCoroutine(MonoBehaviour behaviour, object result)
        {
            if (result is IEnumerator routine)
            {
                StartCoroutine(behaviour, routine);
            }
        }

        #endregion

        #region Objects

        internal static void Attach(GameObject gameObject)
        {
            if (creatingAsset > 0)
            {
                gameObject.isAsset = true;
                return;
            }
            SceneData scene = buildingScene ?? ActiveScene;
            gameObject.sceneData = scene;
            scene.roots.Add(gameObject);
        }

        internal static int creatingAsset;

        internal static SceneData ActiveScene
        {
            get
            {
                if (activeScene == null)
                {
                    activeScene = AddLoadedScene("Untitled");
                }
                return activeScene;
            }
        }

        internal static SceneData AddLoadedScene(string name)
        {
            var scene = new SceneData { handle = ++nextSceneHandle, name = name };
            loadedScenes.Add(scene);
            return scene;
        }

        private static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviours.Add(behaviour);
            }
            else if (component is Behaviour engineBehaviour)
            {
                engineBehaviours.Add(engineBehaviour);
            }
        }

        internal static void OnComponentAdded(Component component)
        {
            Register(component);
            if (buildingScene == null && component.gameObject.activeInHierarchy)
            {
                Awaken(component);
            }
        }

        private static void Awaken(Component component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                // Awake and OnEnable are sent here without a guard, so an exception from either
                // reaches whoever added the component, activated the object or loaded the scene,
                // and the steps after it do not run; Unity logs such an exception and goes on.
                Send(component, "Awake");
            }
            if (component is Behaviour behaviour && behaviour.enabled && !component.isDestroyed)
            {
                Send(component, "OnEnable");
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            if (behaviour.awoken && behaviour.gameObject.activeInHierarchy)
            {
                Send(behaviour, behaviour.enabled ? "OnEnable" : "OnDisable");
            }
        }

        private static List<GameObject> Subtree(GameObject gameObject)
        {
            var result = new List<GameObject> { gameObject };
            for (int i = 0; i < result.Count; ++i)
            {
                foreach (Transform child in result[i].transform.children)
                {
                    result.Add(child.gameObject);
                }
            }
            return result;
        }

        /// <summary>
        /// Makes a change that can alter which objects are active in the hierarchy, then sends
        /// Awake and OnEnable to the objects it activated and OnDisable to the ones it deactivated.
        /// </summary>
        internal static void ChangeActivation(GameObject gameObject, Action change)
        {
            if (buildingScene != null)
            {
                change();
                return;
            }
            List<GameObject> objects = Subtree(gameObject);
            bool[] before = objects.Select(current => current.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < objects.Count; ++i)
            {
                bool after = objects[i].activeInHierarchy;
                if (after && !before[i])
                {
                    foreach (Component component in objects[i].components.ToArray())
                    {
                        Awaken(component);
                    }
                }
                else if (before[i] && !after)
                {
                    Deactivate(objects[i]);
                }
            }
        }

        internal static void PlaceClone(GameObject copy, IEnumerable<GameObject> objects, Transform parent)
        {
            foreach (GameObject gameObject in objects)
            {
                gameObject.isAsset = false;
                gameObject.components.ForEach(Register);
            }
            if (parent == null)
            {
                Attach(copy);
            }
            else
            {
                copy.transform.parentValue = parent;
                parent.children.Add(copy.transform);
            }
        }

        internal static void ActivateTree(GameObject gameObject)
        {
            foreach (GameObject current in Subtree(gameObject))
            {
                if (current.activeInHierarchy)
                {
                    foreach (Component component in current.components.ToArray())
                    {
                        Awaken(component);
                    }
                }
            }
        }

        private static void Deactivate(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is Behaviour behaviour && behaviour.enabled && behaviour.awoken)
                {
                    // OnDisable is sent here without a guard as well, so an exception from it
                    // stops the deactivation and the destruction that called it, where Unity would
                    // log it and carry on.
                    Send(component, "OnDisable");
                }
            }
            coroutines.RemoveAll(coroutine => coroutine.owner.gameObject == gameObject && Finish(coroutine));
        }

        internal static void Reparent(Transform transform, Transform parent)
        {
            if (parent == transform.parentValue)
            {
                return;
            }
            for (Transform current = parent; current != null; current = current.parentValue)
            {
                if (current == transform)
                {
                    throw new InvalidOperationException("A transform cannot be parented under itself");
                }
            }
            GameObject gameObject = transform.gameObject;
            ChangeActivation(gameObject, () =>
            {
                SceneData scene = transform.root.gameObject.sceneData;
                if (transform.parentValue == null)
                {
                    scene?.roots.Remove(gameObject);
                }
                else
                {
                    transform.parentValue.children.Remove(transform);
                }
                transform.parentValue = parent;
                if (parent == null)
                {
                    gameObject.sceneData = scene;
                    scene?.roots.Add(gameObject);
                }
                else
                {
                    gameObject.sceneData = null;
                    parent.children.Add(transform);
                }
            });
        }

        internal static void MoveRoot(GameObject gameObject, SceneData scene)
        {
            ChangeActivation(gameObject, () =>
            {
                gameObject.sceneData?.roots.Remove(gameObject);
                gameObject.sceneData = scene;
                scene.roots.Add(gameObject);
            });
        }

        internal static void MoveToDontDestroyOnLoad(GameObject gameObject)
        {
            if (dontDestroyOnLoadScene == null)
            {
                dontDestroyOnLoadScene = new SceneData { handle = ++nextSceneHandle, name = "DontDestroyOnLoad" };
            }
            MoveRoot(gameObject, dontDestroyOnLoadScene);
        }

        internal static void ScheduleDestroy(Object value)
        {
            if (!(value is null) && !value.isDestroyed && !pendingDestroys.Contains(value))
            {
                pendingDestroys.Add(value);
            }
        }

        /// <summary>
        /// The game object or component with this instance id that is not destroyed and sits in a
        /// loaded scene or among the objects kept on load, or null. The network reader uses it.
        /// </summary>
        internal static Object FindLiveObject(int instanceId)
        {
            foreach (SceneData scene in AllScenes())
            {
                foreach (GameObject root in scene.roots)
                {
                    foreach (GameObject current in Subtree(root))
                    {
                        if (current.GetInstanceID() == instanceId)
                        {
                            return current.isDestroyed ? null : current;
                        }
                        foreach (Component component in current.components)
                        {
                            if (component.GetInstanceID() == instanceId)
                            {
                                return component.isDestroyed ? null : component;
                            }
                        }
                    }
                }
            }
            return null;
        }

        private static void ProcessDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                Object value = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                Guard(() => DestroyNow(value));
            }
        }

        private static void DestroyNow(Object value)
        {
            if (value.isDestroyed)
            {
                return;
            }
            if (value is GameObject gameObject)
            {
                List<GameObject> objects = Subtree(gameObject);
                foreach (GameObject current in objects)
                {
                    if (current.activeInHierarchy)
                    {
                        Deactivate(current);
                    }
                }
                foreach (GameObject current in objects)
                {
                    foreach (Component component in current.components.ToArray())
                    {
                        DestroyComponent(component, false);
                    }
                    current.isDestroyed = true;
                }
                Transform transform = gameObject.transform;
                if (transform.parentValue != null)
                {
                    transform.parentValue.children.Remove(transform);
                }
                gameObject.sceneData?.roots.Remove(gameObject);
            }
            else if (value is Transform)
            {
                throw new InvalidOperationException("A transform cannot be destroyed; destroy its game object");
            }
            else if (value is Component component)
            {
                DestroyComponent(component, true);
                component.gameObject.components.Remove(component);
            }
            else
            {
                value.isDestroyed = true;
                Send(value, "OnDisable");
                Send(value, "OnDestroy");
            }
        }

        private static void DestroyComponent(Component component, bool disable)
        {
            if (component.isDestroyed)
            {
                return;
            }
            if (disable && component is Behaviour behaviour && behaviour.enabled && behaviour.awoken && component.gameObject.activeInHierarchy)
            {
                Guard(() => Send(component, "OnDisable"));
            }
            if (component.awoken)
            {
                Guard(() => Send(component, "OnDestroy"));
            }
            component.isDestroyed = true;
            if (component is Behaviour engineBehaviour)
            {
                engineBehaviours.Remove(engineBehaviour);
            }
            if (component is MonoBehaviour monoBehaviour)
            {
                behaviours.Remove(monoBehaviour);
                coroutines.RemoveAll(coroutine => coroutine.owner == monoBehaviour && Finish(coroutine));
            }
        }

        /// <summary>
        /// The loaded scenes and the scene of the objects kept on load.
        /// </summary>
        private static SceneData[] AllScenes()
        {
            return dontDestroyOnLoadScene == null ? loadedScenes.ToArray() : loadedScenes.Append(dontDestroyOnLoadScene).ToArray();
        }

        private static void DestroyEverything()
        {
            foreach (SceneData scene in AllScenes())
            {
                DestroyRoots(scene);
            }
            ProcessDestroys();
        }

        private static void DestroyRoots(SceneData scene)
        {
            foreach (GameObject root in scene.roots.ToArray())
            {
                ScheduleDestroy(root);
            }
        }

        #endregion

        #region Scenes

        internal static void QueueOperation(Action action, AsyncOperation operation)
        {
            pendingOperations.Add((action, operation));
        }

        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData scene in loadedScenes.ToArray())
                {
                    UnloadScene(scene);
                }
            }
            SceneData loaded = AddLoadedScene(name);
            if (mode == LoadSceneMode.Single)
            {
                activeScene = loaded;
            }

            Action builder;
            // A name with no builder still makes an empty loaded scene and raises the loaded
            // event, and in single mode the scenes before it are already unloaded; Unity logs an
            // error for a scene it cannot find and leaves the loaded scenes as they were.
            if (sceneBuilders.TryGetValue(name, out builder))
            {
                buildingScene = loaded;
                try
                {
                    builder();
                }
                finally
                {
                    buildingScene = null;
                }
                foreach (GameObject root in loaded.roots.ToArray())
                {
                    ActivateTree(root);
                }
            }
            SceneManager.RaiseSceneLoaded(new Scene(loaded), mode);
        }

        internal static void UnloadScene(SceneData scene)
        {
            DestroyRoots(scene);
            ProcessDestroys();
            scene.isLoaded = false;
            loadedScenes.Remove(scene);
            if (activeScene == scene)
            {
                activeScene = loadedScenes.FirstOrDefault();
            }
            SceneManager.RaiseSceneUnloaded(new Scene(scene));
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var state = new CoroutineState { owner = owner };
            state.handle.state = state;
            state.stack.Push(routine);
            coroutines.Add(state);
            Advance(state);
            return state.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<CoroutineState, bool> match)
        {
            coroutines.RemoveAll(coroutine => coroutine.owner == owner && match(coroutine) && Finish(coroutine));
        }

        private static bool Finish(CoroutineState state)
        {
            state.finished = true;
            state.stack.Clear();
            return true;
        }

        /// <summary>
        /// Runs the coroutine up to its next wait. A nested enumerator runs at once in the same frame.
        /// </summary>
        private static void Advance(CoroutineState state)
        {
            state.waitingOn = null;
            while (state.stack.Count > 0 && !state.finished)
            {
                IEnumerator current = state.stack.Peek();
                bool moved;
                try
                {
                    moved = current.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    break;
                }
                if (!moved)
                {
                    if (state.stack.Count > 0)
                    {
                        state.stack.Pop();
                    }
                    continue;
                }
                object yielded = current.Current;
                if (yielded is IEnumerator nested)
                {
                    state.stack.Push(nested);
                    continue;
                }
                state.waitingOn = yielded;
                state.resumeFrame = Time.frameCount + 1;
                return;
            }
            Finish(state);
            coroutines.Remove(state);
        }

        private static bool IsReady(CoroutineState state, bool endOfFrame)
        {
            switch (state.waitingOn)
            {
            case WaitForEndOfFrame _:
                return endOfFrame;
            case Coroutine other:
                return !endOfFrame && other.state.finished;
            case AsyncOperation operation:
                return !endOfFrame && operation.isDone;
            default:
                // Every yielded value not matched above waits one frame here, whatever its kind,
                // so a WaitForSeconds or WaitForFixedUpdate that is not an enumerator resumes on
                // the next frame's coroutine pass, unlike Unity, which holds the first for its
                // seconds and resumes the second after the fixed update.
                return !endOfFrame && Time.frameCount >= state.resumeFrame;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (CoroutineState state in coroutines.ToArray())
            {
                if (!state.finished && IsReady(state, endOfFrame))
                {
                    Advance(state);
                }
            }
        }

        #endregion
    }
}
