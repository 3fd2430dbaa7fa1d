// Stand-in for Unity's Transform (not the real engine): local values, world values derived from the parent chain.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform p;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return p; } set { SetParent(value); } }
        public Transform root { get { return p == null ? this : p.root; } }
        public int childCount { get { return children.Count; } }

        public Vector3 position
        {
            get { return p == null ? localPosition : p.TransformPoint(localPosition); }
            set { localPosition = p == null ? value : p.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return p == null ? localRotation : p.rotation * localRotation; }
            set { localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
        }

        public Vector3 lossyScale { get { return p == null ? localScale : Vector3.Scale(p.lossyScale, localScale); } }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        Vector3 TransformPoint(Vector3 v)
        {
            v = localPosition + localRotation * Vector3.Scale(localScale, v);
            return p == null ? v : p.TransformPoint(v);
        }

        Vector3 InverseTransformPoint(Vector3 v)
        {
            if (p != null) v = p.InverseTransformPoint(v);
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        // Keeps world position and rotation unless worldPositionStays is false (then the local values stay).
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            p?.children.Remove(this);
            p = parent;
            p?.children.Add(this);
            // Only position and rotation are restored and localScale is left as it was, whereas
            // Unity also changes the local scale so the world scale stays.
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            Host.SyncTree(gameObject);
        }

        // Direct children only, inactive ones too.
        public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }
        public Transform GetChild(int index) { return children[index]; }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

        // By index, so children moved away while looping make the loop skip some.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }
}
