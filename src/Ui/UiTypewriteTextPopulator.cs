using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Lanvivia.Ui {
    public class UiTypewriteTextPopulator :UiTextPopulator {
        public float letterPause;

        private AnimationTypewrite typewrite;
        private string typewriteText;

        protected override void Refresh() {
            base.Refresh();

            // Takes the full string the base refresh just wrote, then blanks the label so letters
            // appear from nothing. Empty or null text starts no animation, and the text being
            // typed already keeps the letters shown so far.
            if (typewriteText != null && text.text == typewriteText) {
                text.text = typewrite.Text;
            } else if (!string.IsNullOrEmpty(text.text)) {
                StopAllCoroutines();
                typewriteText = text.text;
                typewrite = new AnimationTypewrite(text.text, letterPause);
                text.text = string.Empty;

                StartCoroutine(UpdateAnimation());
            }
        }

        private IEnumerator UpdateAnimation() {
            typewrite.Play();

            while (!typewrite.Complete) {
                typewrite.Update(Time.deltaTime);
                // Runs once per frame until complete.
                text.text = typewrite.Text;
                yield return null;
            }
        }
    }
}
