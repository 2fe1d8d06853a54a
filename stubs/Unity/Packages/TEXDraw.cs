// Stand-in for the TEXDraw package: a UI text component for LaTeX (keeps its text, no typesetting).
using UnityEngine;
using UnityEngine.UI;

public class TEXDraw : MaskableGraphic
{
    [SerializeField] private string m_Text = "";
    [SerializeField] private float m_Size = 16f;
    [SerializeField] private int m_FontIndex = -1;

    public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    public float size { get { return m_Size; } set { m_Size = value; } }
    public int fontIndex { get { return m_FontIndex; } set { m_FontIndex = value; } }
}
