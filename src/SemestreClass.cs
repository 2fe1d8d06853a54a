/*
 * Holds one semester: its name, selection flag, unit count and first unit name. Units live in both
 * the ueTab array and the ue_Dico dictionary keyed by unit name. QuizClass.getElementUI fills
 * ue_Dico and NbrUe_Sem from the server reply.
 */
using System.Collections.Generic;
using UnityEngine;

public class SemestreClass  {
    private string name_Sem;
    private bool selected_Sem;
    public bool sem_ue_loaded = false;
    private int nbrUe_Sem;
    private string first_ue;

    /// <summary>
    /// Sized only by the private taille_ueTab; QuizClass.elementSelected searches this array, while
    /// the loader fills ue_Dico.
    /// </summary>
    public UeClass[] ueTab;
    public Dictionary<string, UeClass> ue_Dico = new Dictionary<string, UeClass>();

    public SemestreClass() { }

    public string Name_Sem {
        get { return name_Sem; }
        set { name_Sem = value; }
    }

    public bool Selected_Sem {
        get { return selected_Sem; }
        set { selected_Sem = value; }
    }

    public int NbrUe_Sem {
        get { return nbrUe_Sem; }
        set {
            nbrUe_Sem = value;
        }
    }

    public string First_ue {
        get { return first_ue; }
        set { first_ue = value; }
    }


    private void taille_ueTab(int taille)
    {
        ueTab = new UeClass[taille];

        for (int i = 0; i < ueTab.Length; i++)
        {
            ueTab[i] = new UeClass();
        }

        Debug.Log("Le tableau ueTab du " + name_Sem + " à été dimensionné à " + taille);
    }
}
