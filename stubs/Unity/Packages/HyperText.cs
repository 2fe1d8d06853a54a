// Stand-in for the Candlelight HyperText package: HyperText (a UI Text), the shared HyperTextStyles
// asset with its quad and custom text styles, and RichTextStyle. No markup rendering.
using System.Collections.Generic;
using UnityEngine;

namespace Candlelight
{
    public struct RichTextStyle
    {
        public RichTextStyle(float sizeScalar, FontStyle fontStyle)
        {
            SizeScalar = sizeScalar;
            FontStyle = fontStyle;
        }

        public float SizeScalar { get; }
        public FontStyle FontStyle { get; }
    }
}

namespace Candlelight.UI
{
    public class HyperText : UnityEngine.UI.Text
    {
        public HyperTextStyles Styles { get; set; }

        // With a style sheet, the text takes the sheet's font size.
        public override int fontSize { get => Styles != null ? Styles.FontSize : base.fontSize; set => base.fontSize = value; }
    }

    public class HyperTextStyles : Object
    {
        public struct Quad
        {
            public Quad(Sprite sprite, string className, float sizeScalar, float verticalOffset,
                bool shouldRespectColorization, string linkId, string linkClassName)
            {
                Sprite = sprite;
                ClassName = className;
                SizeScalar = sizeScalar;
                VerticalOffset = verticalOffset;
                ShouldRespectColorization = shouldRespectColorization;
                LinkId = linkId;
                LinkClassName = linkClassName;
            }

            public Sprite Sprite { get; }
            public string ClassName { get; }
            public float SizeScalar { get; }
            public float VerticalOffset { get; }
            public bool ShouldRespectColorization { get; }
            public string LinkId { get; }
            public string LinkClassName { get; }
        }

        public struct Text
        {
            public Text(string tag, RichTextStyle textStyle, float verticalOffset)
            {
                Tag = tag;
                TextStyle = textStyle;
                VerticalOffset = verticalOffset;
            }

            public string Tag { get; }
            public RichTextStyle TextStyle { get; }
            public float VerticalOffset { get; }
        }

        private readonly List<Quad> quads = new List<Quad>();
        private readonly List<Text> customTextStyles = new List<Text>();

        public Font Font { get; set; }
        public int FontSize { get; set; } = 16;
        public Color DefaultTextColor { get; set; } = Color.black;

        // Get* fill the given list with a copy of the sheet's styles; Set* replace them with a copy of the list.
        public void GetQuadStyles(List<Quad> list) { list.Clear(); list.AddRange(quads); }
        public void SetQuadStyles(List<Quad> list) { quads.Clear(); quads.AddRange(list); }
        public void GetCustomTextStyles(List<Text> list) { list.Clear(); list.AddRange(customTextStyles); }
        public void SetCustomTextStyles(List<Text> list) { customTextStyles.Clear(); customTextStyles.AddRange(list); }
    }
}
