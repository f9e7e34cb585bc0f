// Stand-in for Unity's engine: Transform (local position/rotation/scale, the parent/child hierarchy and its world math).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		[NonSerialized] internal Vector3 lp, ls = Vector3.one;
		[NonSerialized] internal Quaternion lr = Quaternion.identity;
		[NonSerialized] internal Transform par;
		[NonSerialized] internal readonly List<Transform> kids = new List<Transform>();
		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 position {
			get { return (object)par == null ? lp : par.TransformPoint(lp); }
			set { lp = (object)par == null ? value : par.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return (object)par == null ? lr : par.rotation * lr; }
			set { lr = (object)par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Parent and local scales are multiplied component by component with no regard to
		/// rotation; Unity's lossyScale takes rotation into account, so the two differ under a
		/// rotated, non-uniformly scaled parent.
		/// </summary>
		public Vector3 lossyScale { get { return (object)par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }

		public Vector3 TransformPoint(Vector3 p) { Vector3 v = lp + lr * Vector3.Scale(ls, p); return (object)par == null ? v : par.TransformPoint(v); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			if ((object)par != null) p = par.InverseTransformPoint(p);
			return Vector3.Div(Quaternion.Inverse(lr) * (p - lp), ls);
		}


		public Transform parent { get { return par; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) { SetParent(p, worldPositionStays, true); }
		internal void SetParent(Transform p, bool worldPositionStays, bool refresh) {
			if (ReferenceEquals(p, par)) return;
			for (Transform a = p; (object)a != null; a = a.par) if (ReferenceEquals(a, this)) { Debug.LogError("SetParent: " + name + " can't be its own ancestor"); return; }
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			if ((object)par != null) par.kids.Remove(this);
			par = p;
			if ((object)p != null) p.kids.Add(this);
			if (worldPositionStays) {
				lp = (object)p == null ? wp : p.InverseTransformPoint(wp);
				lr = (object)p == null ? wr : Quaternion.Inverse(p.rotation) * wr;
				ls = (object)p == null ? ws : Vector3.Div(ws, p.lossyScale);
			}
			if (refresh && was != go.activeInHierarchy) Loop.RefreshTree(go);
		}
		public Transform root { get { Transform t = this; while ((object)t.par != null) t = t.par; return t; } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index) { return kids[index]; }
		public int GetSiblingIndex() { return (object)par == null ? Loop.RootIndex(this) : par.kids.IndexOf(this); }
		/// <summary>
		/// A root transform keeps its place in this stub, unlike Unity, which reorders root objects
		/// within the scene.
		/// </summary>
		public void SetSiblingIndex(int index) {
			if ((object)par == null) return;
			par.kids.Remove(this);
			par.kids.Insert(Math.Max(0, Math.Min(index, par.kids.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public bool IsChildOf(Transform p) { for (Transform t = this; (object)t != null; t = t.par) if (ReferenceEquals(t, p)) return true; return false; }
		public void DetachChildren() { foreach (Transform k in kids.ToArray()) k.SetParent(null, true); }
		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform k in t.kids) if (!k.destroyed && k.name == part) { next = k; break; }
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }
		// Walks children by index, as Unity does: reparenting inside the loop does not throw.
		public IEnumerator GetEnumerator() { for (int i = 0; i < kids.Count; i++) yield return kids[i]; }
	}
}
