/*
 * Holds one teaching unit, built on SemestreClass, with its table name and a dictionary of
 * chapters keyed by chapter name. getGroupQuestion posts the table, unit name and criterion. It
 * builds one ChapitreClass per returned chapter with its total question count, and sets
 * chap_loaded for callers waiting on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;


public class UeClass : SemestreClass {

    private SemestreClass semestre_source;
    private string name_Ue;
    private string table_Ue;
    private bool selected_Ue;
    private int nbrChapitre_Ue;

    public ChapitreClass[] chapTab;
    public bool chap_loaded = false;

    /// <summary>
    /// Cleared by QuizClass.change_Version before chapters are fetched again.
    /// </summary>
    public Dictionary<string, ChapitreClass> chap_Dico = new Dictionary<string, ChapitreClass>();

    string splitGroupe = "<grp>";
    string splitGrpNbreQ = "<nbr>";

    public UeClass() { }

    public string Name_Ue {
        get { return name_Ue; }
        set { name_Ue = value; }
    }

    public SemestreClass Semestre_source {
        get { return semestre_source; }
        set {
            semestre_source = value;
        }
    }

    public string Table_Ue {
        get { return table_Ue; }
        set { table_Ue = value; }
    }

    public bool Selected_Ue {
        get { return selected_Ue; }
        set { selected_Ue = value; }
    }

    public int NbrChapitre_Ue {
        get { return nbrChapitre_Ue; }
        set {
            nbrChapitre_Ue = value;
        }
    }

    private void taille_ChapTab(int taille)
    {
        chapTab = new ChapitreClass[taille];

    }

    //On recupère la liste des chapitre et leur nombre de question et on crée la liste de chapitre selon le critère
    public IEnumerator getGroupQuestion(string url_GroupQuestion, string critere)
    {
        // Expects pairs of name and count split by the nbr tag, each pair followed by the grp tag;
        // the last split piece is skipped. Example: "Ch1<nbr>12<grp>Ch2<nbr>5<grp>" gives Ch1 with
        // 12 questions and Ch2 with 5. A repeated name or a non-numeric count throws, and
        // chap_loaded then stays false.
        chap_loaded = false;

        WWWForm form = new WWWForm();
        form.AddField("table", table_Ue);
        form.AddField("ue", name_Ue);
        form.AddField("critere", critere);
        WWW www = new WWW(url_GroupQuestion, form);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error.ToString());
        }
        else
        if ((www.text != "failed") && (www.text != "<HTML></HTML> ()"))
        {
            string returnedString = (www.text).ToString();
            string[] grpQTab = Regex.Split(returnedString, splitGroupe);

            for (int i = 0; i < grpQTab.Length - 1; i++)
            {
                string[] temp = Regex.Split(grpQTab[i], splitGrpNbreQ);

                chap_Dico.Add(temp[0],new ChapitreClass());
                chap_Dico[temp[0]].Name_Chap = temp[0];
                chap_Dico[temp[0]].NbrQuestionTotal_Chap = int.Parse(temp[1]);
            }

        }
        else
        {
            Debug.Log("La page affiche: " + www.text);
        }
        chap_loaded = true;
        yield return new WaitForSeconds(0.3f);

    }
}
