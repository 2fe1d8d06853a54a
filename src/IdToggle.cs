/*
 * Shows a toggle's chapter name for the unit selected in CreatQuestion, with its available
 * question count, and records or clears that chapter in chapSelected when toggled.
 */
using UnityEngine;
using UnityEngine.UI;

public class IdToggle : MonoBehaviour {

    public GameObject b;
    CreatQuestion creatQuestion;
    Text text;
    public Toggle toggle;
    int ligne;
    public int colonne;
    // Use this for initialization
    void Start()
    {
        creatQuestion = GameObject.Find("Question").GetComponent<CreatQuestion>();
        text = this.GetComponentInChildren<Text>();
        toggle = this.GetComponent<Toggle>();
    }

    // Update is called once per frame
    void Update()
    {
        // Re-read every frame; chapitreSelected uses the last value read.
        ligne = creatQuestion.indexUe;
        text.text = creatQuestion.chapTab[ligne, colonne] + " (" + creatQuestion.chapTabNbreQuestionDispo[ligne, colonne] + ")";

    }

    public void chapitreSelected()
    {
        if (toggle.isOn)
        {
            // chapSelected has one slot per column, so each toggle writes only its own slot.
            creatQuestion.chapSelected[colonne] = creatQuestion.chapTab[ligne, colonne];
        }
        else
        {
            creatQuestion.chapSelected[colonne] = null;
        }

    }
}
