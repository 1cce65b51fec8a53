// Stand-in for the engine's Transform and RectTransform: the object hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool wasLive = gameObject.live;
            if (_parent != null) _parent.children.Remove(this);
            else Runtime.roots.Remove(gameObject);
            _parent = p;
            if (p != null) p.children.Add(this);
            else if (Runtime.building || wasLive || gameObject.liveRoot) Runtime.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            Runtime.Refresh(gameObject);
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>Finds a child by name or by a path of names, inactive children included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform found = null;
                foreach (var c in t.children)
                    if (c.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return _parent != null ? _parent.TransformPoint(v) : v;
        }

        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 v = _parent != null ? _parent.InverseTransformPoint(w) : w;
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 position
        {
            get { return _parent != null ? _parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return _parent != null ? _parent.rotation * localRotation : localRotation; }
            set { localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir);
        }

        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
    }

    /// <summary>
    /// Only these three fields are kept and nothing reads them, so anchors and size never move the
    /// object here. In Unity, a RectTransform's anchors and sizeDelta place it within its parent's
    /// rectangle.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
    }
}
