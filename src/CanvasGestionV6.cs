/*
 * Switches a whole group of GameObjects at once: one method activates every entry of tabElement,
 * the other deactivates every entry, in array order.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasGestionV6 : MonoBehaviour
{
    public GameObject[] tabElement;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void swicthElement_On(){
        for(int i=0;i<tabElement.Length;i++){
            tabElement[i].SetActive(true);
        }
    }

    public void swicthElement_Off(){
        for(int i=0;i<tabElement.Length;i++){
            tabElement[i].SetActive(false);
        }
    }
}
