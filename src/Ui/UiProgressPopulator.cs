/*
 * Drives a progress bar scaler and/or a filled image from a node's progress, and eases the shown
 * value toward the target every frame. Setup needs the node and at least one target. It seeds the
 * eased value from the progress bar when one is set, and from the image otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    public class UiProgressPopulator : UiPopulator
    {
        [NullPrefabSerialisation] [SerializeField] private UiDataStorageNodeProgress progressData;
        [SerializeField] private ProgressBarScaler progressBar;
        [SerializeField] private Image filledImage;
        [SerializeField] private bool inverted;
        [SerializeField] private float smoothing;
        /// <summary>
        /// Eased value carried from frame to frame and written to both targets.
        /// </summary>
        private float currentProgress;

        private FloatValue progress;

        public override UiDataStorageNode Node
        {
            get { return progressData; }
        }

        protected override bool Setup()
        {
            if ((progressBar != null || filledImage != null) && progressData != null)
            {
                currentProgress = progressBar != null ? progressBar.progress : filledImage.fillAmount;

                progress = new FloatValue(progressData.progressValue, currentProgress);

                return true;
            }

            return false;
        }

        public override void Register(UiDataStorageNode node)
        {
            progressData = (UiDataStorageNodeProgress) node;
        }

        protected override void Refresh()
        {
            // The node's Progress is read directly; the FloatValue wrapper only serves
            // observation.
            var value = progressData.Progress;

            value = inverted ? 1f - value : value;

            // Frame-rate independent smoothing, where smoothing is the share of the gap left after
            // one second. Example: smoothing 0.1 and deltaTime 0.5 give 1 - 0.1^0.5 ≈ 0.68, so
            // about 68% of the gap closes this frame; smoothing 1 gives 0 and the value never
            // moves.
            float ratio = 1.0f - Mathf.Pow(smoothing, Time.deltaTime);

            currentProgress = Mathf.Lerp(currentProgress, value, ratio);

            if (progressBar != null)
                progressBar.progress = currentProgress;

            if (filledImage != null)
                filledImage.fillAmount = currentProgress;
        }

        protected override void RegisterObservers()
        {
            base.RegisterObservers();

            RegisterForObservation(progress);
        }

        protected override void UnregisterObservers()
        {
            UnregisterForObservation(progress);

            base.UnregisterObservers();
        }
    }
}
