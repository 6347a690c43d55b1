/*
 * Timeline clip asset for the cutscene bars. It resolves the bars' root and hands its first two
 * children, with the easing settings, to a new CutsceneBarsPlayable.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Lanvivia.Timeline
{
	public class CutsceneBarsPlayableAsset : PlayableAsset
	{
		public ExposedReference<RectTransform> barsRoot;

		[HideInInspector]
		public RectTransform topBar;
		[HideInInspector]
		public RectTransform bottomBar;

		public CutsceneBarsPlayable.EaseType easingType = CutsceneBarsPlayable.EaseType.EaseInOut;
		public float easingDuration = 1.0f;
		[HideInInspector]
		public bool slideIn = true;
		[HideInInspector]
		public bool slideOut = true;


		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			ScriptPlayable<CutsceneBarsPlayable> playable = ScriptPlayable<CutsceneBarsPlayable>.Create(graph);
			
			IExposedPropertyTable resolver = graph.GetResolver();
			RectTransform canvas = barsRoot.Resolve(resolver);

			if (canvas != null)
			{
				// Child 0 is taken as the top bar and child 1 as the bottom bar, so the root needs
				// at least two children. A child that isn't a RectTransform becomes null, which
				// leaves the behaviour inactive. The results are also written into the hidden
				// fields.
				topBar = canvas.GetChild(0) as RectTransform;
				bottomBar = canvas.GetChild(1) as RectTransform;
				playable.GetBehaviour().Setup(easingType, topBar, bottomBar, easingDuration, slideIn, slideOut);
			}

			return playable;
		}
	}
}
