// Part of the engine stand-in: a plain replacement for Unity's engine (Unity is not on this machine).
// Rendering types store what they are given and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object { public Material() { } }

    public class Texture : Object { public Texture() { } }

    public class RenderTexture : Texture { public RenderTexture() { } }

    public class Sprite : Object
    {
        public Sprite() { }
        /// <summary>
        /// Always a zero-size box at the origin. Unity derives a sprite's bounds from its rect,
        /// pivot and pixels per unit.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, Vector3.zero);
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;
        int m_SortingOrder;
        public bool enabled { get { return m_Enabled; } set { ThrowIfDestroyed(); m_Enabled = value; } }
        /// <summary>
        /// Unity's material getter gives the renderer its own instance of the shared material. Here
        /// material and sharedMaterial read and write the same field.
        /// </summary>
        public Material material { get { return m_Material; } set { m_Material = value; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = Color.white;
        bool m_FlipX, m_FlipY;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3>();
        bool m_UseWorldSpace = true;
        public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }
        public int positionCount { get { return m_Positions.Count; } set { SetVertexCount(value); } }

        public void SetVertexCount(int count)
        {
            if (count < 0) count = 0;
            while (m_Positions.Count > count) m_Positions.RemoveAt(m_Positions.Count - 1);
            while (m_Positions.Count < count) m_Positions.Add(Vector3.zero);
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class TextMesh : Component
    {
        string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public int eventMask { get; set; } = -1;
        public int cullingMask { get; set; } = -1;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
    }
}
