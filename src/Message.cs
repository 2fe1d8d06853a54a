/*
 * Sends user problem reports to the endpoint at LoginV4.tabUrl[6]. prepareMessage reads the
 * question index from whichever question view is active. On display 3 or 5 it builds a rich-text
 * report from that row of CreatQuestion.tableauQuestions; otherwise it sends the plain input under
 * ue "autre". sendMessage posts the fields and, on an "ok" reply, swaps panel[0] for panel[1], and
 * reinitialiseMessage swaps them back and clears the input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Message : MonoBehaviour
{
    [SerializeField]
    public CreatQuestion creatQuestion;
    [SerializeField]
    public GameObject questionAffiche;
    [SerializeField]
    public GameObject questionAfficheHorizontal; 
    [SerializeField]
    public CanvasGestion canvasGestion;

    GameObject probleme;
    private LoginV4 loginV4;
    public GameObject [] panel;
    public string sendMess;
    private bool sendingMessage;
    public string message = string.Empty;
    public InputField inputField;

    public string testImage = string.Empty;
    public string returnText = string.Empty;


    // Use this for initialization
    void Start()
    {
        probleme = GameObject.Find("Probleme");

        loginV4 = GameObject.Find("Login").GetComponent<LoginV4>();

        // Read once at Start, so the object named "Login" must exist with at least seven URLs
        // already loaded.
        sendMess = loginV4.tabUrl[6];
    }

    void Update()
    {
        // Mirrors the input every frame; prepareMessage overwrites it with the full report.
        message = inputField.text;
    }

    public void prepareMessage()
    {
        // Stays 0 when neither question view is active.
        int indexOfQuestion = 0;

        if (questionAffiche.activeSelf)
        {
            indexOfQuestion = questionAffiche.GetComponent<QuestionGestion>().indexNumeroQuestion;
        }
        else if (questionAfficheHorizontal.activeSelf)
        {
            indexOfQuestion = questionAfficheHorizontal.GetComponent<QuestionGestion>().indexNumeroQuestion;
        }

        // The report reads these columns: 0 id, 1 UE label, 2 chapter, 3 statement, 4 image, 5 to
        // 9 answers, 10 expected answers, 11 justification and 12 author.
        if (canvasGestion.indiceAffichage == 3 || canvasGestion.indiceAffichage == 5)
        {
            string imageEnonce = string.Empty;
            // The image column is sent only when it is non-null and non-empty; otherwise an empty
            // string is posted.
            if (creatQuestion.tableauQuestions[indexOfQuestion, 4] != string.Empty && creatQuestion.tableauQuestions[indexOfQuestion, 4] != null)
            {
                imageEnonce = creatQuestion.tableauQuestions[indexOfQuestion, 4];
            }

            testImage = imageEnonce;

            message = "<b>" + loginV4.login + " signale: </b>\n"
                + inputField.text
                + "\n\n<b>Question " + creatQuestion.tableauQuestions[indexOfQuestion, 0] + " de l'" + creatQuestion.tableauQuestions[indexOfQuestion, 1] + " chapitre: " + creatQuestion.tableauQuestions[indexOfQuestion, 2] + "</b>\n"
                + replaceQuad(creatQuestion.tableauQuestions[indexOfQuestion, 3])
                + "\n" + replaceQuad(creatQuestion.tableauQuestions[indexOfQuestion, 5])
                 + "\n" + replaceQuad(creatQuestion.tableauQuestions[indexOfQuestion, 6])
                  + "\n" + replaceQuad(creatQuestion.tableauQuestions[indexOfQuestion, 7])
                   + "\n" + replaceQuad(creatQuestion.tableauQuestions[indexOfQuestion, 8])
                    + "\n" + replaceQuad(creatQuestion.tableauQuestions[indexOfQuestion, 9])
                    + "\n\nRéponses attendues: " + creatQuestion.tableauQuestions[indexOfQuestion, 10]
                    + "\nJustification: " + creatQuestion.tableauQuestions[indexOfQuestion, 11]
                    + "\n(auteur: " + creatQuestion.tableauQuestions[indexOfQuestion, 12] + ")";

            StartCoroutine(sendMessage("null"
                        , creatQuestion.ue
                        , creatQuestion.tableauQuestions[indexOfQuestion, 0]
                        , imageEnonce
                        , message
                        , loginV4.login
                        ));

            
        }
        else
        {
            message = inputField.text;
            StartCoroutine(sendMessage("null"
                        , "autre"
                        , "null"
                        , string.Empty
                        , message
                        , loginV4.login
                        ));
        }
    }
    
    /// <summary>
    /// The busy flag blocks concurrent sends. There is no retry: a network error is stored in
    /// returnText, and a "failed" body leaves returnText unchanged. The flag is cleared after a 0.3
    /// s wait on every path, so sends are at least that far apart.
    /// </summary>
    public IEnumerator sendMessage(string source, string ue, string id, string imageEnonce, string message, string loginUser)
    {
        if (!sendingMessage)
        {
            sendingMessage = true;
            WWWForm form = new WWWForm();
            form.AddField("source", source);
            form.AddField("ue", ue);
            form.AddField("id", id);
            form.AddField("imageEnonce", imageEnonce);
            form.AddField("message", message);
            form.AddField("loginUser", loginUser);
            WWW www = new WWW(sendMess, form);
            yield return www;

            if (www.error != null)
            {
                Debug.Log(www.error.ToString());

                returnText = www.error;
            }
            else
            {
                if (www.text != "failed")
                {
                    returnText = www.text;
                    string returnedString = www.text.ToString();

                    if (returnedString == "ok")
                    {
                        panel[0].SetActive(false);
                        panel[1].SetActive(true);
                    }

                }
                else
                {
                    Debug.Log("failed");
                }
            }
            yield return new WaitForSeconds(0.3f);

            sendingMessage = false;
        }
    }

    public void reinitialiseMessage()
    {
        inputField.text = string.Empty;
        panel[0].SetActive(true);
        panel[1].SetActive(false);
    }

    /// <summary>
    /// Order matters, because the suffix rules must run before the catch-all that turns "_" into
    /// "/". For example "a_b_png" becomes "a_b.png" and then "a/b.png". Every underscore left in
    /// the text becomes a slash.
    /// </summary>
    private string replaceQuad(string text)
    {
        text = text.Replace("<quad class=\"", string.Empty);
        text = text.Replace("http___www_", "http://www.");
        text = text.Replace("_com", ".com");
        text = text.Replace("_png", ".png");
        text = text.Replace("_jpg", ".jpg");
        text = text.Replace("_", "/");
        return text;
    }
}
