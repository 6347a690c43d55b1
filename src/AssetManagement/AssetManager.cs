using System;
using Lanvivia.Collections.Generic;
using Lanvivia.Error;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Lanvivia.AssetManagement
{
    /// <summary>
    /// Loads assets and asset scenes by name and keeps the loaded assets in its cache. Loads can be
    /// gathered under a group handle, which completes once every load under it has ended; a group
    /// waits one update before it can complete, so loads can still be added to it meanwhile.
    /// </summary>
    public class AssetManager : Manager, IAssetCacheQuerying
    {
        public static readonly string LogCategory = typeof(AssetManager).FullName;

        /// <summary>
        /// A load in progress, or a group of loads. Cancelling a group cancels every load under it.
        /// </summary>
        public interface IHandle : Lanvivia.IHandle
        {
        }

        private class Handle : IHandle
        {
            private readonly Handle parent;
            private readonly List<Handle> children = new List<Handle>();
            private readonly Action onCancel;
            private Action onComplete;
            private bool isClosed;

            public bool hasEnded { get; private set; }

            public Handle(IHandle parent, Action onCancel)
            {
                this.parent = (Handle)parent;
                this.onCancel = onCancel;

                if (this.parent != null)
                    this.parent.children.Add(this);
            }

            /// <summary>
            /// Runs the outcome unless the handle has ended, then tells the group above it.
            /// </summary>
            public void End(Action outcome)
            {
                if (hasEnded)
                    return;

                hasEnded = true;
                outcome();

                if (parent != null)
                    parent.CompleteGroupIfDone();
            }

            /// <summary>
            /// From now on the group completes, running onComplete, once its loads have ended.
            /// </summary>
            public void Close(Action onComplete)
            {
                this.onComplete = onComplete;
                isClosed = true;
                CompleteGroupIfDone();
            }

            private void CompleteGroupIfDone()
            {
                if (isClosed && children.TrueForAll(child => child.hasEnded))
                    End(onComplete);
            }

            public bool Cancel()
            {
                if (hasEnded)
                    return false;

                foreach (Handle child in children.ToArray())
                    child.Cancel();

                End(onCancel);
                return true;
            }
        }

        private readonly Dictionary<string, Object> assetsByName = new Dictionary<string, Object>();
        private SceneManager sceneManager;

        protected override void OnRegister()
        {
            base.OnRegister();

            sceneManager = Initialiser.AcquireManager<SceneManager>();
        }

        /// <summary>
        /// The cached asset, loaded now if it has not been loaded yet; null when there is none.
        /// </summary>
        public TAsset GetAsset<TAsset>(string assetName) where TAsset : Object
        {
            Object asset;
            if (!assetsByName.TryGetValue(assetName, out asset))
            {
                asset = Resources.Load<TAsset>(assetName);

                if (asset != null)
                    assetsByName.Add(assetName, asset);
            }

            return asset as TAsset;
        }

        /// <summary>
        /// Loads on a later frame and caches the asset; an unknown name reaches the operation's
        /// failure.
        /// </summary>
        public IHandle LoadAsset<TAsset>(string assetName, IAsynchronousOperation<TAsset> operation, IHandle parentHandle = null) where TAsset : Object
        {
            var handle = new Handle(parentHandle, operation.OnCancel);

            ResourceRequest request = Resources.LoadAsync<TAsset>(assetName);
            request.completed += _ => handle.End(() =>
            {
                if (request.asset == null)
                {
                    operation.OnFailed(new LogError(LogCategory, "No asset named " + assetName));
                }
                else
                {
                    assetsByName[assetName] = request.asset;
                    operation.OnComplete((TAsset)request.asset);
                }
            });

            return handle;
        }

        /// <summary>
        /// Loads the asset, then completes with a copy of it placed in the scene under the given
        /// parent.
        /// </summary>
        public IHandle CloneAsset<TAsset>(string assetName, IAsynchronousOperation<TAsset> operation, IHandle parentHandle, Transform parent, bool instantiateInWorldSpace) where TAsset : Object
        {
            var loadOperation = new DefaultAsynchronousOperation<TAsset>(asset => operation.OnComplete(Object.Instantiate(asset, parent, instantiateInWorldSpace)));
            loadOperation.failedAction += operation.OnFailed;
            loadOperation.exceptionAction += operation.OnException;
            loadOperation.cancelAction += operation.OnCancel;

            return LoadAsset(assetName, loadOperation, parentHandle);
        }

        /// <summary>
        /// A group handle: the operation completes, then the completion action runs, once every
        /// load added under it has ended.
        /// </summary>
        public IHandle CreateAssetLoadGroup(IAsynchronousOperation operation, IHandle parentHandle, Action completionAction)
        {
            var group = new Handle(parentHandle, operation.OnCancel);

            GetAsynchronousExecutors().DeferExecution(() => group.Close(() =>
            {
                operation.OnComplete();
                if (completionAction != null)
                    completionAction();
            }));

            return group;
        }

        /// <summary>
        /// Loads the scene additively through the scene manager and returns a group holding the
        /// load: the operation completes with the scene, and the completion action runs once every
        /// load added under the group has ended too.
        /// </summary>
        public IHandle LoadAssetScene(string sceneName, IAsynchronousOperation<SceneManager.IScene> operation, IHandle parentHandle, Action completionAction)
        {
            var group = new Handle(parentHandle, operation.OnCancel);
            var sceneLoad = new Handle(group, () => { });

            var sceneOperation = new DefaultAsynchronousOperation<SceneManager.IScene>(scene => sceneLoad.End(() => operation.OnComplete(scene)));
            sceneManager.LoadScene(sceneName, LoadSceneMode.Additive, sceneOperation);

            GetAsynchronousExecutors().DeferExecution(() => group.Close(() =>
            {
                if (completionAction != null)
                    completionAction();
            }));

            return group;
        }
    }
}
