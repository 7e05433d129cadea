// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy, local and world placement with real math,
// and the RectTransform anchoring model. Every GameObject of the stand-in carries a RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        /// <summary>
        /// Only this transform's own local setters raise the flag in this stub, so moving a parent
        /// leaves its children's hasChanged untouched; in Unity a change that moves a child in the
        /// world sets its flag too.
        /// </summary>
        public bool hasChanged { get; set; }
        public Vector3 localPosition { get { return localPos; } set { localPos = value; hasChanged = true; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; hasChanged = true; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentTr == null ? localPos : parentTr.TransformPoint(localPos); }
            set { localPosition = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTr == null ? localRot : parentTr.rotation * localRot; }
            set { localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
            return parentTr == null ? v : parentTr.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentTr == null ? p : parentTr.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRot) * (v - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }
        public Vector3 InverseTransformVector(Vector3 v) { return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero); }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Translate(Vector3 d) { Translate(d, Space.Self); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Translate(Vector3 d, Space relativeTo) { position += relativeTo == Space.World ? d : TransformDirection(d); }
        public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 euler, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (relativeTo == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle) { localRotation = localRot * Quaternion.AngleAxis(angle, axis); }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        /// <summary>
        /// The rotation is the shortest turn from forward to the target, with no world-up vector,
        /// so the roll around the view axis can differ from Unity, whose LookAt keeps the
        /// transform's up pointing toward Vector3.up.
        /// </summary>
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.FromToRotation(Vector3.forward, worldPosition - position); }
        public void LookAt(Transform target) { LookAt(target.position); }

        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public int GetSiblingIndex() { return parentTr == null ? Engine.RootIndex(go) : parentTr.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (parentTr == null) { Engine.SetRootIndex(go, index); return; }
            parentTr.children.Remove(this);
            parentTr.children.Insert(Math.Max(0, Math.Min(index, parentTr.children.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentTr) if (t == p) return true; return false; }
        public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null) || p.destroyed) p = null;
            if (p == parentTr) return;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (parentTr != null) parentTr.children.Remove(this);
            else Engine.RemoveRoot(go);
            parentTr = p;
            if (p != null) { p.children.Add(this); go.isAsset = p.go.isAsset; }
            else if (!go.isAsset) { go.sceneId = SceneManagement.SceneManager.ActiveSceneId; Engine.AddRoot(go); }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.ActivationChanged(go, wasActive);
        }

        public Transform Find(string path)
        {
            Transform t = FindNoCreate(path);
            // Where Unity returns null for a missing path, an object marked as a placeholder in
            // this stub creates the missing children and returns the new end of the path.
            if (t == null && go.placeholder) t = Placeholders.CreatePath(this, path);
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }
        internal Transform FindNoCreate(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                if (part == "..") { t = t.parentTr; if (t == null) return null; continue; }
                Transform next = null;
                foreach (Transform c in t.children) if (c.go.name == part && !c.destroyed) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
    }

    public enum Space { World, Self }

    public partial class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }
        public enum Axis { Horizontal, Vertical }

        Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f), pivotV = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaV = new Vector2(100f, 100f);

        RectTransform parentRect { get { return parentTr as RectTransform; } }
        Vector2 ParentSize { get { return parentRect == null ? Vector2.zero : parentRect.rect.size; } }
        Vector2 AnchorReference
        {
            get
            {
                if (parentRect == null) return Vector2.zero;
                Rect pr = parentRect.rect;
                Vector2 a = new Vector2(Mathf.LerpUnclamped(anchorMinV.x, anchorMaxV.x, pivotV.x), Mathf.LerpUnclamped(anchorMinV.y, anchorMaxV.y, pivotV.y));
                return pr.position + Vector2.Scale(a, pr.size);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize, anchorMaxV - anchorMinV) + sizeDeltaV;
                return new Rect(-pivotV.x * size.x, -pivotV.y * size.y, size.x, size.y);
            }
        }
        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPos - AnchorReference; }
            set { Vector2 r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPos.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPos.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPos.x, localPos.y, value.z); }
        }
        public Vector2 sizeDelta { get { return sizeDeltaV; } set { sizeDeltaV = value; } }
        public Vector2 pivot
        {
            get { return pivotV; }
            set { Vector2 a = anchoredPosition; pivotV = value; anchoredPosition = a; }
        }
        public Vector2 anchorMin { get { return anchorMinV; } set { Keep(() => anchorMinV = value); } }
        public Vector2 anchorMax { get { return anchorMaxV; } set { Keep(() => anchorMaxV = value); } }
        void Keep(Action change) { Vector2 a = anchoredPosition; change(); anchoredPosition = a; }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDeltaV, pivotV); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta = sizeDeltaV - d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivotV);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDeltaV, Vector2.one - pivotV); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta = sizeDeltaV + d;
                anchoredPosition += Vector2.Scale(d, pivotV);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 s = sizeDeltaV;
            s[i] = size - ParentSize[i] * (anchorMaxV[i] - anchorMinV[i]);
            sizeDelta = s;
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            Vector2 amin = anchorMinV, amax = anchorMaxV;
            amin[axis] = end ? 1 : 0; amax[axis] = end ? 1 : 0;
            anchorMinV = amin; anchorMaxV = amax;
            Vector2 s = sizeDeltaV; s[axis] = size; sizeDeltaV = s;
            Vector2 a = anchoredPosition;
            a[axis] = end ? -inset - size * (1 - pivotV[axis]) : inset + size * pivotV[axis];
            anchoredPosition = a;
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            // An array with fewer than four elements throws IndexOutOfRangeException here, whereas
            // Unity logs an error and leaves the array as it is.
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }
}
