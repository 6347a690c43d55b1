/*
 * Timeline behaviour that slides a top bar and a bottom bar at the start and end of a clip. Setup
 * stores the bars and settings, and the behaviour is valid only when both bars exist; their
 * heights are captured at that point. Play shows the bars' parent and sets the bars at rest at y =
 * 0, and pause hides the parent. ProcessFrame offsets the bars vertically by an eased fraction of
 * their heights during the first and last duration seconds of the clip and keeps them at rest in
 * between.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace Lanvivia.Timeline
{
	[Serializable]
	public class CutsceneBarsPlayable : PlayableBehaviour
	{
		public enum EaseType
		{
			Linear,
			EaseIn,
			EaseOut,
			EaseInOut,
		}

		private EaseType easeType;
		private RectTransform topBar;
		private RectTransform bottomBar;


		private float duration;
		private float topHeight;
		private float bottomHeight;
		private bool slideIn;
		private bool slideOut;

		private bool valid;


		public void Setup(EaseType easeType, RectTransform topBar, RectTransform bottomBar, float duration, bool slideIn, bool slideOut)
		{
			this.easeType = easeType;
			this.topBar = topBar;
			this.bottomBar = bottomBar;
			this.duration = duration;
			this.slideIn = slideIn;
			this.slideOut = slideOut;

			// Heights are read only once, here, so later changes to a bar's size are not picked
			// up.
			if(topBar != null && bottomBar != null)
			{
				valid = true;
				topHeight = topBar.rect.height;
				bottomHeight = bottomBar.rect.height;
			}
		}


		private void ResetPosition()
		{
			Vector2 position = topBar.anchoredPosition;
			position.y = 0.0f;
			topBar.anchoredPosition = position;

			position = bottomBar.anchoredPosition;
			position.y = 0.0f;
			bottomBar.anchoredPosition = position;
		}


		public override void OnBehaviourPlay(Playable playable, FrameData info)
		{
			if(valid)
			{
				topBar.parent.gameObject.SetActive(true);
				ResetPosition();
			}
		}


		public override void OnBehaviourPause(Playable playable, FrameData info)
		{
			if(valid)
			{
				topBar.parent.gameObject.SetActive(false);
				ResetPosition();
			}
		}


		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			if(valid)
			{
				float time = (float)playable.GetTime();
				float totalTime = (float)playable.GetDuration();
				// Within duration of the clip's end, time is replaced by the time left, so the end
				// slide runs the start slide backwards. Example: with duration 1 and a 5-second
				// clip, time 4.5 becomes 0.5. When the clip is shorter than twice the duration,
				// the end slide takes precedence.
				bool endSlide = totalTime - time <= duration;

				if(endSlide)
				{
					time = totalTime - time;
				}

				if(time <= duration)
				{
					EaseType easeType = this.easeType;
					// Swapping EaseIn and EaseOut on the end slide makes its curve a mirror of the
					// start slide's.
					if(endSlide)
					{
						if(easeType == EaseType.EaseIn)
						{
							easeType = EaseType.EaseOut;
						}
						else if(easeType == EaseType.EaseOut)
						{
							easeType = EaseType.EaseIn;
						}
					}
					
					// t goes from 1 at the clip's edge to 0 once duration has passed. At 1 the top
					// bar is moved up and the bottom bar down by their full heights, and at 0 both
					// are at rest. Example: with duration 1, time 0.25 gives t = 0.75, which
					// EaseInOut turns into -1 + 2.5 × 0.75 = 0.875.
					float t = 1.0f - (time / duration);

					// When a slide is turned off, the bars stay at rest for that phase.
					if(endSlide && !slideOut)
					{
						t = 0.0f;
					}
					else if(!endSlide && !slideIn)
					{
						t = 0.0f;
					}
					else
					{
						switch (easeType)
						{
							case EaseType.Linear:
								break;
							case EaseType.EaseIn:
								t *= t;
								break;
							case EaseType.EaseOut:
								t *= (2.0f - t);
								break;
							case EaseType.EaseInOut:
								// Both branches give 0.5 at t = 0.5, so the curve has no jump.
								if(t < 0.5f)
								{
									t = 2.0f * t * t;
								}
								else
								{
									t = -1.0f + (4.0f - 2.0f * t) * t;
								}
								break;
						}
					}

					Vector2 position = topBar.anchoredPosition;
					position.y = Mathf.Lerp(0.0f, topHeight, t);
					topBar.anchoredPosition = position;
					
					position = bottomBar.anchoredPosition;
					position.y = Mathf.Lerp(0.0f, -bottomHeight, t);
					bottomBar.anchoredPosition = position;
				}
				else
				{
					Vector2 position = topBar.anchoredPosition;
					position.y = 0.0f;
					topBar.anchoredPosition = position;

					position = bottomBar.anchoredPosition;
					position.y = 0.0f;
					bottomBar.anchoredPosition = position;
				}
			}
		}
	}
}
