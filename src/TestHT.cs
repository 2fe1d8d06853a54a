/*
 * Rebuilds a Candlelight HyperTextStyles sheet at startup. Start empties its custom text styles
 * and its quad styles, then registers newSprite as quad class "teststyle". test either swaps the
 * sprite in an existing quad with that class name, keeping the quad's other settings, or adds a
 * new quad sized from the sprite's height. It then sets a custom text style of the same size under
 * the same tag. Each change reads the whole list from the sheet, edits it, and writes it back with
 * the matching Set call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Candlelight;
using Candlelight.UI;


public class TestHT : MonoBehaviour
{
    public HyperTextStyles styleSheet;
    public Sprite newSprite;
    // Start is called before the first frame update
    void Start()
    {
        newListCustomStyle();
        newListQuad();

        test("teststyle", newSprite);
    }

    public void test(string NameQuad, Sprite newSprite)
    {
        // The sprite's height divided by 14, clamped to 1 to 8. For example, 56 px gives 4, 14 px
        // gives 1, and 200 px gives 14.3, clamped to 8.
        float sizeB = Mathf.Clamp(newSprite.rect.height / 14, 1, 8);
        List<HyperTextStyles.Quad> lstQuad = new List<HyperTextStyles.Quad>();

        styleSheet.GetQuadStyles(lstQuad);
        int indexStyle = lstQuad.FindIndex(q => q.ClassName == NameQuad);

        if (indexStyle >= 0)
        {
            lstQuad[indexStyle] = new HyperTextStyles.Quad(newSprite, lstQuad[indexStyle].ClassName, lstQuad[indexStyle].SizeScalar, lstQuad[indexStyle].VerticalOffset, lstQuad[indexStyle].ShouldRespectColorization, lstQuad[indexStyle].LinkId, lstQuad[indexStyle].LinkClassName);
            styleSheet.SetQuadStyles(lstQuad);
        }
        else
        {
            // A new quad is shifted down by 0.21 of its size; size 4 gives an offset of -0.84.
            lstQuad.Add(new HyperTextStyles.Quad(newSprite, NameQuad, sizeB, -sizeB * 0.21f, false, null, null));
            styleSheet.SetQuadStyles(lstQuad);
        }

        RichTextStyle myRichTextStyle = new RichTextStyle(sizeB, FontStyle.Normal);
        List<HyperTextStyles.Text> lstText = new List<HyperTextStyles.Text>();

        styleSheet.GetCustomTextStyles(lstText);
        indexStyle = lstText.FindIndex(q => q.Tag == NameQuad);

        if (indexStyle >= 0)
        {
            // The existing entry keeps its tag and vertical offset and takes the new size style.
            lstText[indexStyle] = new HyperTextStyles.Text(lstText[indexStyle].Tag, myRichTextStyle, lstText[indexStyle].VerticalOffset);
            styleSheet.SetCustomTextStyles(lstText);
        }
        else
        {
            lstText.Add(new HyperTextStyles.Text(NameQuad, myRichTextStyle, 0));
            styleSheet.SetCustomTextStyles(lstText);
        }
    }

   
    void newListCustomStyle()
    {
        List<HyperTextStyles.Text> lstText = new List<HyperTextStyles.Text>();

        styleSheet.GetCustomTextStyles(lstText);
        // Get fills the list, but Clear discards it, so Set leaves the sheet with no custom text
        // styles.
        lstText.Clear();

        styleSheet.SetCustomTextStyles(lstText);

    }



    public void newListQuad()
    {
        List<HyperTextStyles.Quad> lstQuad = new List<HyperTextStyles.Quad>();

        styleSheet.GetQuadStyles(lstQuad);
        lstQuad.Clear();
        styleSheet.SetQuadStyles(lstQuad);
    }
}
