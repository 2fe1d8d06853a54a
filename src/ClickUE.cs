/*
 * Drives one UE toggle button. At start it looks up the shared Canvas and Question objects by
 * name, reads its own label and joins its parent's toggle group, then marks itself selected if it
 * is the first UE of either semester. A click mirrors the toggle state on a highlight image,
 * passes the UE label to CreatQuestion to load its chapters, and clears every visible chapter
 * toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClickUE : MonoBehaviour
{
    //Definitions des variables
    CanvasGestion canvasGestion;
    public CreatQuestion creatQuestion;    
    public AddChap addChap;    

    public string textUE;
    public Image[] image;
    public Toggle toggle;    
    
    // Start is called before the first frame update
    void Start()
    {
        //Affecte les variables
        canvasGestion = GameObject.Find("Canvas").GetComponent<CanvasGestion>();
        creatQuestion = GameObject.Find("Question").GetComponent<CreatQuestion>();
        addChap = GameObject.Find("Canvas").GetComponentInChildren<AddChap>();

        textUE = GetComponentInChildren<Text>().text;
        image = GetComponentsInChildren<Image>();
        toggle = GetComponent<Toggle>();
        toggle.group = GetComponentInParent<ToggleGroup>();

        activFirstUE();
    }

    // Update is called once per frame
    private void Update()
    {        
    }

    // Actions à executer lorsque l'on clique sur une UE
    public void OnClickUE()
    {
        if(toggle.isOn == true)
        {
            image[1].enabled = true;
        }
        else
        {
            image[1].enabled = false;
        }
        creatQuestion.ue = textUE;        
        creatQuestion.NewChapSelected();
        addChap.ToggleToFalse();
    }

    public void activFirstUE()
    {
        // tabUE[Length_UES1] is the first UE of the second semester, so each semester panel starts
        // with one UE selected.
        if (textUE == canvasGestion.tabUE[0] || textUE == canvasGestion.tabUE[canvasGestion.Length_UES1])
        {
            image[1].enabled = true;
            toggle.isOn = true;
        }
        
    }
}
