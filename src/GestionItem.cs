/*
 * Saves the five answer toggles of the current question into resultats.reponsesEtudiant and moves
 * to the next or previous question, restoring that question's saved toggles. After the last
 * question it stops the timer, asks for the results to be computed if not already done, and
 * switches the display to view 4.
 */
using UnityEngine;
using UnityEngine.UI;


public class GestionItem : MonoBehaviour
{
    public Resultats resultats;
    public CreatQuestion creatQuestion;
    public QuestionGestion questionGestion;
    public CanvasGestion canvasGestion;
    public Toggle[] toggle = new Toggle[5];
    public Timer timer;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Saves before advancing, so going back with getReponsesItem finds the same answers.
    /// </summary>
    public void giveReponseItem()
    {
        for(int i = 0; i < 5; i++)
        {
            resultats.reponsesEtudiant[questionGestion.indexNumeroQuestion, i] = toggle[i].isOn;
        }
        questionGestion.indexNumeroQuestion++;
        
        // Ends the quiz once numeroQuestion reaches the requested count; otherwise the toggles
        // show the answers saved for the new index, false if none were saved.
        if (questionGestion.numeroQuestion == creatQuestion.nbrQuestion)
        {
            if (timer.activTimer)
            {
                timer.timerStart = false;
            }

            if (resultats.calculeOK == false)
            {
                resultats.startRepaTester = true;
            }
            canvasGestion.indiceAffichage = 4;
        }
        else
        {
            for (int i = 0; i < 5; i++)
            {
                toggle[i].isOn = resultats.reponsesEtudiant[questionGestion.indexNumeroQuestion, i];
            }
        }
    }

    /// <summary>
    /// Saves the current toggles, steps back one question and shows that question's saved answers.
    /// </summary>
    public void getReponsesItem()
    {
        for(int i = 0; i < 5; i++)
        {
            resultats.reponsesEtudiant[questionGestion.indexNumeroQuestion, i] = toggle[i].isOn;
        }
        questionGestion.indexNumeroQuestion--;

        for (int i = 0; i < 5; i++)
        {
            toggle[i].isOn = resultats.reponsesEtudiant[questionGestion.indexNumeroQuestion, i];
        }

    }
}
