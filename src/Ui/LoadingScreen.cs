/*
 * A loading screen that loads its UI panel asynchronously through UiManager, then shows or hides
 * it by playing the panel's main transition forward or backward. Create builds an instance and
 * starts the load, and the caller's callbacks learn when the panel is ready. Display and Hide use
 * panelData, so they must wait for that point. When the transition reaches its end, the one-shot
 * visible handlers and a notification fire. When it returns to its start, the hidden handlers
 * fire, and then the canvas is either disabled or the screen is disposed.
 */
using System;
using Lanvivia.AssetManagement;
using Lanvivia.Hierarchy;
using Lanvivia.Logging;
using Lanvivia.NotificationManagement;
using Lanvivia.Helper;
using UnityEngine;
using Lanvivia.UnityWrapper;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Base class to implement unique functionality for different loading screens in the game.
    /// </summary>
    public class LoadingScreen : BaseNotificationObject
    {
        public static readonly string logCategory = "LoadingScreen/LoadingScreen";

        /// <summary>
        /// Bit flags combined with |. Instant jumps straight to the final shown state, and
        /// DisposeWhenHidden disposes the screen once its hide transition finishes.
        /// </summary>
        public enum DisplayFlags
        {
            None = 0,
            Instant = 1,
            DisposeWhenHidden = 2,
        }

        private UiManager uiManager;
        private DisplayFlags displayFlags;
        private UiManager.Panel panel;
        protected UiDataPanelLoadingScreen panelData;
        /// <summary>
        /// Handlers queued by Display and Hide. Each event is cleared after it fires once, so a
        /// handler only covers the next matching transition.
        /// </summary>
        private event Action<LoadingScreen> fullyVisibleEvent;
        private event Action<LoadingScreen> fullyHiddenEvent;

        /// <summary>
        /// The pending panel load. It is non-null only until the load completes, which lets Dispose
        /// cancel a load still in progress.
        /// </summary>
        private IHandle panelLoadHandle;

        public bool Ready
        {
            get
            {
                return panel != null;
            }
        }

        protected void Setup(
            IInitialiser initialiser,
            UiManager manager,
            string screenName,
            IAsynchronousOperation<LoadingScreen> callbacks,
            AssetManager.IHandle parentHandle = null
        )
        {
            base.Setup(initialiser);

            DefaultAsynchronousOperation<UiManager.Panel> panelLoadCallbacks =
                new DefaultAsynchronousOperation<UiManager.Panel>(
                    (UiManager.Panel loadingPanel) =>
                    {
                        // The panel is stored and the handle cleared before the caller is told, so
                        // the caller already sees Ready as true.
                        this.OnMainPanelLoaded(loadingPanel);
                        this.panelLoadHandle = null;

                        callbacks.OnComplete(this);
                    }
                );

            panelLoadCallbacks.cancelAction += callbacks.OnCancel;
            panelLoadCallbacks.exceptionAction += callbacks.OnException;
            panelLoadCallbacks.failedAction += callbacks.OnFailed;

            uiManager = manager;
            name = screenName;

            panelLoadHandle = uiManager.Load(
                screenName,
                panelLoadCallbacks,
                parentHandle
            );
        }

        public override void Dispose()
        {
            // Cancels any load still pending before the panel is closed and the references
            // dropped.
            HandleHelper.CancelAndMakeDefault(ref panelLoadHandle);

            uiManager.Close(this.panel);
            this.panel = null;
            panelData = null;

            base.Dispose();
        }

        private void TransitionInComplete()
        {
            if (fullyVisibleEvent != null)
            {
                fullyVisibleEvent.Invoke(this);
                fullyVisibleEvent = null;
            }

            // Send off the notification.
            this.Trigger(new NotificationOnLoadingScreenFullyVisible(this));
        }

        /// <summary>
        /// Runs when the transition plays back to its start. The flags saved by the last Display
        /// decide whether the screen is kept for reuse or disposed.
        /// </summary>
        private void TransitionOutComplete()
        {
            if (fullyHiddenEvent != null)
            {
                fullyHiddenEvent.Invoke(this);
                fullyHiddenEvent = null;
            }

            this.Trigger(new NotificationOnLoadingScreenFullyHidden(this));

            // We only need to hide the loading screen, not destroy it.
            if ((displayFlags & DisplayFlags.DisposeWhenHidden) == 0)
            {
                // Hide.
                panelData.canvas.disabled.Value = true;
            }
            else
            {
                // Empty the disposal bucket.
                Dispose();
            }
        }

        protected virtual void OnMainPanelLoaded(UiManager.Panel loadingPanel)
        {
            panel = loadingPanel;
            panelData =
                loadingPanel.GetPanelData<UiDataPanelLoadingScreen>(null);
            // The end of playback means fully shown and the start means fully hidden, because
            // Display plays the transition forward and Hide plays it backward.
            panelData.mainLoadingTransition.reachedEndOfPlaybackEvent +=
                TransitionInComplete;
            panelData.mainLoadingTransition.reachedStartOfPlaybackEvent +=
                TransitionOutComplete;
            // The panel starts hidden; Display re-enables the canvas.
            panelData.canvas.disabled.Value = true;
        }

        public virtual void Display(
            DisplayFlags flags = DisplayFlags.None,
            Action<LoadingScreen> onFullyVisible = null
        )
        {
            // Example: with Instant|DisposeWhenHidden, bit 1 is set, so the state is
            // FinalForwardState rather than an animated Forward.
            bool instantState = (flags & DisplayFlags.Instant) != 0;
            UiDataStorageNodeAnimate.State animateState = instantState
                ? UiDataStorageNodeAnimate.State.FinalForwardState
                : UiDataStorageNodeAnimate.State.Forward;
            // Kept so that the later hide transition knows whether to dispose the screen.
            displayFlags = flags;

            fullyVisibleEvent += onFullyVisible;

            panelData.canvas.disabled.Value = false;
            this.Trigger(new NotificationLoadingScreenStart(this));
            panelData.mainLoadingTransition.AnimateState = animateState;
        }

        public virtual void Hide(Action<LoadingScreen> onFullyHidden = null)
        {
            fullyHiddenEvent += onFullyHidden;

            panelData.mainLoadingTransition.AnimateState =
                UiDataStorageNodeAnimate.State.Backward;
        }

        public static TScreen Create<TScreen>(
            IInitialiser initialiser,
            UiManager uiManager,
            string screenName,
            IAsynchronousOperation<LoadingScreen> callbacks,
            AssetManager.IHandle parentHandle = null
        )
            where TScreen : LoadingScreen
        {
            // Instances come from ScriptableObject.CreateInstance, then Setup starts the panel
            // load. The screen is returned before it is Ready.
            TScreen newScreen = ScriptableObject.CreateInstance<TScreen>();
            newScreen.Setup(
                initialiser,
                uiManager,
                screenName,
                callbacks,
                parentHandle
            );
            return newScreen;
        }
    }
}
