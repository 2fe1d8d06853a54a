/*
 * Fills one semester panel with UE toggle buttons, using the panel's name to pick its slice of
 * creatQuestion.tabUE. It can later ask the first button it created to select itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AddUE : MonoBehaviour
{       
    //Definitions des variables
    public CanvasGestion canvasGestion; 
    public CreatQuestion creatQuestion;    

    public GameObject b;
    public Transform panel;
    public List<GameObject> prefabUe = new List<GameObject>();
    public IdToggle idToggle;

    private ClickUE clickUE;

    private void Start()
    {
        // Length_UES1 splits tabUE: with Length_UES1 = 4 and nine entries, PanelUES1 gets indices
        // 0 to 3 and PanelUES2 gets 4 to 8. A panel with any other name stays empty.
        if (panel.name == "PanelUES1")
        {
            for (int i = 0; i < canvasGestion.Length_UES1; i++)
            {
                CreateButonUE(creatQuestion.tabUE[i]);
            }
        }
        if (panel.name == "PanelUES2")
        {
            for (int i = canvasGestion.Length_UES1; i < creatQuestion.tabUE.Length; i++)
            {
                CreateButonUE(creatQuestion.tabUE[i]);
            }
        }
    }

    private void Update()
    {
        
    }

    //Création des boutons d'UE
    public void CreateButonUE(string chapText)
    {
        GameObject MyNC = Instantiate(b) as GameObject;
        MyNC.transform.SetParent(panel.transform, false);
        
        prefabUe.Add(MyNC);

        Toggle toggle = MyNC.GetComponentInChildren<Toggle>();
        Text ch = toggle.GetComponentInChildren<Text>();
        ch.text = chapText;
    }

    public void initialiseUE()
    {
        // Guard for an empty panel, where prefabUe[0] would throw.
        if (prefabUe.Count>0)
        {
            clickUE = prefabUe[0].GetComponent<ClickUE>();
            clickUE.activFirstUE();
        }
        
    }

}
