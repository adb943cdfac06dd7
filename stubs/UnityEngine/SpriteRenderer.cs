// Stand-in for the Unity engine's SpriteRenderer: holds the sprite, tint and material; nothing is drawn.
namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Material sharedMaterial { get; set; }
        private Material instance;

        /// <summary>This renderer's own copy of sharedMaterial, made on first read, which then becomes the shared one.</summary>
        public Material material
        {
            get
            {
                if (instance == null || sharedMaterial != instance)
                {
                    instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    sharedMaterial = instance;
                }
                return instance;
            }
        }
    }
}
