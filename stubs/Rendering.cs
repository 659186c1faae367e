// Stand-in for the Unity engine, written from this project's callers: what would be drawn. There is
// no renderer; these only keep their state.
namespace UnityEngine
{
    /// <summary>
    /// Placeholder art: a sprite holds no image.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1.0f, 1.0f, 1.0f);
        public Sprite sprite;
        public bool enabled = true;
    }

    public class LineRenderer : Component
    {
        public float widthMultiplier = 1.0f;

        Vector3[] m_vecPositions = new Vector3[2];

        public void SetPosition(int iIndex, Vector3 vecPosition)
        {
            m_vecPositions[iIndex] = vecPosition;
        }

        internal override Component Copy()
        {
            LineRenderer copy = (LineRenderer)base.Copy();
            copy.m_vecPositions = (Vector3[])m_vecPositions.Clone();
            return copy;
        }
    }

    /// <summary>
    /// A plain orthographic camera: orthographicSize is half the view's height in world units.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5.0f;
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        public static Camera main
        {
            get
            {
                System.Collections.Generic.List<Camera> cameras = Host.FindAll<Camera>();
                return cameras.Count > 0 ? cameras[0] : null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 vecScreen)
        {
            float flUnitsPerPixel = 2.0f * orthographicSize / pixelHeight;
            Vector3 vecCentre = transform.position;
            return new Vector3(vecCentre.x + ((vecScreen.x - (pixelWidth * 0.5f)) * flUnitsPerPixel),
                               vecCentre.y + ((vecScreen.y - (pixelHeight * 0.5f)) * flUnitsPerPixel),
                               vecCentre.z + vecScreen.z);
        }
    }
}
