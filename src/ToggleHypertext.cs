/*
 * switchToggle inverts toggle.isOn, and the Toggle setter then fires its onValueChanged listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleHypertext : MonoBehaviour
{
    public Toggle toggle;

    public void switchToggle()
    {
        if (toggle.isOn)
        {
            toggle.isOn = false;
        }
        else if (!toggle.isOn)
        {
            toggle.isOn = true;
        }
    }
}
