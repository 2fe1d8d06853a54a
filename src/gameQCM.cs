/*
 * Builds the quiz's question list from the chapters selected in the QuizClass held by the
 * persistent Login object. It shows the question at the static indexQ through the active
 * DriveQuestionAffiche. The vertical and horizontal layouts each have their own
 * DriveQuestionAffiche, and switching between them carries the correction and history state
 * across. reload fetches the current question again from the server and swaps it into
 * quizz.questionTab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;

public class gameQCM : MonoBehaviour
{
    [SerializeField]private LoginV6 login;
    [SerializeField]private GameObject question_Vertical;
    [SerializeField]private GameObject question_Horizontal;
    public DriveQuestionAffiche driveQuestionAffiche;
    /// <summary>
    /// Static, so the position survives scene reloads and other scripts read it directly.
    /// </summary>
    public static int indexQ=0;
    preferences pref;
    [SerializeField]private CanvasGestionV6 canvasGestionV6;
    public QuizClass quizz;
    public QuestionClass[] tabQuestion;
    [SerializeField]private GameObject mess_reload_GO;

    // Use this for initialization
    void Start ()
    {
        //login Element
        question_Horizontal.SetActive(false);
        // The vertical layout is shown first, so the serialized driveQuestionAffiche must belong
        // to it.
        question_Vertical.SetActive(true);
        login = GameObject.Find("Login").GetComponent<LoginV6>();
        canvasGestionV6 = GameObject.Find("Canvas").GetComponent<CanvasGestionV6>();
        quizz = login.quizz;
        
        // Builds the list and shows the first question before preferences start the scene.
        assigneTabQuestion();
        GameObject BarreHaute = GameObject.Find("Login").GetComponent<Prefab_ref_V6>().prefab_barreHaute;
        instantiate_BarreHaute(BarreHaute);

        //load_pref
        pref = GameObject.Find("Login").GetComponent<preferences>();
        pref.startScene();

        // With justification on, the correction type and question timer are left unset.
        if (quizz.justif)
        {
            driveQuestionAffiche.justificationCurent = true;
        }
        else
        {
            //affich correction type if not Justif
            if (!quizz.correctionDirect)
            {
                driveQuestionAffiche.typeCorrection = false;
            }
            else
            {
                driveQuestionAffiche.typeCorrection = true;
            }

            

            //timer Question
            if (pref.timer_bool)
            {
                pref.startTimer_Q();
            }

        }

    }

    /// <summary>
    /// Questions come in the order of chap_Selected_List, and inside each chapter in the order its
    /// dictionary enumerates them. Example: two chapters with 3 and 2 questions give five entries,
    /// and indexQ 3 is the first question of the second chapter.
    /// </summary>
    private void assigneTabQuestion()
    {
        // List Of Questions by chap
        List<QuestionClass> listQ = new List<QuestionClass>();

        // UE from Id
        UeClass ueInstance = quizz.semestre_Dico[quizz.Sem_Selected].ue_Dico[quizz.Ue_Selected];

        // foreach of chap selected
        foreach (string idChap in quizz.chap_Selected_List)
        {
            // instance chap selected
            ChapitreClass cInst = ueInstance.chap_Dico[idChap];
            
            //foreach question in this chap
            foreach (QuestionClass q in cInst.questionDico_inChap.Values)
            {
                listQ.Add(q);
            }
        }

        //list to array of Question in QuizClass
        tabQuestion = listQ.ToArray();
        // This is a second, separate array: relaod_Q replaces entries only here, while Message_V6
        // reads tabQuestion.
        quizz.questionTab = listQ.ToArray();

        affiche_CurentQ();
    }

    private void instantiate_BarreHaute(GameObject prefab)
    {
        //load
        RectTransform CanvasRT = GameObject.Find("Canvas").GetComponent<RectTransform>();
       
        //instantiate
        GameObject goInstBarreHaut = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
        
        // brak instance link with Prefab
        goInstBarreHaut.transform.SetParent(CanvasRT, false);
    }

    public void affiche_CurentQ()
    {
        // indexQ must be within questionTab; an empty selection leaves nothing to show.
        driveQuestionAffiche.giveQuestion(quizz.questionTab[indexQ]);

    }

    public void switchAffichage_Question()
    {
        //if we want Horizontal
        if (question_Vertical.activeSelf)
        {
            // Called on the outgoing view, and its state is read before the switch. Afterwards the
            // field points at the other layout's component.
            driveQuestionAffiche.giveReponses();

            bool justif = driveQuestionAffiche.justificationCurent;
            bool typecorrection = driveQuestionAffiche.typeCorrection;
            bool[] affichCorrection = driveQuestionAffiche.affichCorrection;
            // affichCorrection is passed as the same array, not copied, and its first entry
            // decides whether the toggles are interactable.
            bool toggleNp = !affichCorrection[0];

            bool historiqueOnoff = driveQuestionAffiche.animatorHistorique.GetBool("on");

            question_Vertical.SetActive(false);
            question_Horizontal.SetActive(true);

            driveQuestionAffiche = question_Horizontal.GetComponent<DriveQuestionAffiche>();
            driveQuestionAffiche.image_alphaNull();

            driveQuestionAffiche.justificationCurent = justif;
            driveQuestionAffiche.typeCorrection = typecorrection;
            driveQuestionAffiche.affichCorrection = affichCorrection;

            if (historiqueOnoff)
            {

                driveQuestionAffiche.affichHistorique();
                driveQuestionAffiche.afficheHistorique = true;
                driveQuestionAffiche.getHistorique();

            }

            driveQuestionAffiche.interacteble_returnButton();

            driveQuestionAffiche.switchCorrection();
            driveQuestionAffiche.toggles_Interactable(toggleNp);


            affiche_CurentQ();
            // Keeps CanvasGestionV6's first element pointing at the layout now on screen.
            canvasGestionV6.tabElement[0]=question_Horizontal;
        }
        else
        {
            driveQuestionAffiche.giveReponses();

            bool justif = driveQuestionAffiche.justificationCurent;
            bool historiqueOnoff = driveQuestionAffiche.animatorHistorique.GetBool("on");
            bool typecorrection = driveQuestionAffiche.typeCorrection;
            bool[] affichCorrection = driveQuestionAffiche.affichCorrection;
            bool toggleNp = !affichCorrection[0];


            question_Horizontal.SetActive(false);
            question_Vertical.SetActive(true);

            driveQuestionAffiche = question_Vertical.GetComponent<DriveQuestionAffiche>();
            driveQuestionAffiche.image_alphaNull();

            driveQuestionAffiche.justificationCurent = justif;
            driveQuestionAffiche.typeCorrection = typecorrection;
            driveQuestionAffiche.affichCorrection = affichCorrection;

            if (historiqueOnoff)
            {

                driveQuestionAffiche.affichHistorique();
                driveQuestionAffiche.afficheHistorique = true;
                driveQuestionAffiche.getHistorique();

            }

            driveQuestionAffiche.interacteble_returnButton();

            driveQuestionAffiche.switchCorrection();
            driveQuestionAffiche.toggles_Interactable(toggleNp);

            



            affiche_CurentQ();
            // Same as the horizontal branch, in the opposite direction.
            canvasGestionV6.tabElement[0]=question_Vertical;
        }
    }

    public void reload()
    {
        StartCoroutine("relaod_Q");
    }

    IEnumerator relaod_Q()
    {
        QuestionClass question =quizz.questionTab[indexQ];

        // Clearing these flags makes the wait below hold until getQCM has filled the question
        // again.
        question.text_loaded =false;
        question.nbrImageToLoad=0;
        question.Question_Ready=false;

        string table = "questions";
        // The Id must be numeric text, because it becomes the chapter dictionary key.
        int id = int.Parse (question.Id);
        ChapitreClass chap = question.chap_Instance;

        StartCoroutine(quizz.getQCM(table, id, chap));

        // Checked every frame until the chapter's entry for this id reports ready.
        yield return new WaitUntil(() => chap.questionDico_inChap[id].Question_Ready==true);

        // The chapter's entry replaces the array slot, so the display uses the freshly loaded
        // object.
        quizz.questionTab[indexQ] = chap.questionDico_inChap[id];

        affiche_CurentQ();
        Mess_Reload();
    }

    private void Mess_Reload()
    {
        // An earlier message, found by the name MessReload(Clone), is destroyed before a new one
        // is created.
        if(GameObject.Find("MessReload(Clone)"))
        {
            destroy_MessReload(GameObject.Find("MessReload(Clone)"));
        }
        GameObject prefab = mess_reload_GO;

        //load
        RectTransform CanvasRT = GameObject.Find("Canvas").GetComponent<RectTransform>();
       
        //instantiate
        GameObject goInstReloandMess = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
        
        // brak instance link with Prefab
        goInstReloandMess.transform.SetParent(CanvasRT, false);
    }

    public void destroy_MessReload(GameObject _GO)
    {
        Destroy(_GO);
    }
}
