// Stand-in for UnityEngine.UI graphics: Graphic, MaskableGraphic, Text, Image, RawImage (no rendering).
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public virtual int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }

        // Sizes the RectTransform to the texture's pixels.
        public void SetNativeSize()
        {
            RectTransform rt = GetComponent<RectTransform>();
            if (m_Texture == null || rt == null) return;
            // Unity scales this size by the RawImage's uvRect. This stub has no uvRect and copies
            // the texture's pixel size unchanged.
            rt.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }
}
