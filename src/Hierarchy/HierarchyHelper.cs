/*
 * Creates, parents, instantiates and destroys Unity objects. Loose objects go under a root named
 * "Game Objects" in the active scene, which is found among that scene's roots or created on
 * demand, while GetChildOfLanviviaRoot keeps single components under a persistent "Lanvivia" root.
 * Each Instantiate overload clones a prefab, places it, runs the optional onPostInstantiation
 * callback, then calls Setup on every BaseNotificationBehaviour in the clone, inactive ones
 * included. The proxy overloads first try, by reflection, a Setup or Shutdown that takes the proxy
 * and fall back to the plain one.
 */
using System;

using Lanvivia.Helper;
using Lanvivia.Pattern;
using Lanvivia.UnityWrapper;

using UnityEngine;
using UnityEngine.SceneManagement;

using Object = UnityEngine.Object;

namespace Lanvivia.Hierarchy
{
	public static class HierarchyHelper
	{
		#region Root GameObject

		private const string gameObjectsName = "Game Objects";

		/// <summary>
		/// Checks only the scene's root objects, by exact name, and returns the first match.
		/// </summary>
		private static bool TryGetRootGameObject(Scene scene, string name, out GameObject gameObject)
		{
			var roots = scene.GetRootGameObjects();

			foreach(var root in roots)
			{
				var currentName = root.name;

				if (currentName == name)
				{
					gameObject = root;
					return true;
				}
			}

			gameObject = null;
			return false;
		}

		/// <summary>
		/// Nothing is cached, so each call searches the roots again. new GameObject places the
		/// object in the active scene, which is the scene the only caller passes.
		/// </summary>
		private static GameObject AcquireRootGameObject(Scene scene, string name)
		{
			GameObject gameObject;
			var result = TryGetRootGameObject(scene, name, out gameObject);

			if (result)
			{
				return gameObject;
			}

			return new GameObject(name);
		}

		private static Transform AcquireRootTransformInCurrentScene(string name)
		{
			var activeScene = SceneManager.GetActiveScene();
			var gameObject = AcquireRootGameObject(activeScene, name);

			return gameObject.transform;
		}


		#endregion Root GameObject

		/// <summary>
		/// Reuses LanviviaRoot.Instance when it is set; otherwise creates a "Lanvivia" object with
		/// that component and marks it DontDestroyOnLoad so that it survives scene loads.
		/// </summary>
		public static LanviviaRoot neonPlayRoot
		{
			get
			{
				var root = LanviviaRoot.Instance;

				if (root == null)
				{
					var gameObject = new GameObject("Lanvivia");
					root = gameObject.AddComponent<LanviviaRoot>();

					Object.DontDestroyOnLoad(gameObject);
				}

				return root;
			}
		}

		/// <summary>
		/// GetComponentInChildren also checks the root itself and, without includeInactive,
		/// searches only active objects. When nothing is found, a new child named after the type is
		/// created, so asking for a class Foo yields a child called "Foo".
		/// </summary>
		public static TComponent GetChildOfLanviviaRoot<TComponent>() where TComponent : Component
		{
			var root = neonPlayRoot.transform;
			var component = root.GetComponentInChildren<TComponent>();

			if (component == null)
			{
				var type = typeof(TComponent);
				var name = type.Name;

				return CreateGameObjectWithComponent<TComponent>(name, root);
			}

			return component;
		}

		public static GameObject CreateGameObject(string name)
		{
			var gameObjectsRoot = AcquireRootTransformInCurrentScene(gameObjectsName);
			return CreateGameObject(name, gameObjectsRoot);
		}

		/// <summary>
		/// Position and rotation are world values. Assigning Transform.parent afterwards keeps the
		/// world pose, so the object stays where it was put under its new parent.
		/// </summary>
		public static GameObject CreateGameObject(
			string name,
			Vector3 position,
			Quaternion rotation)
		{
			var gameObject = new GameObject(name);

			var transform = gameObject.transform;
			transform.position = position;
			transform.rotation = rotation;
			transform.parent = AcquireRootTransformInCurrentScene(gameObjectsName);

			return gameObject;
		}

		public static GameObject CreateGameObject(string name, Transform parent)
		{
			var gameObject = new GameObject(name);

			var transform = gameObject.transform;
			transform.parent = parent;

			return gameObject;
		}

		public static GameObject CreateGameObject(
			string name,
			Vector3 position,
			Quaternion rotation,
			Transform parent)
		{
			var gameObject = new GameObject(name);

			var transform = gameObject.transform;
			transform.position = position;
			transform.rotation = rotation;
			transform.parent = parent;

			return gameObject;
		}

		/// <summary>
		/// Here the object is parented before AddComponent, so the component's Awake already sees
		/// the "Game Objects" parent. The overloads below add the component first, while the object
		/// is still at the origin and has no parent.
		/// </summary>
		public static TComponent CreateGameObjectWithComponent<TComponent>(string name) where TComponent : Component
		{
			var gameObject = CreateGameObject(name);
			return gameObject.AddComponent<TComponent>();
		}

