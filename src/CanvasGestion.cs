/*
 * Acts as a screen switcher. indiceAffichage names the current screen, and Update rebuilds the
 * visible UI only when it differs from hold_indiceAffichage, first hiding every entry of
 * elementAffichage and then enabling the subset that screen needs. Callers change screens by
 * writing indiceAffichage, usually through affichageParBouton, which remembers the previous screen
 * for returnTo. Screen 0 is a waiting view with a spinning image that hands over to the question
 * screen once CreatQuestion reports its first question loaded. Separate methods toggle the options
 * and error panels and swap the question view between horizontal and vertical layouts.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasGestion : MonoBehaviour
{
    //Definitions des variables
    public int indiceAffichage;
    public int fenetre_precedente;
    public Resultats resultat;
    public CreatQuestion creatQuestion;
    public QuestionGestion questionGestion;
    public GestionStat gestionStat;
    public Message message;
    public QuestionGestion questionGestionVertical;
    /// <summary>
    /// Indexed by the fixed slots used in the Switch methods. Every slot must be assigned, since
    /// toutDesactive calls SetActive on all 25.
    /// </summary>
    public GameObject[] elementAffichage = new GameObject[25];
    public GestionItem gestionItem;
    public GestionItem gestionItemVertical;
    public string[] tabSemestre;
    public int Length_UES1;
    public int Length_UES2;
    public string[] tabUE;
    public string[] table;
    public int indexCurentQuestion;

    public RectTransform imageattenteRect;
    private float angleAttente;

    /// <summary>
    /// Starts at -1, which no screen uses, so the first Update always builds the screen for the
    /// initial indiceAffichage.
    /// </summary>
    public int hold_indiceAffichage = -1;

    private void Awake()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Comparing against the last built screen limits the hide-and-show work to one frame per
        // change. A value outside 0 to 11 matches no case and leaves hold unchanged, so the
        // previous screen stays as it is.
        if (hold_indiceAffichage != indiceAffichage)
        {
            switch (indiceAffichage)
            {
                case 0:
                    toutDesactive();
                    attente();
                    hold_indiceAffichage = indiceAffichage;
                    break;
                case 1:
                    toutDesactive();
                    elementAffichage[2].SetActive(true);
                    hold_indiceAffichage = indiceAffichage;
                    break;
                case 2:
                    toutDesactive();
                    afficheCreatQuestion();
                    hold_indiceAffichage = indiceAffichage;
                    break;
                case 3:
                    toutDesactive();
                    SwicthCreatToQuestion();
                    hold_indiceAffichage = indiceAffichage;                    
                    break;
                case 4:
                    toutDesactive();
                    SwitchQuestionToResultats();
                    hold_indiceAffichage = indiceAffichage;                    
                    break;
                case 5:                    
                    toutDesactive();
                    SwitchToCorrection();
                    hold_indiceAffichage = indiceAffichage;                    
                    break;
                case 6:
                    toutDesactive();
                    SwitchToStatistique();
                    hold_indiceAffichage = indiceAffichage;                    
                    break;
                case 7:
                    toutDesactive();
                    SwitchToStatistiquePromo();
                    hold_indiceAffichage = indiceAffichage;                    
                    break;
                case 8:
                    toutDesactive();
                    SwitchToStatistiqueByPromo();
                    hold_indiceAffichage = indiceAffichage;
                    break;
                case 9 :
                    toutDesactive();
                    SwitchToModifQuestion();                    
                    hold_indiceAffichage = indiceAffichage;
                    break;
                case 10:
                    toutDesactive();
                    SwitchToRechercheQuestion();
                    hold_indiceAffichage = indiceAffichage;
                    break;
                case 11:
                    // choix Filière P/M
                    toutDesactive();
                    SwitchFiliere();
                    hold_indiceAffichage = indiceAffichage;
                    break;
            }
        }
        //Automatique swicth to 'Question' when the first question is succesfuly loaded
        if (indiceAffichage == 0 && creatQuestion.premierQuestionChargee)
        {
            // The switch to screen 3 is built on the next frame, because the switch above has
            // already run this frame.
            indiceAffichage = 3;
        }

        if (indiceAffichage == 0)
        {   
            // The rotation grows by 2 degrees per frame, so the spinner's speed depends on the
            // frame rate.
            angleAttente += 2;
            imageattenteRect.transform.localRotation = Quaternion.Euler(0, 0, angleAttente);
        }
    }

    public void affichageParBouton(int newIndice)
    {
        // Saving the current screen before changing it is what lets returnTo go back one step.
        fenetre_precedente = indiceAffichage;
        indiceAffichage = newIndice;
    }

    void toutDesactive()
    {
        for (int i = 0; i < elementAffichage.Length; i++)
        {
            elementAffichage[i].SetActive(false);
        }
    }

    void attente()
    {
        elementAffichage[0].SetActive(true);
    }
    //Return function
    public void returnTo()
    {
        indiceAffichage = fenetre_precedente;
        fenetre_precedente = indiceAffichage;
    }


    void afficheCreatQuestion()
    {
        // Screen 2 also re-enables the CreatQuestion script before showing its panels.
        creatQuestion.enabled = true;
        elementAffichage[1].SetActive(true);
        elementAffichage[3].SetActive(true);
        elementAffichage[4].SetActive(true);
    }
    void SwicthCreatToQuestion()
    {
        elementAffichage[1].SetActive(true);
        elementAffichage[5].SetActive(true);
        elementAffichage[9].SetActive(true);
        elementAffichage[22].SetActive(true);
        resultat.enabled = true;
    }
    void SwitchQuestionToResultats()
    {
        elementAffichage[1].SetActive(true);
        elementAffichage[6].SetActive(true);
    }
    public void SwitchToCorrection()
    {
        elementAffichage[1].SetActive(true);
        elementAffichage[5].SetActive(true);
        elementAffichage[7].SetActive(true);
        elementAffichage[8].SetActive(true);
        elementAffichage[20].SetActive(true);
        elementAffichage[21].SetActive(true);
        elementAffichage[10].SetActive(true);
        elementAffichage[23].SetActive(true);
    }
    void SwitchToStatistique()
    {
        elementAffichage[1].SetActive(true);
        elementAffichage[11].SetActive(true);
        elementAffichage[13].SetActive(true);
    }
    void SwitchToStatistiquePromo()
    {
        elementAffichage[1].SetActive(true);
        elementAffichage[12].SetActive(true);
    }
    public void SwitchToStatistiqueByPromo()
    {

    }
    void SwitchToModifQuestion()
    {
        elementAffichage[1].SetActive(true);
        elementAffichage[15].SetActive(true);
    }
    void SwitchToRechercheQuestion()
    {
        elementAffichage[1].SetActive(true);
        elementAffichage[16].SetActive(true);
    }

    public void options()
    {
        // The options panel (17) and the error message panel (18) exclude each other: opening one
        // hides the other, and calling the method again while its panel is open hides it.
        if (elementAffichage[17].activeSelf == false)
        {
            elementAffichage[17].SetActive(true);
            elementAffichage[18].SetActive(false);
        }
        else
            elementAffichage[17].SetActive(false);
    }

    public void messageErreur()
    {

        if (elementAffichage[18].activeSelf == false)
        {
            elementAffichage[18].SetActive(true);
            // The message is reset each time the error panel opens, not when it closes.
            message.reinitialiseMessage();
            elementAffichage[17].SetActive(false);
        }
        else
            elementAffichage[18].SetActive(false);
    }

    public void SwitchQuestion_Horital_Vertical()
    {
        // Panel 5 is the horizontal question view and 19 the vertical one. Whichever is active is
        // hidden after its question index and every answer toggle state are copied to the other,
        // so the swap keeps the user's place and choices.
        if (elementAffichage[5].activeSelf == true)
        {
            questionGestionVertical.indexNumeroQuestion = questionGestion.indexNumeroQuestion;
            // Both loops run to gestionItem.toggle.Length, so the vertical item must hold at least
            // as many toggles.
            for (int i = 0; i < gestionItem.toggle.Length; i++)
            {
                gestionItemVertical.toggle[i].isOn = gestionItem.toggle[i].isOn;
                // On the correction screen (5), the vertical toggles are made non-interactable so
                // the answers shown cannot be edited.
                if (indiceAffichage==5)
                {
                    gestionItemVertical.toggle[i].interactable = false;
                }
            }
            
            elementAffichage[19].SetActive(true);
            elementAffichage[5].SetActive(false);

        }

        else if (elementAffichage[19].activeSelf == true)
        {
            questionGestion.indexNumeroQuestion = questionGestionVertical.indexNumeroQuestion;
            for (int i = 0; i < gestionItem.toggle.Length; i++)
            {
                gestionItem.toggle[i].isOn = gestionItemVertical.toggle[i].isOn;
            }
            elementAffichage[19].SetActive(false);
            elementAffichage[5].SetActive(true);
        }
    }

    // Filiere P/M
    void SwitchFiliere()
    {        
        elementAffichage[24].SetActive(true);
    }
}
