/*
 * Builds the results screen from the quiz kept on the Login object. Each question of the selected
 * chapters gets one row, with a colour for its score and a button that reopens the question in
 * correction mode. The raw score and a mark out of 20 are rounded to two decimals. Non-demo logins
 * post the results, then ask for a summary mail when the server confirms and the mail preference
 * is set. Demo logins ask for the mail directly, once per quiz. Each post starts itself again when
 * the request reports an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Candlelight.UI;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class driveResultats : MonoBehaviour
{
    private GameObject login;
    private LoginV6 loginV6;

    private preferences pref;
    public DriveQuestionAffiche driveQuestionAffiche;

    CanvasGestionV6 canvasGestionV6;
    public QuizClass quizz;
    public QuestionClass[] tabQuestion;
    public GameObject prefabQ;
    private GameObject barreHaute_GO;

    [SerializeField]
    private RectTransform panelQuestion;
    [SerializeField]
    private HyperText text;
    [SerializeField]
    private HyperText scoreBrut_HT;
    [SerializeField]
    private HyperText scoreSur20_HT;

    /// <summary>
    /// Guard so only one results post runs at a time; it is cleared before any retry.
    /// </summary>
    private bool gettingResultat;
    /// <summary>
    /// Guard against concurrent mail requests; it is reset only when a request fails.
    /// </summary>
    private bool sendMail;
    private string urlMAil;
    private float noteFinale;
    private float scoreBrut;
    private int nbrQ;

    // Start is called before the first frame update
    void Start()
    {
        // Everything comes from loginV6.quizz, so the QuizClass created on Login during setup must
        // still exist.
        login = GameObject.Find("Login");
        loginV6 = login.GetComponent<LoginV6>();
        pref = login.GetComponent<preferences>();
        canvasGestionV6 = GameObject.Find("Canvas").GetComponent<CanvasGestionV6>();
        quizz = loginV6.quizz;
        urlMAil = quizz.url[8];
        GameObject BarreHaute = GameObject.Find("Login").GetComponent<Prefab_ref_V6>().prefab_barreHaute;
        instantiate_BarreHaute(BarreHaute);

        if (pref.timer_bool)
        {
            pref.stop_coroutine_TimerQ();
        }

        // Must run before sendResultat, which serialises tabQuestion.
        assigneTabQuestion();
        scoreBrut = QuizClass.score_brut;
        nbrQ = quizz.NbreQuestion_Quiz;
        // Rounds to two decimals, for example 3.456 gives floor(345.6 + 0.5) / 100 = 3.46.
        scoreBrut = Mathf.Floor(scoreBrut * 100 + 0.5f) / 100;
        scoreBrut_HT.text = "<noteBrute>" + scoreBrut.ToString() + "/" + nbrQ.ToString() + "</noteBrute>";
        // For example, 3.46 out of 5 gives 3.46 / 5 * 20 = 13.84, and rounding keeps 13.84.
        noteFinale = Mathf.Floor((scoreBrut / nbrQ) * 20 * 100 + 0.5f) / 100;
        scoreSur20_HT.text = "<noteSur20>" + noteFinale.ToString() + "/20</noteSur20>";

        if(!loginV6.demo){
            StartCoroutine("sendResultat");
        }else{
            // mail_sended lives on the quiz, so revisiting this scene for the same quiz does not
            // send again.
            if(!quizz.mail_sended){
                StartCoroutine("sendMessage");
            }  
        }
        
        loginV6.start_updateSession();
    }

    /// <summary>
    /// Questions follow chap_Selected_List order and then each chapter's dictionary order. A row's
    /// position in this array is the index goToCorection stores.
    /// </summary>
    public void assigneTabQuestion()
    {
        List<QuestionClass> newTabQ = new List<QuestionClass>();
        UeClass ue_Selected = quizz.semestre_Dico[quizz.Sem_Selected].ue_Dico[quizz.Ue_Selected];
        foreach (string chap in quizz.chap_Selected_List)
        {
            ChapitreClass chap_Instance = ue_Selected.chap_Dico[chap];
            foreach (QuestionClass q_choose in chap_Instance.questionDico_inChap.Values)
            {
                newTabQ.Add(q_choose);
            }
        }
        tabQuestion = newTabQ.ToArray();

        for (int i = 0; i < tabQuestion.Length; i++)
        {
            instantiate_Question_Result(prefabQ, panelQuestion, i, tabQuestion[i]);
        }
    }

        /// <summary>
        /// Keeps the text before the first &lt;http and appends a quad tag with an ellipsis. For
        /// example, See &lt;http...&gt; below becomes See followed by the tag, and anything after
        /// the link is dropped.
        /// </summary>
        private string replace_url_toLogoImage(string value)
        {
            if (value.Contains("<http"))
            {
                int indexUrl = value.IndexOf("<http");
                value = value.Substring(0, indexUrl) + "<quad class=\"imageht\"> ...";
            }
            return value;
        }

    private void instantiate_BarreHaute(GameObject prefab)
    {
        RectTransform panelCible = GameObject.Find("Canvas").GetComponent<RectTransform>();
        GameObject newElement = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
        newElement.transform.SetParent(panelCible, false);
        barreHaute_GO = newElement;
    }
    /// <summary>
    /// Statements of 60 characters or more are cut to 60 plus an ellipsis. LaTeX statements go to
    /// TEXDraw, and the others go to the first HyperText with any link replaced. The second
    /// HyperText shows the score.
    /// </summary>
    private void instantiate_Question_Result(GameObject prefab, RectTransform panelCible, int indexElement, QuestionClass question)
    {
        GameObject newElement = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
        newElement.transform.SetParent(panelCible, false);

        HyperText[] texts_in_Element = newElement.GetComponentsInChildren<HyperText>();
        TEXDraw texDrawComponent = newElement.GetComponentInChildren<TEXDraw>(true);
        string newStateText;
        // Truncation happens before the marker is removed, so the <LaTex> marker counts toward the
        // 60 characters.
        if (question.Enonce.Contains("<LaTex>"))
        {
            texts_in_Element[0].gameObject.SetActive(false);
            texDrawComponent.gameObject.SetActive(true);
            
            if (question.Enonce.Length < 60)
            {
                newStateText = question.Enonce;
            }
            else
            {
                newStateText = question.Enonce.Substring(0, 60) + "...";
            }
            newStateText = newStateText.Replace("<LaTex>", string.Empty);
            texDrawComponent.text = "Q" + (indexElement + 1).ToString() + ": " + newStateText;
        }
        else
        {
            texDrawComponent.gameObject.SetActive(false);
            
            if (question.Enonce.Length < 60)
            {
                newStateText = question.Enonce;
            }
            else
            {
                newStateText = question.Enonce.Substring(0, 60) + "...";
            }
            texts_in_Element[0].text = "Q" + (indexElement + 1).ToString() + ": " + replace_url_toLogoImage(newStateText);
        }

        texts_in_Element[1].text = question.Score.ToString();

        // GetComponentsInChildren returns the root first and then descendants depth-first, so
        // index 2 depends on the prefab's hierarchy.
        Image[]  img_in_Element = newElement.GetComponentsInChildren<Image>();

        // Matches on the score's text, so only the exact strings 0, 0.2, 0.5 and 1 recolour the
        // badge; any other score keeps the prefab colour.
        switch(texts_in_Element[1].text){
            case("0"):
            {
                img_in_Element[2].color = new Color32(240, 151, 151, 255);
                break;
            }
            case("0.2"):
            {
                img_in_Element[2].color = new Color32(229, 178, 131, 255);
                break;
            }
            case("0.5"):
            {
                img_in_Element[2].color = new Color32(221, 212, 135, 255);
                break;
            }
            case("1"):
            {
                img_in_Element[2].color = new Color32(111, 213, 179, 255);
                break;
            }
        }

        Button button_in_Element = newElement.GetComponentInChildren<Button>();
        button_in_Element.onClick.AddListener(delegate
        {
            // indexElement is a parameter, so each row's listener keeps its own index.
            goToCorection(indexElement);

        });
    }

    public void goToCorection(int cible)
    {
        // justif marks correction mode for the question scene, which opens at the clicked index.
        gameQCM.indexQ = cible;
        quizz.justif = true;
        LoadLevel("question_2");
    }

    public void go_stats()
    {
        SceneManager.LoadScene("stat");
    }

    private void LoadLevel(string level)
    {
        SceneManager.LoadScene(level);
    }

    public void new_QCM()
    {
        pref.new_QCM();

    }

    //Fonction stockant les resultats de l'utilisateurs

    private IEnumerator sendResultat()
    {
        // Blocks a second post while one is in flight.
        if (!gettingResultat)
        {
            gettingResultat = true;

            WWWForm form = new WWWForm();
            form.AddField("login", loginV6.login);
            form.AddField("filiere", loginV6.currentFiliere);
            form.AddField("questions", idQ_toString());
            form.AddField("id_quizz", loginV6.quizz.Name_Quiz);

            WWW www = new WWW(quizz.url[5], form);
            yield return www;
            string textReturn = www.text;
            // A mail is requested only when the reply is exactly Enregistrement ok, the mail
            // preference is on and no mail was sent for this quiz.
            if ((textReturn == "Enregistrement ok") && pref.mail_bool && !quizz.mail_sended)
            {
                StartCoroutine("sendMessage");
            }

            // Cleared before the retry so the restarted coroutine passes the guard; each failure
            // starts another attempt at once.
            gettingResultat = false;
            if (www.error != null)
            {   //En cas d'erreur de transmission des données, on tente une nouvelle fois.
                Debug.Log(www.error);
                StartCoroutine("sendResultat");
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// For example, ids 12 and 15 with scores 1 and 0.5 give
    /// 12&lt;score_q&gt;1&lt;q&gt;15&lt;score_q&gt;0.5. An empty array gives an empty string.
    /// </summary>
    private string idQ_toString()
    {
        string idQ = String.Empty;
        for (int i = 0; i < tabQuestion.Length; i++)
        {
            if (i < tabQuestion.Length - 1)
            {
                idQ = idQ + tabQuestion[i].Id + "<score_q>" + tabQuestion[i].Score.ToString() + "<q>";
            }
            else
            {
                idQ = idQ + tabQuestion[i].Id+"<score_q>"+tabQuestion[i].Score.ToString();
            }

        }
        return idQ;
    }

    private IEnumerator sendMessage()
    {
        if (!sendMail)
        {
            sendMail = true;

            // Demo logins are reported under the filiere demo.
            string _filiere = String.Empty;
            if(loginV6.demo){
                _filiere = "demo";
            }else{
                _filiere = loginV6.currentFiliere;
            }

            WWWForm form = new WWWForm();
            form.AddField("login", loginV6.login);
            form.AddField("filiere", _filiere);
            form.AddField("id_quizz", loginV6.quizz.Name_Quiz);
            form.AddField("ue", loginV6.quizz.ue_Selected);
            form.AddField("nbrQ", nbrQ.ToString());
            form.AddField("scoreBrut", scoreBrut.ToString());
            form.AddField("scoreFinale", noteFinale.ToString());

            WWW www = new WWW(urlMAil, form);
            yield return www;
            string textReturn = www.text;


            // Set whether or not the request failed, so later checks of mail_sended skip sending.
            quizz.mail_sended = true;

            // On error the guard is released and the request starts again immediately.
            if (www.error != null)
            {   //En cas d'erreur de transmission des données, on tente une nouvelle fois.
                Debug.Log(www.error);
                sendMail = false;
                StartCoroutine("sendMessage");
            }
        }
    }
}
