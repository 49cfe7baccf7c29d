// Stand-in for Unity's UnityEngine.Camera: orthographic projection between screen pixels and the world.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        float Aspect
        {
            get { return (Screen.width * rect.width) / (Screen.height * rect.height); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float vx = (screen.x / Screen.width - rect.x) / rect.width;
            float vy = (screen.y / Screen.height - rect.y) / rect.height;
            Vector3 p = transform.position;
            // Treats the camera as orthographic and unrotated, whereas Unity's version also
            // handles perspective and rotated cameras.
            return new Vector3(p.x + (vx * 2f - 1f) * orthographicSize * Aspect, p.y + (vy * 2f - 1f) * orthographicSize, p.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            float vx = ((world.x - p.x) / (orthographicSize * Aspect) + 1f) / 2f;
            float vy = ((world.y - p.y) / orthographicSize + 1f) / 2f;
            return new Vector3((vx * rect.width + rect.x) * Screen.width, (vy * rect.height + rect.y) * Screen.height, world.z - p.z);
        }
    }
}
