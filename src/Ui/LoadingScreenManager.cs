/*
 * An abstract manager that owns a default loading screen and tracks which screen is currently
 * shown. Initialise creates the default screen once and, by default, shows it as soon as its panel
 * loads. Show hides any current screen before displaying the new one, and Hide clears the current
 * screen once its hide transition completes. Subclasses supply the scene name and the UiManager.
 * The UiManager is fetched when the manager registers and must be set before Initialise runs.
 */
using System;
using Lanvivia.Logging;
using Lanvivia.UnityWrapper;
using UnityEngine;

namespace Lanvivia.Ui
{
    public abstract class LoadingScreenManager : Lanvivia.Manager
    {
        public static readonly string logCategory =
            "LoadingScreen/LoadingScreenManager";

        protected LoadingScreen defaultScreen;
        /// <summary>
        /// The screen most recently shown. It is null when nothing has been shown or after that
        /// screen's hide has completed.
        /// </summary>
        LoadingScreen currentScreen;

        private UiManager uiManager;

        protected abstract string LoadingScreenSceneName
        {
            get;
        }

        protected LoadingScreenManager() : base()
        {
        }

        protected abstract UiManager AcquireUiManager();

        protected UiManager UiManager
        {
            get
            {
                return uiManager;
            }
            set
            {
                uiManager = value;
            }
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            this.UiManager = AcquireUiManager();
        }

        /// <summary>
        /// Called from the load callback, so with displayWhenLoaded set the screen appears as soon
        /// as it is ready, without a separate Display call.
        /// </summary>
        protected void OnDefaultScreenLoadComplete(
            LoadingScreen loadingScreen,
            bool displayWhenLoaded
        )
        {
            if (displayWhenLoaded)
            {
                Show(loadingScreen);
            }
        }

        /// <summary>
        /// A second call throws even while the first load is still pending, because defaultScreen
        /// is assigned when the screen is created, not when its load completes.
        /// </summary>
        public virtual void Initialise(bool displayWhenLoaded = true)
        {
            if (defaultScreen == null)
            {
                IAsynchronousOperation<LoadingScreen> loadingScreenLoadCallbacks =
                    new DefaultAsynchronousOperation<LoadingScreen>(
                        (LoadingScreen loadingScreen) =>
                        {
                            OnDefaultScreenLoadComplete(
                                loadingScreen,
                                displayWhenLoaded
                            );
                        }
                    );

                defaultScreen = LoadingScreen.Create<LoadingScreen>(
                    Initialiser,
                    this.UiManager,
                    LoadingScreenSceneName,
                    loadingScreenLoadCallbacks
                );
            }
            else
            {
                throw new InvalidOperationException(
                    "Loading screen is already loaded/loading"
                );
            }
        }

        public bool Ready
        {
            get
            {
                return defaultScreen != null && defaultScreen.Ready;
            }
        }

        /// <summary>
        /// Only the default screen is disposed here; screens passed to Show by callers are not.
        /// </summary>
        protected override void OnShutdown()
        {
            if (defaultScreen != null)
            {
                defaultScreen.Dispose();
            }

            base.OnShutdown();
        }

        public virtual void Show(
            LoadingScreen loadingScreen,
            LoadingScreen.DisplayFlags flags =
                LoadingScreen.DisplayFlags.None,
            Action<LoadingScreen> onFullyVisible = null
        )
        {
            // The previous screen is asked to hide but not awaited, so both transitions can run at
            // once. Showing the same screen again hides it first, and Display then sets it playing
            // forward.
            if (currentScreen != null)
            {
                currentScreen.Hide();
            }

            currentScreen = loadingScreen;
            currentScreen.Display(flags, onFullyVisible);
        }

        public virtual void Display(
            LoadingScreen.DisplayFlags flags =
                LoadingScreen.DisplayFlags.None,
            Action<LoadingScreen> onFullyVisible = null
        )
        {
            Show(defaultScreen, flags, onFullyVisible);
        }

        public virtual void Hide(Action<LoadingScreen> onFullyHidden = null)
        {
            // With nothing shown, the callback still runs immediately with null, so callers are
            // not left waiting.
            if (currentScreen == null)
            {
                if (onFullyHidden != null)
                {
                    onFullyHidden(null);
                }
            }
            else
            {
                currentScreen.Hide(
                    (LoadingScreen loadingScreen) =>
                    {
                        // The reference is only cleared if no other screen was shown in the
                        // meantime, so a Show during this hide transition is not undone.
                        if (currentScreen == loadingScreen)
                        {
                            currentScreen = null;
                        }

                        if (onFullyHidden != null)
                        {
                            onFullyHidden(loadingScreen);
                        }
                    }
                );
            }
        }
    }
}
