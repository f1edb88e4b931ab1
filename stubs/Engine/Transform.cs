// Stand-in for Unity's UnityEngine.Transform and UnityEngine.RectTransform: the parent/child tree and plain
// position values. World position is the parent's position plus localPosition (no rotation or scale maths);
// rotation is kept as given.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform m_Parent;
        private Vector3 m_LocalPosition;
        private Vector3 m_LocalScale = Vector3.one;
        private Quaternion m_Rotation = Quaternion.identity;

        public Vector3 position
        {
            get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = (object)m_Parent == null ? value : value - m_Parent.position; }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 lossyScale
        {
            get
            {
                if ((object)m_Parent == null)
                {
                    return m_LocalScale;
                }
                // Unity's lossyScale also takes the parents' rotations into account, but here it
                // is the plain per-axis product of the scales up the tree. A child with localScale
                // (2,1,1) under a parent with lossyScale (3,3,1) gets (6,3,1), however either one
                // is rotated.
                Vector3 p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        public Quaternion rotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value; }
        }

        public Vector3 eulerAngles
        {
            get { return m_Rotation.eulerAngles; }
            set { m_Rotation = Quaternion.Euler(value); }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here, where
            // Unity throws a UnityException.
            return children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        // worldPositionStays keeps the world position and scale; else the local values stay.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (IsNull(p))
            {
                p = null;
            }
            if (ReferenceEquals(p, m_Parent))
            {
                return;
            }
            for (Transform t = p; (object)t != null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Engine.Warn("SetParent: " + name + " cannot be its own descendant");
                    return;
                }
            }
            Vector3 world = position;
            Vector3 scale = lossyScale;
            if ((object)m_Parent != null)
            {
                m_Parent.children.Remove(this);
            }
            m_Parent = p;
            if ((object)p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
            }
            if ((object)gameObject != null)
            {
                Engine.Refresh(gameObject);
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        // A child by name, or a path of names "a/b", among all children (active or not).
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            // Unity's InverseTransformPoint also undoes this transform's rotation. Here only the
            // offset from position is divided per axis by lossyScale, so (5,2,0) seen from a
            // transform at (1,0,0) with scale (2,2,2) gives (2,1,0).
            Vector3 d = position - this.position;
            Vector3 s = lossyScale;
            return new Vector3(Divide(d.x, s.x), Divide(d.y, s.y), Divide(d.z, s.z));
        }

        // Over a snapshot of the children.
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal virtual void CopyValuesFrom(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalScale = source.m_LocalScale;
            m_Rotation = source.m_Rotation;
        }

        // This transform takes old's place in the tree (RectTransform replacing a plain Transform).
        internal void TakePlaceOf(Transform old)
        {
            m_Parent = old.m_Parent;
            if ((object)m_Parent != null)
            {
                m_Parent.children[m_Parent.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (Transform child in children)
            {
                child.m_Parent = this;
            }
            old.children.Clear();
            old.m_Parent = null;
        }

        internal void DetachFromParent()
        {
            if ((object)m_Parent != null)
            {
                m_Parent.children.Remove(this);
                m_Parent = null;
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        // Centred on the pivot, sizeDelta big.
        public Rect rect
        {
            get { return new Rect(-m_SizeDelta.x / 2f, -m_SizeDelta.y / 2f, m_SizeDelta.x, m_SizeDelta.y); }
        }

        internal override void CopyValuesFrom(Transform source)
        {
            base.CopyValuesFrom(source);
            RectTransform rt = source as RectTransform;
            if ((object)rt != null)
            {
                m_SizeDelta = rt.m_SizeDelta;
            }
        }
    }
}
