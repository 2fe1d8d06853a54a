/*
 * Drives one question layout. giveQuestion fills the number, the statement, up to five items and
 * the images from a QuestionClass, using TEXDraw when the text contains "<LaTex>" and HyperText
 * otherwise. Ticks stay in the toggles until giveReponses writes the ticked letters into
 * ReponseDonnee; navigation, correcting and finishing call it first. Navigation changes the shared
 * static gameQCM.indexQ and asks the gameQCM on the Canvas to redraw. switchCorrection sets the
 * buttons and the correction panel from justificationCurent, typeCorrection and affichCorrection,
 * and Update reapplies it whenever the two public flags change.
 */
using System.Collections;
using Candlelight.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// One question layout (vertical or horizontal in question_2, one in question_getOne): shows the
/// question, keeps the answers, scores them, navigates, and shows the correction and the history.
/// </summary>
public class DriveQuestionAffiche : MonoBehaviour
{
    [SerializeField]private HyperText numero_HT;
    [SerializeField]private HyperText enonce_HT;
    [SerializeField]private TEXDraw enonce_TEX;
    /// <summary>
    /// Item arrays are indexed 0..4, matching the letters a..e in lettres; the loops assume at
    /// least five entries.
    /// </summary>
    [SerializeField]private GameObject[] ligneItem = new GameObject[5];
    [SerializeField]private Toggle[] toggleItem = new Toggle[5];
    [SerializeField]private HyperText[] item_HT = new HyperText[5];
    [SerializeField]private TEXDraw[] item_TEX = new TEXDraw[5];
    [SerializeField]private RawImage[] image_Question = new RawImage[5];

    [SerializeField]private GameObject panelCorrection;
    [SerializeField]private HyperText reponse_HT;
    [SerializeField]private HyperText justification_HT;
    [SerializeField]private TEXDraw justification_TEX;

    [SerializeField]private GameObject panelBoutons;
    [SerializeField]private Button bouton_Precedent;
    [SerializeField]private Button bouton_Suivant;
    [SerializeField]private Button bouton_Corriger;
    [SerializeField]private Button bouton_Terminer;
    [SerializeField]private Button bouton_Resultats;

    [SerializeField]private GameObject panelHistorique;
    [SerializeField]private HyperText historique_HT;
    public Animator animatorHistorique;
    public bool afficheHistorique;

    public bool justificationCurent;
    public bool typeCorrection;
    // [0]: the correction of the current question is shown and its toggles are locked.
    public bool[] affichCorrection = new bool[1];

    /// <summary>
    /// Last applied values of the two flags; Update compares against them.
    /// </summary>
    private bool justif_hold;
    private bool typeCorrection_hold;
    private QuestionClass question;
    private gameQCM gameQcm;
    private string[] lettres = { "a", "b", "c", "d", "e" };

