/*
 * Timeline clip asset for FadeTypewritePlayable. CreatePlayable resolves the Text through the
 * graph resolver and passes localisedText, not the text or sampleText fields. SetLocalisedText
 * must therefore run before the graph is built, or the clip types nothing.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Lanvivia.Timeline
{
    public class FadeTypewritePlayableAsset : PlayableAsset
    {
        public ExposedReference<Text> textUi;

        [TextArea(5, 20)]
        public string text;

        [HideInInspector]
        public FadeTypewritePlayable.AnimationParameters parameters;

        [TextArea(5, 20)]
        public string sampleText;

        /// <summary>
        /// Stays null until SetLocalisedText is called. As a private field without SerializeField,
        /// it is not serialised.
        /// </summary>
        string localisedText;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            ScriptPlayable<FadeTypewritePlayable> playable = ScriptPlayable<FadeTypewritePlayable>.Create(graph);
            FadeTypewritePlayable typingAssetBehaviour = playable.GetBehaviour();

            IExposedPropertyTable exposedPropertyTable = graph.GetResolver();
            typingAssetBehaviour.Setup(textUi.Resolve(exposedPropertyTable), localisedText, parameters);

            return playable;
        }

        public void SetLocalisedText(string text)
        {
            localisedText = text;
        }
    }
}
