/*
 * Keeps an eight-color palette, loaded from one of two serialized arrays, and paints tagged UI
 * images with it. Start registers option0 under key 0 and option1 under key 1, then loads palette
 * 1. switch_color copies the chosen array into the eight color fields. apply_color walks every
 * object tagged "panel_color" and sets its Image color from the field that matches the object's
 * panel_color tag_color string. Call switch_color before apply_color for a new palette to show,
 * because apply_color reads only the fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Color_gestion : MonoBehaviour

{
    public int option_color;

    public Color fond_vert;
    public Color fond_vert_fonce;
    public Color fond_bleu;
    public Color fond_bleu_fonce;

    public Color boutton_orange;
    public Color boutton_orange_fonce;
    public Color boutton_rouge;
    public Color boutton_rouge_fonce;

    public Color[] option0;
    public Color[] option1;

    private static Dictionary<string, int> cz;

    /// <summary>
    /// Maps a palette key to its color array; only keys 0 and 1 are added, so any other key makes
    /// switch_color throw KeyNotFoundException.
    /// </summary>
    public Dictionary<int, Color[]> table_Color = new Dictionary<int, Color[]>();

    void Start()
    {
        table_Color.Add(0, option0);
        table_Color.Add(1, option1);

        switch_color(1);
    }

    public void switch_color(int i)
    {
        // The array must hold at least eight colors, in field order: index 0 goes to fond_vert
        // through index 7 to boutton_rouge_fonce. Fewer entries throw IndexOutOfRangeException.
        Color[] temp = table_Color[i];
        fond_vert = temp[0];
        fond_vert_fonce = temp[1];
        fond_bleu = temp[2];
        fond_bleu_fonce = temp[3];
        boutton_orange = temp[4];
        boutton_orange_fonce = temp[5];
        boutton_rouge = temp[6];
        boutton_rouge_fonce = temp[7];
    }

    public void apply_color()
    {
        // Each tagged object needs both a panel_color and an Image component. A tag_color string
        // that matches no case leaves that image unchanged.
        GameObject[] taggedGOs = GameObject.FindGameObjectsWithTag("panel_color");
        foreach (GameObject go in taggedGOs)
        {
            switch (go.GetComponent<panel_color>().tag_color)
            {
                case "bleu":
                    go.GetComponent<Image>().color = fond_bleu;
                    break;
                case "vert":
                    go.GetComponent<Image>().color = fond_vert;
                    break;
                case "bleu_fonce":
                    go.GetComponent<Image>().color = fond_bleu_fonce;
                    break;
                case "vert_fonce":
                    go.GetComponent<Image>().color = fond_vert_fonce;
                    break;
                case "orange":
                    go.GetComponent<Image>().color = boutton_orange;
                    break;
                case "orange_fonce":
                    go.GetComponent<Image>().color = boutton_orange_fonce;
                    break;
                case "rouge":
                    go.GetComponent<Image>().color = boutton_rouge;
                    break;
                case "rouge_fonce":
                    go.GetComponent<Image>().color = boutton_rouge_fonce;
                    break;
                default:
                    break;
            }
        }
    }
}
