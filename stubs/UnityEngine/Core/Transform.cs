// Stand-in for Unity's Transform (own code, written from the game's callers).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 lp = new Vector3(0f, 0f, 0f);
        private Quaternion lr = new Quaternion(0f, 0f, 0f, 1f);
        private Vector3 ls = new Vector3(1f, 1f, 1f);

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = QMath.Norm(value); } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return QMath.ToEuler(lr); } set { lr = QMath.Euler(value.x, value.y, value.z); } }

        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? lr : QMath.Mul(parentT.rotation, lr); }
            set { lr = parentT == null ? QMath.Norm(value) : QMath.Norm(QMath.Mul(QMath.Inverse(parentT.rotation), value)); }
        }
        public Vector3 eulerAngles { get { return QMath.ToEuler(rotation); } set { rotation = QMath.Euler(value.x, value.y, value.z); } }
        public Vector3 lossyScale
        {
            // Parent and local scales are multiplied per axis and rotation is ignored, unlike
            // Unity, whose lossyScale takes rotated parents into account.
            get { return parentT == null ? ls : QMath.Scale(parentT.lossyScale, ls); }
        }
        public Vector3 forward { get { return QMath.Rotate(rotation, new Vector3(0f, 0f, 1f)); } set { rotation = QMath.LookRotation(value, new Vector3(0f, 1f, 0f)); } }
        public Vector3 right { get { return QMath.Rotate(rotation, new Vector3(1f, 0f, 0f)); } }
        public Vector3 up { get { return QMath.Rotate(rotation, new Vector3(0f, 1f, 0f)); } }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// A transform without a parent always reports index 0 and SetSiblingIndex leaves it in
        /// place, unlike Unity, which orders the root objects of a scene.
        /// </summary>
        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
        public void SetSiblingIndex(int i) { if (parentT == null) return; parentT.children.Remove(this); parentT.children.Insert(Math.Max(0, Math.Min(i, parentT.children.Count)), this); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == (object)parentT) return;
            if (p != null && p.IsChildOf(this)) return;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.ParentChanged(go, wasActive);
        }
        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                Transform found = null;
                foreach (var c in t.children) if (c.go.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = QMath.Add(lp, QMath.Rotate(lr, QMath.Scale(ls, p)));
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            var v = QMath.Rotate(QMath.Inverse(lr), QMath.Sub(p, lp));
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 d) { return QMath.Rotate(rotation, d); }
        public Vector3 InverseTransformDirection(Vector3 d) { return QMath.Rotate(QMath.Inverse(rotation), d); }

        public void Translate(Vector3 t) { Translate(t.x, t.y, t.z); }
        public void Translate(float x, float y, float z) { position = QMath.Add(position, QMath.Rotate(rotation, new Vector3(x, y, z))); }
        public void Rotate(Vector3 e) { Rotate(e.x, e.y, e.z); }
        public void Rotate(float x, float y, float z) { localRotation = QMath.Mul(lr, QMath.Euler(x, y, z)); }
        public void Rotate(Vector3 axis, float angle) { localRotation = QMath.Mul(lr, QMath.AngleAxis(angle, axis)); }
        public void LookAt(Transform target) { LookAt(target.position, new Vector3(0f, 1f, 0f)); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, new Vector3(0f, 1f, 0f)); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = QMath.Sub(worldPosition, position);
            if (d.x == 0f && d.y == 0f && d.z == 0f) return;
            rotation = QMath.LookRotation(d, worldUp);
        }
    }
}
