// Stand-in for the Unity engine's UI Text: holds the string and its font settings.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        string value = "";

        /// <summary>Null is kept as "", as the engine does.</summary>
        public string text { get { return value; } set { this.value = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
    }
}
