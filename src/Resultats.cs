/*
 * Grades a five-choice quiz and posts the result. Start finds LoginV4 on the "Login" object and
 * CreatQuestion on this object, takes two URLs from tabUrl[5] and tabUrl[6], and sizes the
 * per-question arrays. Once startRepaTester is set, Update builds the expected answers from column
 * 10 of tableauQuestions. calculScore then compares them with reponsesEtudiant, which nothing here
 * writes, turns mismatches into points and a mark out of 20, and starts two coroutines: one posts
 * the mark, the other posts an HTML summary. The arrays keep their Start size, so nbrQuestion must
 * not grow past that value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Resultats : MonoBehaviour
{

    LoginV4 loginV4;
    CreatQuestion creatQuestion;

    public QuestionGestion questionGestion;
    public int nbrItem;
    public int nbrQuestion;
    /// <summary>
    /// Indexed [question, item]; items 0 to 4 stand for answers a to e.
    /// </summary>
    public bool[,] reponsesEtudiant;
    public bool[,] reponsesAttendus;
    /// <summary>
    /// Column 0 holds a question's mismatch count and column 1 its points, from 0 to 1.
    /// </summary>
    public float[,] resultat;
    public string[] questionNumero;
    public int questionCorrection;
    int l;
    public bool calculeOK;
    public float score;
    public float scoreSur20;

    private bool gettingResultat;
    private string sendResultatPhp;
    private string sendMess;
    private bool sendMail;
    public bool startRepaTester;
    private bool testReturn;
    /// <summary>
    /// Partial credit for one or two mismatches, used only on questions that don't have exactly two
    /// filled options.
    /// </summary>
    public float scoreSi_1erreur = 0.5f;
    public float scoreSi_2erreur = 0.2f;


    void Start()
    {
        loginV4 = GameObject.Find("Login").GetComponent<LoginV4>();
        creatQuestion = gameObject.GetComponent<CreatQuestion>();

        sendResultatPhp = loginV4.tabUrl[5];
        sendMess = loginV4.tabUrl[6];

        nbrItem = 5;
        nbrQuestion = creatQuestion.nbrQuestion;
        reponsesEtudiant = new bool[nbrQuestion, nbrItem];
        reponsesAttendus = new bool[nbrQuestion, nbrItem];
        resultat = new float[nbrQuestion, 2];
        questionNumero = new string[nbrQuestion];
    }

    // Update is called once per frame
    void Update()
    {

        nbrQuestion = creatQuestion.nbrQuestion;

        if (startRepaTester == true)
        {
            // l fixes how many questions this pass grades; every loop, the mark and both uploads
            // use it.
            l = nbrQuestion;
            testReturn = repATester();

            // repATester always returns true, so scoring runs in the same frame and the flag is
            // then cleared.
            if (testReturn == true)
            {
                calculScore();
                startRepaTester = false;
            }
        }
    }

    bool repATester()
    {

        // The arrays are reused between passes, so each row is reset before it is rebuilt. Any of
        // the letters a to e found anywhere in column 10 marks that item as expected; for example
        // "ac" sets items 0 and 2.
        for (int i = 0; i < l; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                reponsesAttendus[i, j] = false;
            }
            if (creatQuestion.tableauQuestions[i, 10].IndexOf("a") != -1)
            {
                reponsesAttendus[i, 0] = true;
            }
            if (creatQuestion.tableauQuestions[i, 10].IndexOf("b") != -1)
            {
                reponsesAttendus[i, 1] = true;
            }
            if (creatQuestion.tableauQuestions[i, 10].IndexOf("c") != -1)
            {
                reponsesAttendus[i, 2] = true;
            }
            if (creatQuestion.tableauQuestions[i, 10].IndexOf("d") != -1)
            {
                reponsesAttendus[i, 3] = true;
            }
            if (creatQuestion.tableauQuestions[i, 10].IndexOf("e") != -1)
            {
                reponsesAttendus[i, 4] = true;
            }
        }
        bool test = true;

        return test;
    }

    void calculScore()
    {
        // Every item where the student's choice differs from the expected one counts as one
        // mismatch, whether it was missed or added. For example, expected a,c against chosen a,d
        // gives 2.
        for (int i = 0; i < l; i++)
        {
            resultat[i, 0] = 0;
            for (int j = 0; j < 5; j++)
            {
                if (reponsesEtudiant[i, j] != reponsesAttendus[i, j])
                {
                    resultat[i, 0]++;
                }
            }
        }

        for (int i = 0; i < l; i++)
        {
            // ii counts the filled options in columns 5 to 9: the first empty or single-space
            // column j gives j-5, and no blank gives 5. For example, columns 5 and 6 filled and
            // column 7 empty gives ii = 2.
            int ii = 5;
            for (int j = 5; j < 10; j++)
            {
                if ((creatQuestion.tableauQuestions[i, j] == string.Empty) || (creatQuestion.tableauQuestions[i, j] == " "))
                {
                    ii = j - 5;
                    break;
                }
                else
                {
                    ii = 5;
                }
            }
            // Two-option questions are all or nothing: one or two mismatches score 0.
            if (ii == 2)
            {
                if (resultat[i, 0] == 0)
                {
                    resultat[i, 1] = 1;
                }
                else if (resultat[i, 0] == 1)
                {
                    resultat[i, 1] = 0;
                }
                else if (resultat[i, 0] == 2)
                {
                    resultat[i, 1] = 0;
                }
            }
            else
            {
                // Other questions score 1, then scoreSi_1erreur, then scoreSi_2erreur, and 0 from
                // three mismatches up. With the defaults, one mismatch gives 0.5.
                if (resultat[i, 0] == 0)
                {
                    resultat[i, 1] = 1;
                }
                else if (resultat[i, 0] == 1)
                {
                    resultat[i, 1] = scoreSi_1erreur;
                }
                else if (resultat[i, 0] == 2)
                {
                    resultat[i, 1] = scoreSi_2erreur;
                }
                else
                {
                    resultat[i, 1] = 0;
                }
            }
        }

        score = 0;
        for (int i = 0; i < l; i++)
        {
            score += resultat[i, 1];
        }

        // Scales the mean points to 20 and rounds to two decimals with floor(x*100+0.5)/100. For
        // example, score 1.7 with l = 3 gives 11.333, then 1133.83 floored to 1133, so 11.33. With
        // l at 0 the division is 0/0 and the mark is NaN.
        scoreSur20 = ((Mathf.Floor(((score / l) * 20) * 100 + 0.5f)) / 100);

        calculeOK = true;

        // calculeOK is already true before either upload finishes, so it signals that the mark is
        // computed, not that it was sent.
        StartCoroutine("sendResultat");
        StartCoroutine(sendMessage(creatQuestion.ue, creatQuestion.tableauQuestions[0, 0], loginV4.login));
    }

    IEnumerator sendResultat()
    {
        // The flag stops a second call from posting while a request is still pending.
        if (!gettingResultat)
        {
            gettingResultat = true;
            string filiere = loginV4.currentFiliere;

            WWWForm form = new WWWForm();
            form.AddField("login", loginV4.login);
            form.AddField("ue", creatQuestion.ue);
            form.AddField("note", scoreSur20.ToString());
            form.AddField("nombreQuestion", l);
            form.AddField("filiere", filiere);

            WWW www = new WWW(sendResultatPhp, form);
            yield return www;

            // On error the flag is cleared and a fresh coroutine posts the same data again at
            // once, repeating for as long as requests fail.
            if (www.error != null)
            {
                Debug.Log(www.error.ToString());
                Debug.Log("Les résultats ont été renvoyés");

                gettingResultat = false;
                StartCoroutine("sendResultat");
                yield break;
            }

            gettingResultat = false;
            yield return new WaitForSeconds(0.3f);
        }
    }

    IEnumerator sendMessage(string ue, string id, string loginUser)
    {
        // The flag is cleared only on error, so after a successful send any later call on this
        // component sends nothing.
        if (!sendMail)
        {
            sendMail = true;
            string filiere = loginV4.currentFiliere;
            string source = "resultat";
            // Builds a header with the raw score over l, for example "2.5/4", and the bold mark,
            // then opens an HTML table with one row per question.
            string message = "Nom : " + loginUser + "\n"
                 + "UE: " + ue + "\n"
                  + "Nombre de questions: " + l + "\n"
                + "\n"
                + "Note brute: " + score + "/" + l + "\n"
                + "Note finale: " + "<b>" + scoreSur20 + "/20" + "</b>" + "\n"
                + "\n" +
                "<table>"
                  + "<tr> "
                        + "<th>Question</th>"
                        + "<th>Score</th>"
                  + " </tr>";

            // Rows run to creatQuestion.nbrQuestion rather than l. Each row shows column 3 of the
            // question next to its points.
            for (int i = 0; i < creatQuestion.nbrQuestion; i++)
            {
                message = message + "<tr>" +
                    "<td>" + creatQuestion.tableauQuestions[i, 3] + "</td>" +
                   "<td>" + resultat[i, 1] + "</td>" +
                    "</tr>";

            }

            message = message + "</table>";

            WWWForm form = new WWWForm();
            form.AddField("source", source);
            form.AddField("ue", ue);
            // id is column 0 of the first question, as passed by calculScore.
            form.AddField("id", id);
            form.AddField("message", message);
            form.AddField("loginUser", loginUser);
            form.AddField("filiere", filiere);

            WWW www = new WWW(sendMess, form);
            yield return www;

            if (www.error != null)
            {
                Debug.Log(www.error.ToString());
                Debug.Log("Le message a été renvoyé!");

                sendMail = false;
                StartCoroutine(sendMessage(ue, id, loginUser));
            }
        }
    }

}
