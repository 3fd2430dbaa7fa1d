// Stand-in for Unity's 2D physics queries (not the real engine): rays against box colliders as axis-aligned boxes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance, fraction;
    }

    public static class Physics2D
    {
        // Nearest hit, or a hit with no collider.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = ~0)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        // Enabled BoxCollider2Ds on active objects whose layer is in the mask, sorted by distance. A ray that
        // starts inside a box hits it at distance 0 with the normal against the ray.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = ~0)
        {
            Vector2 d = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (GameObject g in Host.objects)
            {
                // The default mask ~0 lets every layer through, Ignore Raycast included; Unity's
                // own default for these queries leaves that layer out.
                if (!g.activeInHierarchy || (layerMask & 1 << g.layer) == 0) continue;
                foreach (Component c in g.components)
                {
                    // Only BoxCollider2D shapes are tested here, while Unity's queries hit every
                    // enabled Collider2D shape.
                    if (!(c is BoxCollider2D box) || !box.enabled) continue;
                    Bounds b = box.bounds;
                    float[] o = { origin.x, origin.y }, dir = { d.x, d.y }, lo = { b.center.x - b.extents.x, b.center.y - b.extents.y }, hi = { b.center.x + b.extents.x, b.center.y + b.extents.y };
                    float near = float.NegativeInfinity, far = float.PositiveInfinity;
                    Vector2 normal = Vector2.zero;
                    bool miss = false;
                    for (int i = 0; i < 2; i++)
                    {
                        if (dir[i] == 0)
                        {
                            miss |= o[i] < lo[i] || o[i] > hi[i];
                            continue;
                        }
                        float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
                        if (Math.Min(t1, t2) > near)
                        {
                            near = Math.Min(t1, t2);
                            normal = i == 0 ? new Vector2(-Math.Sign(dir[i]), 0) : new Vector2(0, -Math.Sign(dir[i]));
                        }
                        far = Math.Min(far, Math.Max(t1, t2));
                    }
                    if (miss || near > far || far <= 0 || near > distance) continue;
                    RaycastHit2D hit = new RaycastHit2D { collider = box };
                    if (near <= 0)
                    {
                        hit.point = origin;
                        hit.normal = Math.Abs(d.x) >= Math.Abs(d.y) ? new Vector2(-Math.Sign(d.x), 0) : new Vector2(0, -Math.Sign(d.y));
                    }
                    else
                    {
                        hit.distance = near;
                        hit.point = origin + d * near;
                        hit.normal = normal;
                        hit.fraction = float.IsInfinity(distance) ? 0 : near / distance;
                    }
                    hits.Add(hit);
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        // Position + offset*scale, size*|scale|; rotation ignored.
        public Bounds bounds
        {
            get
            {
                // This cast throws for any Collider2D that is not a BoxCollider2D; in Unity,
                // bounds works for every collider type.
                Vector2 size = ((BoxCollider2D)this).size;
                Vector3 s = transform.lossyScale;
                return new Bounds((Vector2)transform.position + Vector2.Scale(offset, s), new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return Math.Abs(point.x - b.center.x) <= b.extents.x && Math.Abs(point.y - b.center.y) <= b.extents.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        static string[] layers;

        // The names listed under "layers:" in ProjectSettings/TagManager.asset, index = line; -1 if absent.
        public static int NameToLayer(string layerName)
        {
            if (layers == null)
            {
                // The list is read once from the output folder and kept, and a missing file makes
                // this throw instead of giving -1 as Unity does.
                string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));
                layers = lines.SkipWhile(l => l.Trim() != "layers:").Skip(1).TakeWhile(l => l.TrimStart().StartsWith("-")).Select(l => l.Trim().Substring(1).Trim()).ToArray();
            }
            return Array.IndexOf(layers, layerName);
        }
    }
}
