// A plain stand-in for the engine, written for this game: box physics. Every enabled collider on an
// active object is an axis-aligned box, its transform's position and lossy scale times its size;
// rotation is ignored, as every solid in this side view is a box. Queries read transforms live.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public virtual Bounds bounds => new(transform.position, transform.lossyScale);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one, center;
        public override Bounds bounds => new(transform.position + Vector3.Scale(center, transform.lossyScale), Vector3.Scale(size, transform.lossyScale));
    }

    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        static IEnumerable<Collider> Boxes(QueryTriggerInteraction q) =>
            Host.all.OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy && !(c.isTrigger && q == QueryTriggerInteraction.Ignore)).ToArray();

        static bool Overlap(Vector3 c, Vector3 half, Bounds b)
        {
            Vector3 d = c - b.center, e = half + b.extents;
            return Mathf.Abs(d.x) < e.x && Mathf.Abs(d.y) < e.y && Mathf.Abs(d.z) < e.z;
        }

        /// Distance along dir at which a box of this half size moving from c first touches b; a box
        /// it starts inside is not hit.
        static float Enter(Vector3 c, Vector3 half, Vector3 dir, Bounds b)
        {
            if (Overlap(c, half, b)) return float.PositiveInfinity;
            float tin = 0, tout = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float lo = b.min[i] - half[i], hi = b.max[i] + half[i];
                if (dir[i] == 0) { if (c[i] <= lo || c[i] >= hi) return float.PositiveInfinity; continue; }
                float t1 = (lo - c[i]) / dir[i], t2 = (hi - c[i]) / dir[i];
                tin = Mathf.Max(tin, Mathf.Min(t1, t2)); tout = Mathf.Min(tout, Mathf.Max(t1, t2));
            }
            return tin < tout ? tin : float.PositiveInfinity;
        }

        static bool Cast(Vector3 c, Vector3 half, Vector3 dir, out RaycastHit hit, float max, QueryTriggerInteraction q)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (var col in Boxes(q))
            {
                float t = Enter(c, half, dir, col.bounds);
                if (t <= max && t < hit.distance) hit = new RaycastHit { distance = t, collider = col };
            }
            return hit.collider;
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation,
            float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Cast(center, halfExtents, direction, out hitInfo, maxDistance, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Cast(origin, Vector3.zero, direction, out _, maxDistance, queryTriggerInteraction);

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Boxes(queryTriggerInteraction).Any(c => Overlap(center, halfExtents, c.bounds));

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask, QueryTriggerInteraction queryTriggerInteraction)
        {
            int n = 0;
            foreach (var c in Boxes(queryTriggerInteraction))
                if (n < results.Length && Overlap(center, halfExtents, c.bounds)) results[n++] = c;
            return n;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Boxes(queryTriggerInteraction).Any(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude < radius * radius);

        /// Queries read the transforms as they are, so there is nothing to sync.
        public static void SyncTransforms() { }
    }
}
