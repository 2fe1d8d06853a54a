// Stand-in for UnityEngine.UI layout: ScrollRect and LayoutElement keep their values (no layout pass).
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;
        [SerializeField] private float m_HorizontalNormalizedPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        /// <summary>
        /// In Unity this position is computed from the content's bounds, and setting it scrolls the
        /// content. Here the value is only stored, with no layout behind it.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = value; }
        }
        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            set { m_HorizontalNormalizedPosition = value; }
        }
    }

    public class LayoutElement : MonoBehaviour
    {
        [SerializeField] private float m_FlexibleWidth = -1f;
        [SerializeField] private float m_FlexibleHeight = -1f;

        public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
    }
}
