// A stand-in for the engine's audio mixer, not the engine: its groups by name and its exposed float
// parameters, as its asset file gives them; nothing is mixed.
using System;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [Serializable]
        private class ExposedParameter
        {
            public string name;
            public float value;
        }

        [SerializeField] private AudioMixerGroup[] groups = new AudioMixerGroup[0];
        [SerializeField] private ExposedParameter[] exposedParameters = new ExposedParameter[0];

        /// <summary>
        /// Every group whose name contains the text.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(group => group.name.Contains(subPath)).ToArray();
        }

        /// <summary>
        /// False when no parameter of that name is exposed.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            ExposedParameter parameter = exposedParameters.FirstOrDefault(exposed => exposed.name == name);
            if (parameter != null)
            {
                parameter.value = value;
            }
            return parameter != null;
        }

        public bool GetFloat(string name, out float value)
        {
            ExposedParameter parameter = exposedParameters.FirstOrDefault(exposed => exposed.name == name);
            value = parameter == null ? 0f : parameter.value;
            return parameter != null;
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
