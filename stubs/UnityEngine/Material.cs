// A stand-in for the engine's material, not the engine: art (a blank placeholder when no asset file
// gives it) that keeps the colours and vectors set on it; its floats read as zero; nothing is drawn
// with it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Color> colours = new Dictionary<string, Color>();

        public void SetVector(string name, Vector4 value)
        {
            vectors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            Vector4 value;
            return vectors.TryGetValue(name, out value) ? value : new Vector4();
        }

        public void SetColor(string name, Color value)
        {
            colours[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            return colours.TryGetValue(name, out value) ? value : new Color();
        }

        public float GetFloat(string name)
        {
            return 0f;
        }
    }
}