		public static TComponent CreateGameObjectWithComponent<TComponent>(
			string name,
			Vector3 position,
			Quaternion rotation) where TComponent : Component
		{
			var gameObject = new GameObject(name);

			var component = gameObject.AddComponent<TComponent>();

			var transform = gameObject.transform;
			transform.position = position;
			transform.rotation = rotation;
			transform.parent = AcquireRootTransformInCurrentScene(gameObjectsName);

			return component;
		}

		public static TComponent CreateGameObjectWithComponent<TComponent>(
			string name,
			Transform parent) where TComponent : Component
		{
			var gameObject = new GameObject(name);

			var component = gameObject.AddComponent<TComponent>();

			var transform = gameObject.transform;
			transform.parent = parent;

			return component;
		}

		public static TComponent CreateGameObjectWithComponent<TComponent>(
			string name,
			Vector3 position,
			Quaternion rotation,
			Transform parent) where TComponent : Component
		{
			var gameObject = new GameObject(name);

			var component = gameObject.AddComponent<TComponent>();

			var transform = gameObject.transform;
			transform.position = position;
			transform.rotation = rotation;
			transform.parent = parent;

			return component;
		}

		/// <summary>
		/// Unity's overloaded == treats destroyed objects as null, so these calls skip both null
		/// and already destroyed targets. Object.Destroy is deferred until after the current
		/// update.
		/// </summary>
		public static void Destroy(GameObject gameObject)
		{
			if (gameObject != null)
			{
				Object.Destroy(gameObject);
			}
		}

		public static void Destroy(Component component)
		{
			if (component != null)
			{
				Object.Destroy(component);
			}
		}

		public static void Destroy(Material material)
		{
			if (material != null)
			{
				Object.Destroy(material);
			}
		}

		#region Instantiation

		#region Generic

		/// <summary>
		/// The callback runs before any Setup, so changes it makes to the hierarchy are seen by the
		/// Setup calls. GetComponentsInChildren(true) includes the object itself and its inactive
		/// descendants.
		/// </summary>
		private static void SetupBehaviours(
			IInitialiser initialiser,
			Transform transform,
			Action<Transform> onPostInstantiation)
		{
			if (onPostInstantiation != null)
			{
				onPostInstantiation(transform);
			}

			var behaviours = transform.GetComponentsInChildren<BaseNotificationBehaviour>(true);

			foreach (var behaviour in behaviours)
			{
				behaviour.Setup(initialiser);
			}
		}

		/// <summary>
		/// The clone is parented after instantiation, so the prefab's pose is kept as world values.
		/// </summary>
		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			Action<Transform> onPostInstantiation = null)
		{
			var root = AcquireRootTransformInCurrentScene(gameObjectsName);
			var gameObject = Object.Instantiate(prefab);

			var transform = gameObject.transform;
			transform.parent = root;

			SetupBehaviours(initialiser, transform, onPostInstantiation);

			return gameObject;
		}

