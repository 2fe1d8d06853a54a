/*
 * Each frame, enables imageFond only while the first Button found on this object or its children
 * is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValidQCM : MonoBehaviour
{
    Button button;
    public Image imageFond;


    void Start()
    {
        button = GetComponentInChildren<Button>();
    }


    void Update()
    {

        imageFond.enabled = button.interactable;
    }

}
