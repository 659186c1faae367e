// Stand-in for the Unity engine, written from this project's callers: plain 2D physics with box
// colliders, run once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A body of mass 1; forces added during a frame act over the next physics step.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1.0f;
        public float angularVelocity;
        public bool freezeRotation;

        internal Vector2 m_vecForce;

        public void AddForce(Vector2 vecForce)
        {
            m_vecForce = m_vecForce + vecForce;
        }
    }

    /// <summary>
    /// An axis-aligned box centred on its object; without a Rigidbody2D it is static.
    /// </summary>
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1.0f, 1.0f);

        internal Vector2 min => (Vector2)transform.position - (size * 0.5f);
        internal Vector2 max => (Vector2)transform.position + (size * 0.5f);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        static readonly Vector2 m_vecGravity = new Vector2(0.0f, -9.81f);

        // Boxes that only touch do not overlap, so a body resting on a floor can still slide along it.
        const float m_flTouchTolerance = 0.0001f;

        /// <summary>
        /// Nearest hit along the ray; a collider that holds the origin is skipped.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 vecOrigin, Vector2 vecDirection, float flDistance = float.PositiveInfinity)
        {
            vecDirection = vecDirection.normalized;
            RaycastHit2D hit = new RaycastHit2D();
            float flNearestHit = flDistance;
            foreach (Collider2D collider in Host.FindAll<Collider2D>())
            {
                Vector2 vecMin = collider.min;
                Vector2 vecMax = collider.max;
                if ((vecOrigin.x >= vecMin.x) && (vecOrigin.x <= vecMax.x) && (vecOrigin.y >= vecMin.y) && (vecOrigin.y <= vecMax.y))
                {
                    continue;
                }

                float flEnter = 0.0f;
                float flExit = float.PositiveInfinity;
                if (ClipToSlab(vecOrigin.x, vecDirection.x, vecMin.x, vecMax.x, ref flEnter, ref flExit) &&
                    ClipToSlab(vecOrigin.y, vecDirection.y, vecMin.y, vecMax.y, ref flEnter, ref flExit) &&
                    (flEnter <= flNearestHit))
                {
                    flNearestHit = flEnter;
                    hit.collider = collider;
                    hit.point = vecOrigin + (vecDirection * flEnter);
                }
            }
            return hit;
        }

        static bool ClipToSlab(float flOrigin, float flDirection, float flMin, float flMax, ref float flEnter, ref float flExit)
        {
            if (flDirection == 0.0f)
            {
                return (flOrigin >= flMin) && (flOrigin <= flMax);
            }
            float flNear = (flMin - flOrigin) / flDirection;
            float flFar = (flMax - flOrigin) / flDirection;
            flEnter = Mathf.Max(flEnter, Mathf.Min(flNear, flFar));
            flExit = Mathf.Min(flExit, Mathf.Max(flNear, flFar));
            return flEnter <= flExit;
        }

        /// <summary>
        /// Gravity and forces change each body's velocity; it then moves one axis at a time and stops
        /// against static boxes; it spins unless its rotation is frozen.
        /// </summary>
        internal static void Step(float flDeltaTime)
        {
            List<Collider2D> staticBoxes = new List<Collider2D>();
            foreach (Collider2D collider in Host.FindAll<Collider2D>())
            {
                if (!collider.gameObject.GetComponent<Rigidbody2D>())
                {
                    staticBoxes.Add(collider);
                }
            }

            foreach (Rigidbody2D body in Host.FindAll<Rigidbody2D>())
            {
                body.velocity = body.velocity + (((m_vecGravity * body.gravityScale) + body.m_vecForce) * flDeltaTime);
                body.m_vecForce = new Vector2();

                Collider2D box = body.gameObject.GetComponent<Collider2D>();
                Vector3 vecPosition = body.transform.position;
                vecPosition.x += body.velocity.x * flDeltaTime;
                body.transform.position = vecPosition;
                Collider2D blocker = FindOverlap(box, staticBoxes);
                if (blocker)
                {
                    vecPosition.x = body.velocity.x > 0.0f ? blocker.min.x - (box.size.x * 0.5f) : blocker.max.x + (box.size.x * 0.5f);
                    body.velocity = new Vector2(0.0f, body.velocity.y);
                }

                vecPosition.y += body.velocity.y * flDeltaTime;
                body.transform.position = vecPosition;
                blocker = FindOverlap(box, staticBoxes);
                if (blocker)
                {
                    vecPosition.y = body.velocity.y > 0.0f ? blocker.min.y - (box.size.y * 0.5f) : blocker.max.y + (box.size.y * 0.5f);
                    body.velocity = new Vector2(body.velocity.x, 0.0f);
                }
                body.transform.position = vecPosition;

                if (!body.freezeRotation)
                {
                    body.transform.eulerAngles.z += body.angularVelocity * flDeltaTime;
                }
            }
        }

        static Collider2D FindOverlap(Collider2D box, List<Collider2D> staticBoxes)
        {
            if (!box)
            {
                return null;
            }
            foreach (Collider2D other in staticBoxes)
            {
                if ((box.max.x - other.min.x > m_flTouchTolerance) && (other.max.x - box.min.x > m_flTouchTolerance) &&
                    (box.max.y - other.min.y > m_flTouchTolerance) && (other.max.y - box.min.y > m_flTouchTolerance))
                {
                    return other;
                }
            }
            return null;
        }
    }
}
