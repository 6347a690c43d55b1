using System;
using Lanvivia.Collections.Generic;
using Lanvivia.Execution;
using Lanvivia.Unity.Utils;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace Lanvivia.Ui
{
    /// <inheritdoc />
    /// <summary>
    /// Used to move a RectTransform within a ScrollRect,
    /// using the the <see cref="ScrollViewLocator" /> or <see cref="UiLocatorContainerPopulator" />
    /// to get the destination transform.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollViewSelector : UnityBehaviour
    {
        /// <summary>
        /// The <see cref="ScrollRect" /> enclosing the content.
        /// </summary>
        [SerializeField] private ScrollRect scrollRect;

        /// <summary>
        /// The moving part of the scroll rect.
        /// </summary>
        [SerializeField] private RectTransform content;

        /// <summary>
        /// A list of directly consumable locators.
        /// </summary>
        [SerializeField] private ScrollViewLocator[] locatorList;

        /// <summary>
        /// A list of grouped locators, consumed through the containsers,
        /// this allows sets of data with big differences with related data,
        /// to not infuence each other.
        /// </summary>
        [SerializeField] private UiLocatorContainerPopulator[] locatorContainerList;

        /// <summary>
        /// The amount of smoothing applied between the content
        /// and the destination whilst scrolling.
        /// </summary>
        [SerializeField] private float smoothing;

        /// <summary>
        /// When the movement is ready to be canceled.
        /// </summary>
        public bool Cancelled { get; private set; }

        /// <summary>
        /// When the movement has finished.
        /// </summary>
        public bool Finished { get; private set; }

        /// <summary>
        /// A value that is still considered as having reached the
        /// destination when within epsilon - stops constant updating.
        /// </summary>
        private const float PositionDifferenceEpsilon = 0.00005f;

        /// <summary>
        /// When hash is required this class will be used.
        /// </summary>
        private Dictionary<string, IUiLocator> locatorMap;

        /// <summary>
        /// The current locator that will be used.
        /// </summary>
        private IUiLocator currentLocator;

        /// <summary>
        /// When the component is initialised.
        /// </summary>
        private bool ready;

        /// <inheritdoc />
        /// <summary>
        /// Used for initialisation of values.
        /// </summary>
        public override void Awake()
        {
            // Awake registers an update whose first call only sets ready, so Select does nothing
            // until the frame after Awake.
            base.Awake();
            locatorMap = new Dictionary<string, IUiLocator>(locatorList.Length);

            // Add all the unique direct locators
            Array.ForEach(locatorList, item => { locatorMap.Add(item.Id, item); });

            RegisterForUpdate(UpdateType.Update);
        }

        /// <summary>
        /// Sets the desired locator, if found.
        /// </summary>
        /// <param name="id">Id of the locator.</param>
        /// <returns></returns>
        public bool Select(string id)
        {
            // Force sure it's ready
            if (ready)
            {
                // Direct locators take priority; containers are searched only when the id is not
                // in locatorMap.
                // Found into a local, so an unknown id leaves a running scroll's target as it was.
                IUiLocator locator;
                var hasLocator = locatorMap.TryGetValue(id, out locator);

                // If not found in the direct locator group search more complex groups
                if (!hasLocator)
                {
                    // Containers are searched in array order, and the first one holding the id
                    // wins.
                    for (var i = 0; i < locatorContainerList.Length; i++)
                    {
                        var container = locatorContainerList[i];
                        hasLocator = container.GetLocators().TryGetValue(id, out locator);

                        if (hasLocator)
                        {
                            break;
                        }
                    }
                }

                if (hasLocator)
                {
                    currentLocator = locator;
                }

                // When no movement is taking place force output to happen
                if (hasLocator && !IsRegisteredForUpdate(UpdateType.Update))
                {
                    // Finished and Cancelled are reset only when no update is registered. If a
                    // scroll is already running, only currentLocator changes, and the running
                    // update moves toward the new target.
                    Finished = false;
                    Cancelled = false;
                    RegisterForUpdate(UpdateType.Update);
                }
            }

            // This returns whether the selector was ready, not whether the id was found. Before
            // the first update the id is ignored.
            return ready;
        }

        /// <inheritdoc />
        /// <summary>
        /// Used to update the behaviour.
        /// </summary>
        /// <returns></returns>
        public override UpdateState OnUpdate()
        {
            // When ready start the update
            if (ready)
            {
                // When the user is dragging cancel the update
                if (scrollRect.Dragging)
                {
                    // Dragging stops the scroll without moving the content, so the user's drag is
                    // left alone.
                    Cancelled = true;
                }
                else
                {
                    // Force sure the locator is still active in the scene
                    if (!currentLocator.Active)
                    {
                        // An inactive locator keeps the update alive without moving anything, so
                        // scrolling resumes once the locator is active again.
                        return UpdateState.Updating;
                    }

                    // Find the positions of the current and next viewports
                    // and calculate their normalised position range.
                    var targetPos = currentLocator.Position;

                    var rect = content.rect;
                    var viewportRect = scrollRect.viewport.rect;

                    var viewportHeight = viewportRect.height;
                    var viewportWidth = viewportRect.width;

                    // The tolerance grows for short content. With content 100 high, (1/100)^2 =
                    // 0.0001, which is above the 0.00005 floor. It is compared with a squared
                    // distance below.
                    var contentScaleFactor = 1.0f / rect.height;
                    var positionDifferenceEpsilon = Mathf.Max(contentScaleFactor * contentScaleFactor, PositionDifferenceEpsilon);

                    // The content rect and the target are both reduced by the viewport size, so
                    // the normalised result spans only the distance the content can scroll.
                    rect.width -= viewportWidth;
                    rect.height -= viewportHeight;

                    targetPos.x -= viewportWidth;
                    targetPos.y -= viewportHeight;

                    // Linearly interpolate it towards the destination normalised position
                    var dest = Rect.PointToNormalized(rect, targetPos);
                    // This is frame-rate independent: smoothing is the share of the gap left after
                    // one second. For example, smoothing 0.01 at deltaTime 0.5 gives 1 - 0.1 = 0.9
                    // of the gap closed this frame. Smoothing 1 never moves.
                    var smoothFactor = 1f - Mathf.Pow(smoothing, Time.deltaTime);
                    var newPosition = Vector2.Lerp(scrollRect.normalizedPosition, dest, smoothFactor);

                    scrollRect.normalizedPosition = newPosition;

                    // Lastly check if the destination is within epsilon,
                    // then finish it!
                    var diffPos = newPosition - dest;
                    if (diffPos.sqrMagnitude > positionDifferenceEpsilon)
                    {
                        return UpdateState.Updating;
                    }

                    Finished = true;
                }
            }
            else
            {
                // The first update only marks the component ready.
                ready = true;
            }

            return UpdateState.Finished;
        }

        /// <summary>
        /// Set the scroll rect's normalised position.
        /// </summary>
        /// <param name="normalizedPosition">Normalised position of the ScrollRect.</param>
        public void SetNormalizedPosition(Vector2 normalizedPosition)
        {
            scrollRect.normalizedPosition = normalizedPosition;
        }
    }
}
