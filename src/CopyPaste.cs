/*
 * Moves text between an input field, a TEXDraw display and the system clipboard: import writes to
 * the clipboard and export reads from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CopyPaste : MonoBehaviour
{
    public InputField input;
    public TEXDraw td;
    public void assignTD()
    {
        td.text = input.text;
    }

    public void import()
    {
        GUIUtility.systemCopyBuffer = input.text;
    }

    public void export()
    {
        input.text = GUIUtility.systemCopyBuffer;
    }

}