		/// <summary>
		/// Object.Instantiate with a parent treats the prefab's transform as local to that parent.
		/// </summary>
		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			Transform parent,
			Action<Transform> onPostInstantiation = null)
		{
			var gameObject = Object.Instantiate(prefab, parent);
			var transform = gameObject.transform;

			SetupBehaviours(initialiser, transform, onPostInstantiation);

			return gameObject;
		}

		/// <summary>
		/// Creation and placement are left to the locator's InstantiateChild.
		/// </summary>
		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			IComponentLocator parent,
			Action<Transform> onPostInstantiation = null)
		{
			var gameObject = parent.InstantiateChild(prefab);
			var transform = gameObject.transform;

			SetupBehaviours(initialiser, transform, onPostInstantiation);

			return gameObject;
		}

		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			Action<Transform> onPostInstantiation = null)
		{
			var root = AcquireRootTransformInCurrentScene(gameObjectsName);
			var gameObject = Object.Instantiate(prefab, position, rotation);

			var transform = gameObject.transform;
			transform.parent = root;

			SetupBehaviours(initialiser, transform, onPostInstantiation);

			return gameObject;
		}

		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			Transform parent,
			Action<Transform> onPostInstantiation = null)
		{
			var gameObject = Object.Instantiate(prefab, position, rotation);

			var transform = gameObject.transform;
			transform.parent = parent;

			SetupBehaviours(initialiser, transform, onPostInstantiation);

			return gameObject;
		}

		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			IComponentLocator parent,
			Action<Transform> onPostInstantiation = null)
		{
			var gameObject = parent.InstantiateChild(prefab, position, rotation);
			var transform = gameObject.transform;

			SetupBehaviours(initialiser, transform, onPostInstantiation);

			return gameObject;
		}

		/// <summary>
		/// Instantiating a component clones its whole GameObject and returns the matching component
		/// on the clone, whose transform is then parented.
		/// </summary>
		public static TComponent Instantiate<TComponent>(
			IInitialiser initialiser,
			TComponent prefab,
			Action<Transform> onPostInstantiation = null) where TComponent : Component
		{
			var root = AcquireRootTransformInCurrentScene(gameObjectsName);
			var component = Object.Instantiate(prefab);

			var transform = component.transform;
			transform.parent = root;

			SetupBehaviours(initialiser, transform, onPostInstantiation);

			return component;
		}

		#endregion Generic

		#region Proxy

		/// <summary>
		/// Each behaviour is first offered Setup(initialiser, proxy) through
		/// TypeHelper.InvokeMethod, matched by the runtime types of both arguments. When no such
		/// method exists, the MissingMethodException leads to the plain Setup(initialiser). An
		/// exception thrown inside a Setup that was found arrives as TargetInvocationException,
		/// which is not caught here and ends the loop.
		/// </summary>
		public static void SetupBehaviours<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			Transform transform,
			Action<Transform> onPostInstantiation) where TProxy : IProxy
		{
			if (onPostInstantiation != null)
			{
				onPostInstantiation(transform);
			}

			var behaviours = transform.GetComponentsInChildren<BaseNotificationBehaviour>(true);

			foreach (var behaviour in behaviours)
			{
				try
				{
					// Boxing into object[] makes the reflective lookup match the proxy's runtime
					// type rather than TProxy.
					object[] arguments = new object[2] { initialiser, proxy };
					TypeHelper.InvokeMethod(behaviour, "Setup", arguments);
				}
				catch (MissingMethodException)
				{
					behaviour.Setup(initialiser);
				}
			}
		}

		/// <summary>
		/// Mirrors the proxy Setup: Shutdown(proxy) is tried first, the parameterless Shutdown is
		/// the fallback, and inactive descendants are included.
		/// </summary>
		public static void ShutdownBehaviours<TProxy>(Transform transform, TProxy proxy) where TProxy : IProxy
		{
			var behaviours = transform.GetComponentsInChildren<BaseNotificationBehaviour>(true);

			foreach (var behaviour in behaviours)
			{
				try
				{
					object[] arguments = new object[] { proxy };
					TypeHelper.InvokeMethod(behaviour, "Shutdown", arguments);
				}
				catch (MissingMethodException)
				{
					behaviour.Shutdown();
				}
			}
		}

		/// <summary>
		/// Placement and parenting match the Generic overloads; only the proxy-aware
		/// SetupBehaviours differs.
		/// </summary>
		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			Action<Transform> onPostInstantiation = null) where TProxy : IProxy
		{
			var root = AcquireRootTransformInCurrentScene(gameObjectsName);
			var gameObject = Object.Instantiate(prefab);

			var transform = gameObject.transform;
			transform.parent = root;

			SetupBehaviours<TProxy>(initialiser, proxy, transform, onPostInstantiation);

			return gameObject;
		}

		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			Transform parent,
			Action<Transform> onPostInstantiation = null) where TProxy : IProxy
		{
			var gameObject = Object.Instantiate(prefab, parent);
			var transform = gameObject.transform;

			SetupBehaviours<TProxy>(initialiser, proxy, transform, onPostInstantiation);

			return gameObject;
		}

		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			IComponentLocator parent,
			Action<Transform> onPostInstantiation = null) where TProxy : IProxy
		{
			var gameObject = parent.InstantiateChild(prefab);
			var transform = gameObject.transform;

			SetupBehaviours<TProxy>(initialiser, proxy, transform, onPostInstantiation);

			return gameObject;
		}

		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			Action<Transform> onPostInstantiation = null) where TProxy : IProxy
		{
			var root = AcquireRootTransformInCurrentScene(gameObjectsName);
			var gameObject = Object.Instantiate(prefab, position, rotation);

			var transform = gameObject.transform;
			transform.parent = root;

			SetupBehaviours<TProxy>(initialiser, proxy, transform, onPostInstantiation);

			return gameObject;
		}

		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			Transform parent,
			Action<Transform> onPostInstantiation = null) where TProxy : IProxy
		{
			var gameObject = Object.Instantiate(prefab, position, rotation);

			var transform = gameObject.transform;
			transform.parent = parent;

			SetupBehaviours<TProxy>(initialiser, proxy, transform, onPostInstantiation);

			return gameObject;
		}

		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			IComponentLocator parent,
			Action<Transform> onPostInstantiation = null) where TProxy : IProxy
		{
			var gameObject = parent.InstantiateChild(prefab, position, rotation);
			var transform = gameObject.transform;

			SetupBehaviours<TProxy>(initialiser, proxy, transform, onPostInstantiation);

			return gameObject;
		}

		/// <summary>
		/// Clones the component's whole GameObject, as the Generic component overload does.
		/// </summary>
		public static TComponent Instantiate<TProxy, TComponent>(
			IInitialiser initialiser,
			TProxy proxy,
			TComponent prefab,
			Action<Transform> onPostInstantiation = null)
			where TProxy : IProxy
			where TComponent : Component
		{
			var root = AcquireRootTransformInCurrentScene(gameObjectsName);
			var component = Object.Instantiate(prefab);

			var transform = component.transform;
			transform.parent = root;

			SetupBehaviours<TProxy>(initialiser, proxy, transform, onPostInstantiation);

			return component;
		}

		#endregion Proxy
		#endregion Instantiation
	}
}
