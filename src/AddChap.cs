/*
 * Creates 21 chapter toggle buttons once in Start and tags each one with its column. Every frame
 * it shows only those whose chapTab entry for CreatQuestion's current UE row is non-empty, and two
 * helpers set all child toggles off or on together.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddChap : MonoBehaviour
{
    //Définition des variables
    public CreatQuestion creatQuestion;
    
    public GameObject b;
    public Transform panel;
    /// <summary>
    /// Indexed by column. Update relies on Start having filled all 21 slots, and chapTab needs at
    /// least 21 columns for the per-frame lookup.
    /// </summary>
    private GameObject[] prefab_Stock = new GameObject[21];
    public IdToggle idToggle;
    public Color[] colorChap = new Color[21];
    public Component[] toggleToFalses;

    int ligne;
    // Start is called before the first frame update
    private void Start()
    {
        for (int i = 0; i < 21; i++)
        {
            CreateA(i);
        }
    }

    // Update is called once per frame
    void Update()
    {
        ligne = creatQuestion.indexUe;

        for (int i = 0; i < 21; i++)
        {
            if (creatQuestion.chapTab[ligne, i] == null || creatQuestion.chapTab[ligne, i] == string.Empty)
            {
                prefab_Stock[i].SetActive(false);                
            }
            else
            {
                prefab_Stock[i].SetActive(true);
            }
        }
        

    }

    // Création des boutons de chapitre
    public void CreateA(int indexColonne)
    {
        GameObject MyNC = Instantiate(b) as GameObject;
        MyNC.transform.SetParent(panel.transform, false);
        // The idToggle field ends up pointing at the last button created, while each button's own
        // IdToggle keeps its column.
        idToggle = MyNC.GetComponentInChildren<IdToggle>();
        idToggle.colonne = indexColonne;
        prefab_Stock[indexColonne] = MyNC;
    }

    public void ToggleToFalse()
    {
        // GetComponentsInChildren skips inactive objects by default, so chapters hidden by Update
        // keep their toggle state.
        toggleToFalses = gameObject.GetComponentsInChildren<Toggle>();
        foreach (Toggle t in toggleToFalses)
        {
            t.isOn = false;
        }
    }

    public void ToggleToTrue()
    {
        toggleToFalses = gameObject.GetComponentsInChildren<Toggle>();
        foreach (Toggle t in toggleToFalses)
        {
            t.isOn = true;
        }
    }

}
