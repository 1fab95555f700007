// Stand-in for the engine's Transform and RectTransform: a hierarchy with positions, no rendering maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		internal Transform parentTransform;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation;

		public Vector3 position
		{
			// World position here is the parents' local positions added up, ignoring their
			// rotation and scale, unlike Unity, which applies both.
			get { return (object)parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = (object)parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			Detach();
			parentTransform = newParent;
			gameObject.isAsset = false;
			if ((object)newParent == null)
				Engine.Roots.Add(gameObject);
			else
				newParent.children.Add(this);
			position = world;
			Engine.Wake(gameObject);
		}

		internal void Detach()
		{
			if ((object)parentTransform == null)
				Engine.Roots.Remove(gameObject);
			else
				parentTransform.children.Remove(this);
			parentTransform = null;
		}

		public Transform FindChild(string name)
		{
			foreach (Transform child in children)
				if (child.name == name)
					return child;
			// A name with no matching child gives a new GameObject's transform here, unlike
			// Unity's Find, which gives null.
			return new GameObject(name, this, false).transform;
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
				t = t.FindChild(part);
			return t;
		}

		public void SetAsFirstSibling()
		{
			MoveSibling(0);
		}

		public void SetAsLastSibling()
		{
			MoveSibling(-1);
		}

		void MoveSibling(int index)
		{
			if ((object)parentTransform == null)
			{
				if (Engine.Roots.Remove(gameObject))
					Engine.Roots.Insert(index < 0 ? Engine.Roots.Count : index, gameObject);
			}
			else
			{
				parentTransform.children.Remove(this);
				parentTransform.children.Insert(index < 0 ? parentTransform.children.Count : index, this);
			}
		}

		public bool IsChildOf(Transform other)
		{
			for (Transform t = this; (object)t != null; t = t.parentTransform)
				if (ReferenceEquals(t, other))
					return true;
			return false;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect
		{
			get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}
}
