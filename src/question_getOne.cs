/*
 * Looks up one question by the whole number typed into an input field and shows it. getQCM posts
 * the id and splits the reply on <qcm> into the question's fields. It starts image downloads for
 * the Image field and for $-marked URLs in the statement and items. It waits until the question
 * reports ready, then hands it to DriveQuestionAffiche.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class question_getOne : MonoBehaviour
{
    public DriveQuestionAffiche driveQuestionAffiche;
    public Gestion_Quad gestion_Quad;

    #region variable
    private QuestionClass question = new QuestionClass();
    public InputField input;
    public string url = "https://www.quiz-app.example/qcmV6/php/getquestion_V6.php?";
    private string splitQcm = "<qcm>";
    /// <summary>
    /// Separates several image URLs within the Image field.
    /// </summary>
    private string splitImg = "<img>";
    #endregion

    private void Start()
    {
    }

    /// <summary>
    /// Starts from an empty QuestionClass so fields and image counters from a previous lookup do
    /// not carry over.
    /// </summary>
    public void go_QID()
    {
        // Nothing is fetched if the input is not a whole number.
        question = new QuestionClass();
        int id;
        if (int.TryParse(input.text, out id))
        {
            StartCoroutine(getQCM(id));
        }
    }

    /// <summary>
    /// Passes whatever question currently holds to DriveQuestionAffiche; getQCM calls it once
    /// loading ends.
    /// </summary>
    public void affich()
    {
        driveQuestionAffiche.giveQuestion(question);
    }

    /// <summary>
    /// On a network error, this requests the same id again at once, with no limit; a failure text
    /// is only logged.
    /// </summary>
    public IEnumerator getQCM(int id)
    {
        string tableCible = "questions";

        WWWForm form = new WWWForm();
        form.AddField("table", tableCible);
        form.AddField("id", id);

        WWW www = new WWW(url, form);

        yield return www;

        if (www.error != null)
        {

            Debug.Log(www.error.ToString());
            Debug.Log("La question "+id.ToString()+"à été rechargé");
            StartCoroutine(getQCM(id));
        }
        else
        { 
            if ((www.text != "failed") && (www.text != "<HTML></HTML> ()") && (www.text != "<HTML></HTML>"))
            {
                string returnedString = www.text.ToString();

                // Expects at least 21 fields, mapped in order from id to level; a shorter reply
                // makes the indexing throw.
                string[] values = Regex.Split(returnedString, splitQcm);
                // get info question

                question.Id = values[0];
                question.Ue = values[1];
                question.Chapitre = values[2];
                question.Enonce = values[3];
                question.Image = values[4];
                question.Item[0] = values[5];
                question.Item[1] = values[6];
                question.Item[2] = values[7];
                question.Item[3] = values[8];
                question.Item[4] = values[9];
                question.Reponse = values[10];
                question.Justification = values[11];
                question.Auteur = values[12];
                question.Annee = values[13];
                question.Statut = values[14];
                question.Version = values[15];
                question.Type = values[16];
                question.Groupe = values[17];
                question.GroupeID = values[18];
                question.Source = values[19];
                question.Niveau = values[20];

                bool isImage = false;
                // An Image field of a<img>b starts downloads 0 and 1 and adds 2 to nbrImageToLoad;
                // without the delimiter the whole field is fetched as image 0.
                if(question.Image != null && question.Image != string.Empty)
                {
                    int valeurMultiple = 1;
                    if (question.Image.Contains(splitImg))
                    {
                        string[] valeurs = Regex.Split(question.Image, splitImg);
                        valeurMultiple = valeurs.Length;

                        for (int i = 0; i < valeurMultiple; i++)
                        {
                            StartCoroutine(question.getImage(valeurs[i], i));
                            question.nbrImageToLoad++;
                        }
                    }
                    else
                    {
                        StartCoroutine(question.getImage(question.Image, 0));
                        question.nbrImageToLoad++;
                    }

                    isImage = true;
                }

                // Only URLs with a leading $ are converted; newItemQuad rewrites them into quad
                // markup and starts their downloads, while nbrImageToLoad rises once per field
                // however many URLs it holds.
                if (question.Enonce.Contains("$http://www") || question.Enonce.Contains("$https://www"))
                {
                    Debug.Log("l'ennoncé contient une/des imlage");
                    question.Enonce = gestion_Quad.newItemQuad(question.Enonce,question);
                    question.nbrImageToLoad++;
                    isImage = true;
                }

                for (int i = 0; i < 5; i++)
                {
                    if (question.Item[i].Contains("$http://www") || question.Item[i].Contains("$https://www"))
                    {
                        Debug.Log("l'item " + i +" contient une/des imlage");
                        question.Item[i] = gestion_Quad.newItemQuad(question.Item[i],question);
                        question.nbrImageToLoad++;
                        isImage = true;
                    }
                }

                if(isImage == true)
                {
                    // Display waits on Question_Ready only when some image was requested;
                    // text-only questions are shown at once.
                    yield return new WaitUntil(() => { bool value = true; return question.Question_Ready == value; });
                }
                affich();
            }
            else
            {
                Debug.Log("La page affiche: " + www.text + ",la question " + id.ToString() + " n'a pas été chargée");
            }

            // Reached only when the server replied, after either display or the failure log.
            yield return new WaitForSeconds(0.3f);
        }
    }
}
