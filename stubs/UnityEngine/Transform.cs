/*
 * Stand-in for the engine's Transform and RectTransform (UnityEngine): a parent/child hierarchy
 * with local position, rotation and scale, and the world values derived from them. A
 * RectTransform's position is its centre on the screen, in pixels.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void CopyFrom(Transform other)
		{
			Attach(other.gameObject);
			localPosition = other.localPosition;
			localRotation = other.localRotation;
			localScale = other.localScale;
			parentTransform = other.parentTransform;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(other)] = this;
			children.AddRange(other.children);
			foreach (Transform c in children) c.parentTransform = this;
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null) t = t.parentTransform;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			// Only position and rotation are restored here, and localScale is left as it was, so
			// under a scaled parent the world scale changes; Unity also keeps the world scale when
			// worldPositionStays is true.
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
			}
			Standin.Player.Reparented(gameObject, wasActive);
		}

		public void SetAsLastSibling()
		{
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.Self ? rotation * translation : translation;
		}

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d);
		}

		public void LookAt(Transform target) { LookAt(target.position); }

		/// <summary>Finds a child by name, or a descendant by a path of names separated by slashes.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);

		/// <summary>
		/// Here this is just the local x and y, with anchors and pivot ignored; in Unity it is the
		/// pivot's offset from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		/// <summary>
		/// This is always centred on the local origin, as with a pivot of (0.5, 0.5), whereas
		/// Unity's rect moves with the pivot.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

		/// <summary>The area this element covers on the screen, in pixels.</summary>
		internal Rect ScreenRect
		{
			get
			{
				Vector3 p = position;
				Vector3 s = lossyScale;
				float w = sizeDelta.x * s.x, h = sizeDelta.y * s.y;
				UI.Canvas canvas = GetComponentInParent<UI.Canvas>();
				Camera cam = Camera.main;
				if (canvas != null && canvas.renderMode == RenderMode.WorldSpace && cam != null)
				{
					Vector3 a = cam.WorldToScreenPoint(p - new Vector3(w / 2, h / 2, 0));
					Vector3 b = cam.WorldToScreenPoint(p + new Vector3(w / 2, h / 2, 0));
					return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
				}
				return new Rect(p.x - w / 2, p.y - h / 2, w, h);
			}
		}
	}
}
