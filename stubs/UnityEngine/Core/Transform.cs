// Stand-in for Unity's Transform and RectTransform (UnityEngine): the parent/child tree and positions (no rotation in positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation, scale and place in the hierarchy; position = parent position + localPosition scaled by the parent.</summary>
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// None for an asset's root (right under the inactive root kept on load that holds the
        /// start program's prefabs), as a prefab asset has no parent in Unity.
        /// </summary>
        public Transform parent
        {
            get => parentTransform != null && parentTransform.parentTransform == null && !parentTransform.gameObject.activeSelf && parentTransform.gameObject.keptOnLoad ? null : parentTransform;
            set => SetParent(value, true);
        }

        /// <summary>The parent in the tree, the assets' holder included.</summary>
        internal Transform treeParent => parentTransform;

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale => parentTransform == null ? localScale : Mul(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + Mul(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform == null ? value : Div(value - parentTransform.position, parentTransform.lossyScale);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set
            {
                Quaternion p = parentTransform == null ? Quaternion.identity : parentTransform.rotation;
                localRotation = new Quaternion(-p.x, -p.y, -p.z, p.w) * value;
            }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Moves under the new parent (last child); keeps the world position and scale when asked; runs OnEnable/OnDisable if activity changes.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            SetParentRaw(parent, worldPositionStays);
            Engine.HierarchyChanged(gameObject, was);
        }

        internal void SetParentRaw(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Vector3 worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            AttachTo(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                localScale = parent == null ? worldScale : Div(worldScale, parent.lossyScale);
                rotation = worldRotation;
            }
        }

        internal void AttachTo(Transform parent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
        }

        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(System.Math.Clamp(index, 0, parentTransform.children.Count), this);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>The descendant at the path of child names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(child => child.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal void CopyLocal(Transform source)
        {
            localPosition = source.localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
        }

        /// <summary>Takes the other's parent, sibling index and children.</summary>
        internal void TakePlaceOf(Transform old)
        {
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            children = old.children;
            foreach (Transform child in children)
            {
                child.parentTransform = this;
            }
        }

        private static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        private static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    /// <summary>A Transform of a UI element: a size, and the anchored position (the local x and y).</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>The rectangle in local space, centred on the pivot.</summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }

    /// <summary>Screen to RectTransform conversions: the camera's screen-to-world map (a null camera: screen point = world point).</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            worldPoint.z = rect.position.z;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
            Vector3 scale = rect.lossyScale;
            Vector3 offset = world - rect.position;
            localPoint = new Vector2(scale.x == 0 ? 0 : offset.x / scale.x, scale.y == 0 ? 0 : offset.y / scale.y);
            return true;
        }
    }
}
