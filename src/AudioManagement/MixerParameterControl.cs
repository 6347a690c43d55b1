using System;
using System.Linq;
using Lanvivia.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Lanvivia.AudioManagement
{
	/// <summary>
	/// Sets a mixer's exposed parameters now, or moves them towards a value at a rate per second,
	/// a step each Update, calling back when the value is reached. A rate of zero reaches the value
	/// at the next Update. A new transition or a value set now replaces a transition of that
	/// parameter.
	/// </summary>
	public class MixerParameterControl
	{
		private class Transition
		{
			public float targetValue;
			public float deltaPerSecond;
			public Action onComplete;
		}

		private readonly Dictionary<string, Transition> transitionsByParameter = new Dictionary<string, Transition>();

		public AudioMixer AudioMixer { get; private set; }

		public MixerParameterControl(AudioMixer audioMixer)
		{
			AudioMixer = audioMixer;
		}

		public void SetParameterValue(string parameter, float value)
		{
			transitionsByParameter.Remove(parameter);
			AudioMixer.SetFloat(parameter, value);
		}

		public void TransitionParameterFloat(string parameter, float value, float deltaPerSecond, Action onComplete)
		{
			transitionsByParameter[parameter] = new Transition { targetValue = value, deltaPerSecond = deltaPerSecond, onComplete = onComplete };
		}

		public void Update()
		{
			foreach (var pair in transitionsByParameter.ToArray())
			{
				Transition transition = pair.Value;
				float value;
				AudioMixer.GetFloat(pair.Key, out value);

				float step = transition.deltaPerSecond > 0f ? transition.deltaPerSecond * Time.unscaledDeltaTime : float.PositiveInfinity;
				float remaining = transition.targetValue - value;
				bool reached = Math.Abs(remaining) <= step;
				AudioMixer.SetFloat(pair.Key, reached ? transition.targetValue : value + Math.Sign(remaining) * step);

				if (reached)
				{
					transitionsByParameter.Remove(pair.Key);
					if (transition.onComplete != null)
						transition.onComplete();
				}
			}
		}
	}
}