    void Awake()
    {
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            gameQcm = canvas.GetComponent<gameQCM>();
        }
        if (gameQcm == null)
        {
            // Without a gameQCM on the Canvas, the layout is shown without its navigation buttons.
            panelBoutons.SetActive(false);
        }
    }

    // The flags are set by gameQCM after the first question is drawn, so they are applied here.
    void Update()
    {
        if (justificationCurent != justif_hold || typeCorrection != typeCorrection_hold)
        {
            switchCorrection();
        }
    }

    // A hidden layout closes its history, as its animator is reset.
    void OnDisable()
    {
        animatorHistorique.SetBool("on", false);
        panelHistorique.SetActive(false);
        afficheHistorique = false;
    }

    public void giveQuestion(QuestionClass _question)
    {
        question = _question;

        // indexQ is zero-based, so index 0 displays "Question n°: 1".
        numero_HT.text = "Question n°: " + (gameQCM.indexQ + 1) + " (Id = " + question.Id + ")";

        if (question.Enonce.Contains("<LaTex>"))
        {
            enonce_HT.gameObject.SetActive(false);
            enonce_TEX.gameObject.SetActive(true);
            enonce_TEX.text = QuestionGestion.replaceForTexDraw(question.Enonce);
        }
        else
        {
            enonce_HT.gameObject.SetActive(true);
            enonce_TEX.gameObject.SetActive(false);
            enonce_HT.text = QuestionGestion.replaceForHypertext(question.Enonce);
        }

        for (int i = 0; i < 5; i++)
        {
            // An item that is null, empty or a single space hides its whole line.
            if (itemVide(question.Item[i]))
            {
                ligneItem[i].SetActive(false);
            }
            else
            {
                ligneItem[i].SetActive(true);
                if (question.Item[i].Contains("<LaTex>"))
                {
                    item_HT[i].gameObject.SetActive(false);
                    item_TEX[i].gameObject.SetActive(true);
                    item_TEX[i].text = QuestionGestion.replaceForTexDraw(question.Item[i]);
                }
                else
                {
                    item_HT[i].gameObject.SetActive(true);
                    item_TEX[i].gameObject.SetActive(false);
                    item_HT[i].text = QuestionGestion.replaceForHypertext(question.Item[i]);
                }
            }
            // Ticks are restored from the stored letters: "ac" ticks items 0 and 2, and null
            // clears all. This runs for hidden lines too.
            toggleItem[i].isOn = question.ReponseDonnee != null && question.ReponseDonnee.Contains(lettres[i]);
        }

        for (int i = 0; i < image_Question.Length; i++)
        {
            Texture2D texture = question.Texture2DImage[i];
            if (texture != null)
            {
                image_Question[i].gameObject.SetActive(true);
                image_Question[i].texture = texture;
                image_Question[i].SetNativeSize();
                // Opaque white restores the alpha that image_alphaNull may have set to 0.
                image_Question[i].color = new Color(1, 1, 1, 1);
            }
            else
            {
                image_Question[i].gameObject.SetActive(false);
            }
        }

        // Runs after question is set, so the correction panel describes this question.
        switchCorrection();
        interacteble_returnButton();
    }

    public void giveReponses()
    {
        if (question == null)
        {
            return;
        }
        string reponses = string.Empty;
        for (int i = 0; i < 5; i++)
        {
            // Ticks on hidden lines are ignored, so a toggle left on from an earlier question does
            // not count.
            if (toggleItem[i].isOn && ligneItem[i].activeSelf)
            {
                reponses += lettres[i];
            }
        }
        question.ReponseDonnee = reponses;
    }

    /// <summary>
    /// Rules of Resultats: each item ticked differently from the answer is one mistake; 0 mistake
    /// gives 1, 1 gives 0.5, 2 gives 0.2, more 0; a question with two items gives 1 or 0.
    /// </summary>
    public void calculScore(QuestionClass _question)
    {
        // Only the correct answer is lowercased; the given answer is built from the lowercase
        // letters.
        string reponse = (_question.Reponse == null) ? string.Empty : _question.Reponse.ToLower();
        string donnee = (_question.ReponseDonnee == null) ? string.Empty : _question.ReponseDonnee;

        int erreurs = 0;
        int nbrItem = 5;
        for (int i = 0; i < 5; i++)
        {
            // Example: correct "ab", given "ac": b and c differ, so there are 2 mistakes and the
            // score is 0.2.
            if (reponse.Contains(lettres[i]) != donnee.Contains(lettres[i]))
            {
                erreurs++;
            }
            // nbrItem becomes the index of the first empty item, i.e. the number of items before
            // it. A value of 2 means a and b are filled and c is empty.
            if (nbrItem == 5 && itemVide(_question.Item[i]))
            {
                nbrItem = i;
            }
        }

        if (erreurs == 0)
        {
            _question.Score = 1;
        }
        else if (nbrItem == 2)
        {
            _question.Score = 0;
        }
        else if (erreurs == 1)
        {
            _question.Score = 0.5f;
        }
        else if (erreurs == 2)
        {
            _question.Score = 0.2f;
        }
        else
        {
            _question.Score = 0;
        }
    }

    public void suivant()
    {
        giveReponses();
        affichCorrection[0] = false;
        // At the last question the index stays put, but the question is still redrawn.
        if (gameQCM.indexQ < gameQcm.quizz.questionTab.Length - 1)
        {
            gameQCM.indexQ++;
        }
        changeQuestion();
    }

    public void precedent()
    {
        giveReponses();
        affichCorrection[0] = false;
        if (gameQCM.indexQ > 0)
        {
            gameQCM.indexQ--;
        }
        changeQuestion();
    }

    private void changeQuestion()
    {
        gameQcm.affiche_CurentQ();
        interacteble_returnButton();
        if (afficheHistorique)
        {
            getHistorique();
        }
        // After redrawing, LoginV6 on the object named "Login" is asked to update the session, so
        // that object must exist.
        GameObject.Find("Login").GetComponent<LoginV6>().start_updateSession();
    }

    public void terminer()
    {
        giveReponses();
        float score = 0;
        // Every question is scored, visited or not, and the scores are summed: for example, 1 +
        // 0.5 + 0 stores 1.5 before the results scene loads.
        foreach (QuestionClass q in gameQcm.quizz.questionTab)
        {
            calculScore(q);
            score += q.Score;
        }
        QuizClass.score_brut = score;
        SceneManager.LoadScene("resultats");
    }

    public void corriger()
    {
        giveReponses();
        calculScore(question);
        // Set before switchCorrection, so the panel shows, the toggles lock and the correct button
        // is disabled.
        affichCorrection[0] = true;
        switchCorrection();
    }

    public void retourResultats()
    {
        SceneManager.LoadScene("resultats");
    }

    public void interacteble_returnButton()
    {
        bouton_Precedent.interactable = gameQCM.indexQ > 0;
    }

    public void toggles_Interactable(bool value)
    {
        for (int i = 0; i < 5; i++)
        {
            toggleItem[i].interactable = value;
        }
    }

    /// <summary>
    /// Hides images through alpha only, so they keep their size and place; giveQuestion restores
    /// the alpha.
    /// </summary>
    public void image_alphaNull()
    {
        for (int i = 0; i < image_Question.Length; i++)
        {
            image_Question[i].color = new Color(1, 1, 1, 0);
        }
    }

    /// <summary>
    /// Applies the mode: training shows the correct button, correction mode the button back to the
    /// results; the correction panel is shown in correction mode or once corrected.
    /// </summary>
    public void switchCorrection()
    {
        justif_hold = justificationCurent;
        typeCorrection_hold = typeCorrection;

        if (gameQcm == null)
        {
            panelBoutons.SetActive(false);
        }
        else
        {
            bool dernier = gameQCM.indexQ >= gameQcm.quizz.questionTab.Length - 1;
            bouton_Suivant.gameObject.SetActive(!dernier);
            // Finish appears only on the last question outside justification mode; in that mode
            // the results button replaces it.
            bouton_Terminer.gameObject.SetActive(dernier && !justificationCurent);
            bouton_Corriger.gameObject.SetActive(typeCorrection && !justificationCurent);
            bouton_Corriger.interactable = !affichCorrection[0];
            bouton_Resultats.gameObject.SetActive(justificationCurent);
        }

        // The panel needs a question, but the toggles lock whenever correction is on.
        bool correction = justificationCurent || affichCorrection[0];
        panelCorrection.SetActive(correction && question != null);
        if (correction && question != null)
        {
            reponse_HT.text = "Réponse(s) donnée(s): " + question.ReponseDonnee + "\r\nRéponse(s) vraie(s): " + question.Reponse + "\r\nScore: " + question.Score;
            if (question.Justification.Contains("<LaTex>"))
            {
                justification_HT.gameObject.SetActive(false);
                justification_TEX.gameObject.SetActive(true);
                justification_TEX.text = "Justifications: \t" + QuestionGestion.replaceForTexDraw(question.Justification);
            }
            else
            {
                justification_HT.gameObject.SetActive(true);
                justification_TEX.gameObject.SetActive(false);
                justification_HT.text = "Justifications: \t" + QuestionGestion.replaceForHypertext(question.Justification);
            }
        }
        toggles_Interactable(!correction);
    }

    public void affichHistorique()
    {
        // The animator's bool decides the new state, and the panel and flag follow it.
        bool on = !animatorHistorique.GetBool("on");
        animatorHistorique.SetBool("on", on);
        panelHistorique.SetActive(on);
        afficheHistorique = on;
    }

    public void bouton_Historique()
    {
        affichHistorique();
        if (afficheHistorique)
        {
            getHistorique();
        }
    }

    public void getHistorique()
    {
        if (gameQcm == null)
        {
            return;
        }
        StartCoroutine(attenteHistorique(gameQcm.quizz.questionTab[gameQCM.indexQ]));
    }

    private IEnumerator attenteHistorique(QuestionClass _question)
    {
        // "..." stays shown until historique_Laoded is true, with no time limit.
        historique_HT.text = "...";
        // Both coroutines run on this component, so deactivating the layout stops them.
        StartCoroutine(_question.getHistorique("questions", gameQcm.quizz.url[6]));
        yield return new WaitUntil(() => _question.historique_Laoded);
        historique_HT.text = _question.allHistorique;
    }

    private bool itemVide(string item)
    {
        return item == null || item == string.Empty || item == " ";
    }
}
