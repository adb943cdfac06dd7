// Stand-in for the Unity engine's Texture2D: an image of a given size; no pixels are kept.
namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>A blank placeholder, sized like the engine's 8x8 image for a failed download.</summary>
        public Texture2D() : this(8, 8)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
