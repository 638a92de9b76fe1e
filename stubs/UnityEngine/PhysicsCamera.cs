// Stand-in for the Unity engine: the screen (size, dpi, sleep setting) and cameras (projection of screen points into the world).
namespace UnityEngine
{
    public static class Screen
    {
        // An iPhone with a retina screen held in landscape.
        static int s_width = 960, s_height = 640;
        static float s_dpi = 326f;
        static int s_sleepTimeout = SleepTimeout.SystemSetting;

        public static int width { get { return s_width; } set { s_width = value; } }
        public static int height { get { return s_height; } set { s_height = value; } }
        public static float dpi { get { return s_dpi; } set { s_dpi = value; } }
        public static int sleepTimeout { get { return s_sleepTimeout; } set { s_sleepTimeout = value; } }
    }

    public class Camera : Behaviour
    {
        bool m_orthographic;
        float m_orthographicSize = 5f;
        float m_fieldOfView = 60f;
        float m_nearClipPlane = 0.3f;
        RenderTexture m_targetTexture;

        public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }
        // Half the visible height in world units (orthographic cameras).
        public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
        public RenderTexture targetTexture { get { return m_targetTexture; } set { m_targetTexture = value; } }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // Old name of Camera.main.
        public static Camera mainCamera { get { return main; } }

        // Outside rendering there is no camera drawing; the main camera (or else any enabled camera) stands for it.
        public static Camera current
        {
            get
            {
                Camera m = main;
                if (m != null) return m;
                foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = o as Camera;
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // Screen pixel (x, y) with (0,0) at the bottom left, as a point at the given distance in camera space.
        Vector3 CameraSpacePoint(float x, float y, float depth)
        {
            float nx = pixelWidth > 0 ? x / pixelWidth * 2f - 1f : 0f;
            float ny = pixelHeight > 0 ? y / pixelHeight * 2f - 1f : 0f;
            if (m_orthographic)
                return new Vector3(nx * m_orthographicSize * aspect, ny * m_orthographicSize, depth);
            float tan = (float)System.Math.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(nx * tan * aspect * depth, ny * tan * depth, depth);
        }

        Vector3 ToWorld(Vector3 camPoint)
        {
            Transform t = transform;
            return t.position + t.rotation * camPoint;
        }

        // A ray from the near plane through the screen point, along the view.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 start = ToWorld(CameraSpacePoint(position.x, position.y, m_nearClipPlane));
            Vector3 dir;
            if (m_orthographic) dir = transform.rotation * Vector3.forward;
            else dir = (transform.rotation * CameraSpacePoint(position.x, position.y, 1f)).normalized;
            return new Ray(start, dir);
        }

        // position.z is the distance in front of the camera, in world units.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ToWorld(CameraSpacePoint(position.x, position.y, position.z));
        }
    }
}
