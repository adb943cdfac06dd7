// Stand-in for the Unity engine's Material: holds the shader properties set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public Material()
        {
        }

        /// <summary>A copy of source with its name and properties.</summary>
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            ints = new Dictionary<string, int>(source.ints);
        }

        /// <summary>The "_Color" property; a material that never had it set tints white.</summary>
        public Color color
        {
            get
            {
                Color value;
                return colors.TryGetValue("_Color", out value) ? value : Color.white;
            }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public void SetInt(string propertyName, int value) { ints[propertyName] = value; }
    }
}
