// Stand-in for the Unity engine (UnityEngine): Transform with parent/child hierarchy and TRS math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform p;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // Setting parent keeps the local values (as NGUI's AddChild does).
        public Transform parent
        {
            get => p;
            // Unity's own parent setter instead rewrites the local values so that world position,
            // rotation and scale stay as they were.
            set
            {
                if (ReferenceEquals(value, p)) return;
                bool was = go.activeInHierarchy;
                p?.children.Remove(this);
                p = value;
                p?.children.Add(this);
                Engine.ActivationChanged(go, was);
            }
        }
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public void DetachChildren() { foreach (var c in children.ToArray()) c.parent = null; }
        public Transform FindChild(string n) { foreach (var c in children) if (c.go.name == n) return c; return null; }
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/')) { t = t.FindChild(part); if (t is null) return null; }
            return t;
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Vector3 TransformPoint(Vector3 v)
        {
            var q = localPosition + localRotation * Vector3.Scale(v, localScale);
            return p is null ? q : p.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 v)
        {
            var q = Quaternion.Inverse(localRotation) * ((p is null ? v : p.InverseTransformPoint(v)) - localPosition);
            return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
        }

        public Vector3 position
        {
            get => p is null ? localPosition : p.TransformPoint(localPosition);
            set => localPosition = p is null ? value : p.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => p is null ? localRotation : p.rotation * localRotation;
            set => localRotation = p is null ? value : Quaternion.Inverse(p.rotation) * value;
        }
        public Vector3 lossyScale => p is null ? localScale : Vector3.Scale(p.lossyScale, localScale);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    }
}
