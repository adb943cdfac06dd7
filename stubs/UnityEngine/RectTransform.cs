// Stand-in for the Unity engine's RectTransform: a Transform with a rectangle laid out in its parent's rectangle.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0 }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>Position of the pivot relative to the anchors; kept as the local position here.</summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            set { localPosition = value; }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta = sizeDelta - offset;
                anchoredPosition = anchoredPosition + new Vector2(offset.x * (1f - pivot.x), offset.y * (1f - pivot.y));
            }
        }

        /// <summary>The rectangle around the pivot: sizeDelta plus the share of the parent's size between the anchors.</summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = parentTr is RectTransform p ? p.rect.size : Vector2.zero;
                float width = sizeDelta.x + parentSize.x * (anchorMax.x - anchorMin.x);
                float height = sizeDelta.y + parentSize.y * (anchorMax.y - anchorMin.y);
                return new Rect(-pivot.x * width, -pivot.y * height, width, height);
            }
        }

        /// <summary>Sets the width (the only axis here), keeping the anchors.</summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = parentTr is RectTransform p ? p.rect.size : Vector2.zero;
            sizeDelta.x = size - parentSize.x * (anchorMax.x - anchorMin.x);
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right corners in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 p = position;
            fourCornersArray[0] = new Vector3(p.x + r.x, p.y + r.y, p.z);
            fourCornersArray[1] = new Vector3(p.x + r.x, p.y + r.y + r.height, p.z);
            fourCornersArray[2] = new Vector3(p.x + r.x + r.width, p.y + r.y + r.height, p.z);
            fourCornersArray[3] = new Vector3(p.x + r.x + r.width, p.y + r.y, p.z);
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
            {
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                pivot = r.pivot;
                sizeDelta = r.sizeDelta;
            }
        }
    }
}
