// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): 2D physics with plain axis-aligned boxes (rotation ignored), layers, rays, overlaps, falling bodies and contact messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string>();
        static readonly string[] s_BuiltIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        // Unity's built-in names are 0-5; any other name gets the next free number the first time it is asked.
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name not set up in its layer settings, but here any unknown
            // name is given a layer, so GetMask never drops one.
            int i = Array.IndexOf(s_BuiltIn, layerName);
            if (i >= 0 && layerName != "") return i;
            i = s_Names.IndexOf(layerName);
            if (i < 0) { s_Names.Add(layerName); i = s_Names.Count - 1; }
            return 8 + i;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) mask |= 1 << NameToLayer(n);
            return mask;
        }
        internal static void Reset() { s_Names.Clear(); }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal virtual Vector2 LocalSize { get { return Vector2.one; } }
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 c = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0f);
                Vector2 size = LocalSize;
                return new Bounds(new Vector3(c.x, c.y, 0f), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
            }
        }
        internal bool Active { get { return !m_Destroyed && enabled && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalSize { get { return size; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 LocalSize { get { return new Vector2(radius * 2f, radius * 2f); } }
    }

    public class PlatformEffector2D : Behaviour
    {
        public bool useColliderMask = true;
        public float surfaceArc = 180f;
    }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool isKinematic;
        public float mass = 1f;

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float Gravity = -9.81f, Touch = 0.001f;
        static readonly HashSet<(int, int)> s_IgnoredLayers = new HashSet<(int, int)>();
        static readonly HashSet<(Collider2D, Collider2D)> s_IgnoredPairs = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Collider2D, Collider2D), bool> s_Contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) s_IgnoredLayers.Add(key); else s_IgnoredLayers.Remove(key);
        }
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) throw new ArgumentNullException("collider", "IgnoreCollision needs two colliders.");
            if (ignore) { s_IgnoredPairs.Add((collider1, collider2)); s_IgnoredPairs.Add((collider2, collider1)); }
            else { s_IgnoredPairs.Remove((collider1, collider2)); s_IgnoredPairs.Remove((collider2, collider1)); }
        }

        static bool Ignored(Collider2D a, Collider2D b)
        {
            int la = a.gameObject.layer, lb = b.gameObject.layer;
            return s_IgnoredPairs.Contains((a, b)) || s_IgnoredLayers.Contains((Math.Min(la, lb), Math.Max(la, lb)));
        }

        static List<Collider2D> AllColliders()
        {
            return World.Components.OfType<Collider2D>().Where(c => c.Active).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            Vector2 d = direction.normalized;
            if (d == Vector2.zero) return best;
            float bestT = distance;
            foreach (Collider2D c in AllColliders())
            {
                // Triggers are always skipped here, while Unity's raycasts also hit triggers as
                // long as Physics2D.queriesHitTriggers is on, which is its default.
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float tMin = 0f, tMax = bestT;
                Vector2 normal = -d;
                if (!Slab(origin.x, d.x, b.min.x, b.max.x, ref tMin, ref tMax, Vector2.right, ref normal)) continue;
                if (!Slab(origin.y, d.y, b.min.y, b.max.y, ref tMin, ref tMax, Vector2.up, ref normal)) continue;
                if (best.collider != null && tMin >= bestT) continue;
                bestT = tMin;
                best = new RaycastHit2D { collider = c, distance = tMin, point = origin + d * tMin, normal = normal };
            }
            return best;
        }

        static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax, Vector2 axis, ref Vector2 normal)
        {
            if (Mathf.Abs(d) < 1e-8f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            Vector2 n = d > 0 ? -axis : axis;
            if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
            if (t1 > tMin) { tMin = t1; normal = n; }
            tMax = Mathf.Min(tMax, t2);
            return tMin <= tMax;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return AllColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Vector2.Distance(point, Closest(c.bounds, point)) <= radius).ToArray();
        }
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) { return OverlapAreaAll(pointA, pointB, DefaultRaycastLayers); }
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            var area = new Bounds();
            area.SetMinMax(Vector2.Min(pointA, pointB), Vector2.Max(pointA, pointB));
            return AllColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(area, c.bounds, 0f)).ToArray();
        }

        static Vector2 Closest(Bounds b, Vector2 p)
        {
            return new Vector2(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y));
        }
        static bool Overlap(Bounds a, Bounds b, float slack)
        {
            return a.min.x <= b.max.x + slack && b.min.x <= a.max.x + slack && a.min.y <= b.max.y + slack && b.min.y <= a.max.y + slack;
        }

        internal static void Forget(Collider2D c)
        {
            foreach (var key in s_Contacts.Keys.Where(k => k.Item1 == c || k.Item2 == c).ToList()) s_Contacts.Remove(key);
        }

        internal static void Reset()
        {
            s_IgnoredLayers.Clear();
            s_IgnoredPairs.Clear();
            s_Contacts.Clear();
        }

        // One physics step: dynamic bodies fall and land, then contact messages go out.
        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            List<Collider2D> all = AllColliders();
            Dictionary<Collider2D, Rigidbody2D> bodyOf = all.ToDictionary(c => c, c => c.attachedRigidbody);
            // Kinematic bodies never move here, while Unity still moves a kinematic body by its
            // velocity. The step also advances by Time.deltaTime rather than by a fixed physics
            // timestep as in Unity.
            foreach (Rigidbody2D body in World.Components.OfType<Rigidbody2D>().Where(r => !r.isKinematic && r.gameObject.activeInHierarchy).ToList())
            {
                body.velocity += new Vector2(0f, Gravity * body.gravityScale * dt);
                Vector3 move = body.velocity * dt;
                foreach (Collider2D own in all.Where(c => bodyOf[c] == body && !c.isTrigger))
                {
                    Bounds b = own.bounds;
                    foreach (Collider2D other in all)
                    {
                        if (other.isTrigger || bodyOf[other] == body || Ignored(own, other)) continue;
                        Bounds o = other.bounds;
                        // Only a downward move onto the top of another solid collider is stopped.
                        // Sideways and upward moves pass through colliders, and overlaps are never
                        // pushed apart, while Unity resolves contacts on every side.
                        bool above = b.min.y >= o.max.y - Touch;
                        bool across = b.min.x + move.x < o.max.x && o.min.x < b.max.x + move.x;
                        if (move.y <= 0f && above && across && b.min.y + move.y <= o.max.y)
                        {
                            move.y = o.max.y - b.min.y;
                            body.velocity = new Vector2(body.velocity.x, 0f);
                        }
                    }
                }
                body.transform.position += move;
            }

            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = bodyOf[a], rb = bodyOf[b];
                    if ((ra == null && rb == null) || ra == rb || Ignored(a, b)) continue;
                    if (Overlap(a.bounds, b.bounds, Touch)) now[(a, b)] = a.isTrigger || b.isTrigger;
                }
            Dictionary<(Collider2D, Collider2D), bool> before = s_Contacts;
            s_Contacts = now;
            foreach (var pair in now)
                Notify(pair.Key, pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key)) Notify(pair.Key, pair.Value, "Exit");
        }

        static void Notify((Collider2D, Collider2D) pair, bool trigger, string phase)
        {
            Collider2D a = pair.Item1, b = pair.Item2;
            if (phase != "Exit" && (!a.Active || !b.Active)) return;
            if (trigger)
            {
                SendTo(a, "OnTrigger" + phase + "2D", b);
                SendTo(b, "OnTrigger" + phase + "2D", a);
                return;
            }
            SendTo(a, "OnCollision" + phase + "2D", MakeCollision(a, b));
            SendTo(b, "OnCollision" + phase + "2D", MakeCollision(b, a));
        }

        // The contact normal points from the other collider toward this one.
        static Collision2D MakeCollision(Collider2D self, Collider2D other)
        {
            Bounds s = self.bounds, o = other.bounds;
            float dx = s.center.x - o.center.x, dy = s.center.y - o.center.y;
            float px = (s.extents.x + o.extents.x) - Mathf.Abs(dx), py = (s.extents.y + o.extents.y) - Mathf.Abs(dy);
            Vector2 normal = px < py ? new Vector2(Mathf.Sign(dx), 0f) : new Vector2(0f, Mathf.Sign(dy));
            // The single contact here carries only a normal, while Unity's ContactPoint2D also
            // gives the point, the separation and more, with one contact for each touching point.
            return new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { normal = normal } } };
        }

        static void SendTo(Collider2D c, string message, object arg)
        {
            var targets = new List<GameObject> { c.gameObject };
            Rigidbody2D body = c.attachedRigidbody;
            if (body != null && body.gameObject != c.gameObject) targets.Add(body.gameObject);
            foreach (GameObject go in targets)
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>()) World.Send(m, message, arg);
        }
    }
}
