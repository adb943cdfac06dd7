// Stand-in for the Unity engine's Sprite: a rectangle of a texture, 100 pixels per world unit.
namespace UnityEngine
{
    public class Sprite : Object
    {
        private const float PIXELS_PER_UNIT = 100f;

        public Rect rect { get; private set; }

        /// <summary>A blank placeholder of 100x100 pixels.</summary>
        public Sprite()
        {
            rect = new Rect(0f, 0f, 100f, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect };
        }

        /// <summary>The sprite's box in world units.</summary>
        public Bounds bounds
        {
            get { return new Bounds { size = new Vector3(rect.width / PIXELS_PER_UNIT, rect.height / PIXELS_PER_UNIT, 0f) }; }
        }
    }
}
