// Part of the engine stand-in (stubs/UnityEngine): Camera — keeps its settings and maps points between world and screen with a plain projection; nothing is drawn.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        private Matrix4x4? m_ProjectionMatrix;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The projection: the one set, or one made from the field of view and aspect.</summary>
        public Matrix4x4 projectionMatrix
        {
            get { return m_ProjectionMatrix ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
            set { m_ProjectionMatrix = value; }
        }

        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public float aspect
        {
            get { return pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight; }
        }

        /// <summary>The first active, enabled camera that draws to the screen (no target texture).</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.targetTexture == null)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>The camera drawing now: nothing draws, so the main camera.</summary>
        public static Camera current
        {
            get { return main; }
        }

        /// <summary>
        /// World point to screen pixels (0,0 bottom left); z is the distance in front of the camera
        /// along its view direction.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight;
            float halfWidth;
            if (orthographic)
            {
                halfHeight = orthographicSize;
            }
            else
            {
                if (local.z == 0f)
                {
                    return new Vector3(0f, 0f, 0f);
                }
                halfHeight = Mathf.Abs(local.z) * (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            }
            halfWidth = halfHeight * aspect;
            float nx = halfWidth == 0f ? 0f : local.x / halfWidth;
            float ny = halfHeight == 0f ? 0f : local.y / halfHeight;
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, local.z);
        }

        /// <summary>Screen pixels (z = distance in front of the camera) back to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = pixelWidth == 0 ? 0f : position.x / pixelWidth * 2f - 1f;
            float ny = pixelHeight == 0 ? 0f : position.y / pixelHeight * 2f - 1f;
            float halfHeight = orthographic
                ? orthographicSize
                : Mathf.Abs(position.z) * (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3(nx * halfWidth, ny * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>Screen pixels to the 0..1 viewport (0,0 bottom left); z is kept.</summary>
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(pixelWidth == 0 ? 0f : position.x / pixelWidth, pixelHeight == 0 ? 0f : position.y / pixelHeight, position.z);
        }

        /// <summary>A ray from the camera through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic)
            {
                return new Ray(near, transform.rotation * Vector3.forward);
            }
            return new Ray(transform.position, near - transform.position);
        }
    }
}
