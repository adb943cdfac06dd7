// Stand-in for the Unity engine's Material: holds the shader properties set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material()
        {
        }

        /// <summary>A copy of source with its name and properties.</summary>
        public Material(Material source)
        {
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        /// <summary>The "_Color" property; a material that never had it set tints white.</summary>
        public Color color
        {
            get
            {
                object value;
                return properties.TryGetValue("_Color", out value) ? (Color)value : Color.white;
            }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetInt(string propertyName, int value) { properties[propertyName] = value; }
    }
}
