// A stand-in for the engine's material, not the engine: art (a blank placeholder when no asset file
// gives it) that keeps the colours, vectors and floats set on it; nothing is drawn with it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Color> colours = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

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

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }
    }
}
