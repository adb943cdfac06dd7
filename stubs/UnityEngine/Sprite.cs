// Stand-in for the Unity engine's Sprite: a rectangle of a texture with a pivot, 100 pixels per world unit.
namespace UnityEngine
{
    public class Sprite : Object
    {
        private const float PIXELS_PER_UNIT = 100f;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        private Vector2 normalizedPivot;

        /// <summary>A blank placeholder of 100x100 pixels with a centred pivot.</summary>
        public Sprite()
        {
            texture = new Texture2D(100, 100);
            rect = new Rect(0f, 0f, 100f, 100f);
            normalizedPivot = new Vector2(0.5f, 0.5f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.normalizedPivot = pivot;
            return sprite;
        }

        /// <summary>The sprite's box in world units around its pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / PIXELS_PER_UNIT, rect.height / PIXELS_PER_UNIT, 0f);
                Vector3 center = new Vector3((0.5f - normalizedPivot.x) * size.x, (0.5f - normalizedPivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
