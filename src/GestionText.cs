/*
 * Applies a shared HyperText style's font and size to every Text and TEXDraw under a canvas,
 * inactive ones included, and lets buttons step the size by 2.
 */
using UnityEngine;
using UnityEngine.UI;
using Candlelight.UI;

public class GestionText : MonoBehaviour
{
    public GameObject canvas;
    [SerializeField] int fontSize;
    [SerializeField] Font font;
    [SerializeField] Color color;

    public HyperTextStyles baseStyle;
    // Ajout Pour prefab fixe
    [SerializeField]
    GameObject[] prefab_tab;

    void Awake()
    {
       // The style's values replace the serialized font, size and color.
       font = baseStyle.Font;
        fontSize = baseStyle.FontSize;
        color = baseStyle.DefaultTextColor;
        ajustFont();
        ajustFontSize();

    }

    /// <summary>
    /// Grows while below 21, so 15 reaches 21 and 20 reaches 22.
    /// </summary>
    public void FonSizeUP()
    {
        if(fontSize < 21)
        {
            fontSize +=2;
        }

        ajustFontSize();
    }

    public void FonSizeDown()
    {
        // Shrinks while above 15, so 21 goes down to 15.
        if (fontSize > 15)
        {
            fontSize -=2;
        }

        ajustFontSize();
    }

    
    void ajustFontSize()
    {
        // The size is also written back into the shared style; Text tagged textFixe keeps its
        // size, but every Text gets the font.
        baseStyle.FontSize = fontSize;
        foreach (Text text in canvas.GetComponentsInChildren<Text>(true))
        {
            if (text.gameObject.tag != "textFixe")
            {
                text.fontSize = fontSize;
            }
        }
        foreach(TEXDraw texDraw in canvas.GetComponentsInChildren<TEXDraw>(true))
        {
            texDraw.size = fontSize;
        }

    }
    void ajustFont()
    {
        foreach(Text text in canvas.GetComponentsInChildren<Text>(true))
        {
            text.font = font;
        }
    }
}
