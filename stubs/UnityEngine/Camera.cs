// Stand-in for Unity's UnityEngine (camera): Camera with real perspective/orthographic projection from its transform, Camera.main.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float m_Aspect = -1f; // negative: follow the pixel size (Screen)

        static Camera s_Main;

        // First enabled camera of an active object tagged "MainCamera", else the first enabled camera; kept while it stays usable.
        public static Camera main
        {
            get
            {
                if (s_Main != null && s_Main.enabled && s_Main.gameObject.activeInHierarchy && s_Main.CompareTag("MainCamera")) return s_Main;
                Camera tagged = null, first = null;
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (first == null) first = c;
                    if (tagged == null && c.CompareTag("MainCamera")) tagged = c;
                }
                s_Main = tagged != null ? tagged : first;
                return s_Main;
            }
        }

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelWidth => Math.Max(1, (int)Math.Round(pixelRect.width));
        public int pixelHeight => Math.Max(1, (int)Math.Round(pixelRect.height));
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; set => m_Aspect = value; }

        // View space as in Unity/OpenGL: camera looks down -z (its transform looks down +z).
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Quaternion inv = Quaternion.Inverse(transform.rotation);
                Matrix4x4 m = Matrix4x4.Rotate(inv) * Matrix4x4.Translate(-transform.position);
                m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
                return m;
            }
        }
        public Matrix4x4 projectionMatrix =>
            orthographic
                ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
                : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);

        // x, y in 0..1 across the view, z = distance in front of the camera (world units).
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(p);
            Vector4 c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            float w = c.w == 0f ? 1e-7f : c.w;
            return new Vector3((c.x / w + 1f) * 0.5f, (c.y / w + 1f) * 0.5f, -v.z);
        }
    }
}
