// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, sibling order, positions).
// A RectTransform's anchoredPosition is its local x/y; rect size is sizeDelta plus the stretched part of the parent's rect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        public Vector3 TransformPoint(Vector3 p)
        {
            var l = localPos + localRot * Vector3.Scale(localScl, p);
            return parentT == null ? l : parentT.TransformPoint(l);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var l = parentT == null ? w : parentT.InverseTransformPoint(w);
            return Div(Quaternion.Inverse(localRot) * (l - localPos), localScl);
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRot = localRot * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => localRot = localRot * Quaternion.AngleAxis(angle, axis);

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// The loop runs over a copy of the child list taken when it starts, so children moved or
        /// added during a foreach do not change what it visits. Unity's enumerator reads the live
        /// list by index, so reparenting children inside the loop skips some there.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// Unity refuses a parent that is this transform or lies below it, since that would form a
        /// loop. No such check is made here.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (destroyed) return;
            var g = go;
            bool was = g.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            var oldScene = root.go.sceneData;
            if (parentT != null) parentT.children.Remove(this); else g.sceneData?.roots.Remove(g);
            parentT = p;
            if (p != null) { p.children.Add(this); g.sceneData = null; }
            else { g.sceneData = oldScene; oldScene?.roots.Add(g); }
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                localScl = p == null ? ws : Div(ws, p.lossyScale);
            }
            bool now = g.activeInHierarchy;
            if (!was && now) Engine.Activate(g); else if (was && !now) Engine.Deactivate(g);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT != null) { children_Move(parentT.children, this, index); return; }
            var roots = go.sceneData?.roots; if (roots == null) return;
            children_Move(roots, go, index);
        }
        static void children_Move<T>(List<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // Finds a descendant by a path of names ("a/b"); on placeholder objects a missing child is added blank.
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                var next = t.children.FirstOrDefault(c => c.go.name == part && !c.destroyed);
                if (next == null)
                {
                    if (!t.go.isPlaceholder || t.destroyed) return null;
                    next = Placeholders.NewObject(part, t).transform;
                }
                t = next;
            }
            return t;
        }
        internal Transform FindRaw(string n)
        {
            var t = this;
            foreach (var part in n.Split('/')) { t = t.children.FirstOrDefault(c => c.go.name == part && !c.destroyed); if (t == null) return null; }
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 size = new Vector2(100, 100);
        internal Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition { get => new Vector2(localPos.x, localPos.y); set => localPos = new Vector3(value.x, value.y, localPos.z); }
        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 anchorMin { get => aMin; set => aMin = value; }
        public Vector2 anchorMax { get => aMax; set => aMax = value; }
        public Vector2 pivot { get => piv; set => piv = value; }
        Vector2 ParentSize => parentT is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                var s = size + new Vector2(ps.x * (aMax.x - aMin.x), ps.y * (aMax.y - aMin.y));
                return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(size, piv);
            set { var d = value - offsetMin; size -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - piv); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(size, Vector2.one - piv);
            set { var d = value - offsetMax; size += d; anchoredPosition += Vector2.Scale(d, piv); }
        }
    }
}
