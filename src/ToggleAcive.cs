/*
 * Shows or hides image to match toggleCible.isOn whenever changeImage is called; nothing in this
 * class calls changeImage itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleAcive : MonoBehaviour
{
    public Toggle toggleCible;
    public GameObject image;
    public int indexToggleSemestre;

    private void Start()
    {
        firstToggleOn();


    }

    public void changeImage()
    {
        if (toggleCible.isOn)
        {
            {
                image.SetActive(true);
            }
        }
        else
        {
            image.SetActive(false);
        }
    }

    void firstToggleOn()
    {
        if (toggleCible.isOn)
        {
        }
    }
}
