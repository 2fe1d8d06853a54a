/*
 * Holds one chapter of a teaching unit: its name, whether it is selected, how many questions it
 * holds in total, and how many the quiz takes from it. It also keeps the chapter's question ids
 * and its loaded questions keyed by id. QuizClass.getId fills id_List_Chap and sets id_loaded once
 * the id list is in, and QuizClass.getQCM fills questionDico_inChap.
 */
using System.Collections.Generic;
using UnityEngine;


public class ChapitreClass: UeClass {


    private string name_Chap;
    private bool selected_Chap;
    private int nbrQuestionTotal_Chap = 0;
    private int nbreQuestion_Easy;
    private int nbreQuestion_Medium;
    private int nbreQuestion_Hard;
    private int nbrQ_Selected_Chap;
    public bool id_loaded = false;

    public List<int> id_List_Chap = new List<int>();
    /// <summary>
    /// Keyed by numeric question id; a retried download of the same id replaces the entry rather
    /// than adding a second one.
    /// </summary>
    public Dictionary<int, QuestionClass> questionDico_inChap = new Dictionary<int, QuestionClass>();

    private SousChapClass[] ssChapTab;

    public ChapitreClass() {
        Selected_Chap = false;

    }

    public string Name_Chap
    {
        get { return name_Chap; }
        set { name_Chap = value; }
    }

    public bool Selected_Chap
    {
        get { return selected_Chap; }
        set { selected_Chap = value; }
    }

    public int NbrQuestionTotal_Chap
    {
        get { return nbrQuestionTotal_Chap; }
        set { nbrQuestionTotal_Chap = value; }
    }

    public int NbrQ_Selected_Chap
    {
        get { return nbrQ_Selected_Chap; }
        set { nbrQ_Selected_Chap = value; }
    }

    private void taille_ssChapTab(int taille)
    {
        ssChapTab = new SousChapClass[taille];

        for (int i = 0; i < ssChapTab.Length; i++)
        {
            ssChapTab[i] = new SousChapClass();
        }
    }
}
