/*
 * A canvas scaler that, in ScaleWithScreenSize mode, multiplies the resolution-based scale factor
 * by a curve evaluated at the device's physical screen size in inches. By default, Awake builds
 * that curve from subclass-supplied ScaleValues and applies the subclass's reference resolution.
 * With adjustScaleFromPhysicalScreenSize turned off, the base CanvasScaler behaviour runs
 * unchanged.
 */
using System;
using Lanvivia.Helper;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Class to scale Canvas dynamically to match the screen size it is running on.
    /// </summary>
    public abstract class NeonCanvasScaler : CanvasScaler
    {
        /// <summary>
        /// Three points on the size curve: the multipliers at the smallest and largest screen
        /// sizes, and the reference size, where the multiplier is 1.
        /// </summary>
        public class ScaleValues
        {
            public float minScreenSize;
            public float scaleMultiplierForMinScreenSize;
            public float maxScreenSize;
            public float scaleMultiplierForMaxScreenSize;
            public float referenceScreenSize;

            public ScaleValues(
                float minScreenSizeInInches,
                float setScaleMultiplierForMinScreenSize,
                float maxScreenSizeInInches,
                float setScaleMultiplierForMaxScreenSize,
                float referenceScreenSizeInInches
            )
            {
                minScreenSize = minScreenSizeInInches;
                scaleMultiplierForMinScreenSize =
                    setScaleMultiplierForMinScreenSize;
                maxScreenSize = maxScreenSizeInInches;
                scaleMultiplierForMaxScreenSize =
                    setScaleMultiplierForMaxScreenSize;
                referenceScreenSize = referenceScreenSizeInInches;
            }
        }

        /// <summary>
        /// Used for the log averaging in MatchWidthOrHeight. Taking Pow after a Lerp of logs gives
        /// a weighted geometric mean, so the base does not change the result.
        /// </summary>
        private const float kLogBase = 2;

        public bool adjustScaleFromPhysicalScreenSize = true;
        /// <summary>
        /// When set, Awake overwrites the serialised curve, scale mode and reference resolution
        /// with the subclass defaults.
        /// </summary>
        public bool setupWithDefaultValuesOnAwake = true;

        [SerializeField]
        private AnimationCurve scaleScreenSizeCurve;

        public Vector2 ScreenResolution
        {
            get
            {
                return ScreenSizeHelper.ScreenResolution;
            }
        }

        public float PhysicalScreenSizeInInches
        {
            get
            {
                return ScreenSizeHelper.PhysicalScreenSizeInInches;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            if (setupWithDefaultValuesOnAwake)
            {
                SetDefaultScaleValues();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void HandleScaleWithScreenSize()
        {
            if (!adjustScaleFromPhysicalScreenSize)
            {
                base.HandleScaleWithScreenSize();
                return;
            }

            float scaleFactor = 0;
            Vector2 screenSize = new Vector2(
                Screen.width,
                Screen.height
            ); // Get regardless, as if using physical size it does not match screen size.

            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.MatchWidthOrHeight:
                //We match width and height at the same time, use the log scaling method.
                {
                    // Example: a 2048×1536 screen against a 1024×768 reference gives log2 ratios
                    // of 1 and 1, so the factor is 2 whatever the match weight. Unequal ratios
                    // give their weighted geometric mean.
                    var logWidth = Mathf.Log(
                            screenSize.x / m_ReferenceResolution.x,
                            kLogBase
                        );
                    var logHeight = Mathf.Log(
                            screenSize.y / m_ReferenceResolution.y,
                            kLogBase
                        );

                    var logWeightedAverage = Mathf.Lerp(
                            logWidth,
                            logHeight,
                            m_MatchWidthOrHeight
                        );

                    scaleFactor = Mathf.Pow(kLogBase, logWeightedAverage);
                }
                    break;
                case ScreenMatchMode.Expand:
                    //We want to adapt to resolution, but not fit the contents in at all, we expand it with references resolution.
                    {
                        // Expand takes the smaller ratio. Example: 1920×1080 against 1024×768
                        // gives min(1.875, 1.40625), so the reference area fits inside the screen.
                        scaleFactor = Mathf.Min(
                                screenSize.x / m_ReferenceResolution.x,
                                screenSize.y / m_ReferenceResolution.y
                            );
                    }
                    break;
                case ScreenMatchMode.Shrink:
                    //We want to adapt to resolution, but not fit the contents in at all, we shrink it with references resolution.
                    {
                        // Shrink takes the larger ratio, 1.875 for the same sizes, so the screen
                        // fits inside the reference area.
                        scaleFactor = Mathf.Max(
                                screenSize.x / m_ReferenceResolution.x,
                                screenSize.y / m_ReferenceResolution.y
                            );
                    }
                    break;
            }

            //Account for screen resolution.
            var finalScreenResolutionMultiplier = scaleScreenSizeCurve
                .Evaluate(PhysicalScreenSizeInInches);

            // Example: with a curve of 4in→0.8, 7in→1 and 10in→1.2, a 7in screen leaves the factor
            // unchanged, while on a 4in screen a factor of 1.5 becomes 1.2.
            SetScaleFactor(finalScreenResolutionMultiplier * scaleFactor);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        /// <summary>
        /// Scaling based on screen resolution
        /// </summary>
        private AnimationCurve GetScaleCurveFromDefaultValues()
        {
            var defaultScale = DefaultScaleValues;
            // The keyframes use zero tangents, so the curve eases between the points rather than
            // interpolating linearly.
            return new AnimationCurve(
                    new Keyframe(
                        defaultScale.minScreenSize,
                        defaultScale.scaleMultiplierForMinScreenSize
                    ),
                    new Keyframe(defaultScale.referenceScreenSize, 1.0f),
                    new Keyframe(
                        defaultScale.maxScreenSize,
                        defaultScale.scaleMultiplierForMaxScreenSize
                    )
                );
        }

        private void SetDefaultScaleValues()
        {
            // Forces ScaleWithScreenSize, since that is the mode in which
            // HandleScaleWithScreenSize, and so the curve, is used.
            this.uiScaleMode = ScaleMode.ScaleWithScreenSize;
            this.scaleScreenSizeCurve = GetScaleCurveFromDefaultValues();
            this.referenceResolution = DefaultReferenceResolution;
        }

        public abstract ScaleValues DefaultScaleValues
        {
            get;
        }

        public abstract Vector2 DefaultReferenceResolution
        {
            get;
        }
    }
}
