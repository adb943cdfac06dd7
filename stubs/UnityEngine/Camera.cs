// Stand-in for the Unity engine's Camera: an unrotated orthographic projection onto the fixed Screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled camera on an active object, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType(typeof(Camera)))
                    if (camera.isActiveAndEnabled)
                        return camera;
                return null;
            }
        }

        /// <summary>World units per screen pixel: the view is 2 * orthographicSize high.</summary>
        private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        /// <summary>The screen centre sits at the camera's position; z is the distance in front of it.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            return new Vector3(origin.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                origin.y + (position.y - Screen.height / 2f) * UnitsPerPixel,
                origin.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            return new Vector3((position.x - origin.x) / UnitsPerPixel + Screen.width / 2f,
                (position.y - origin.y) / UnitsPerPixel + Screen.height / 2f,
                position.z - origin.z);
        }
    }
}
