/*
 * Fills the results screen once at start. The raw score over creatQuestion.nbrQuestion and the
 * score over 20 are written inside custom HyperText tags, and one button is created per question.
 * Each button shows the question number and truncated text, the value from resultats.resultat
 * column 1, and a colour chosen from that value. Clicking a button switches the canvas to display
 * 5 on that question and loads the student's five answers into locked toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Candlelight.UI;

public class GestionResultat : MonoBehaviour {

	LoginV4 loginV4;

    public CreatQuestion creatQuestion;

    public CanvasGestion canvasGestion;

    public QuestionGestion questionGestion;

    public GestionItem gestionItem;

    public Resultats resultats;

    public HyperText scoreBrut;
    public HyperText scoreSur20;

    public GameObject buttonPrefab;

    public Transform panel;
    void Start () {
		loginV4 = GameObject.Find("Login").GetComponent<LoginV4>();

        scoreBrut.text  = "<noteBrute>" + resultats.score.ToString() + "/" + creatQuestion.nbrQuestion.ToString() + "</noteBrute>";
        scoreSur20.text = "<noteSur20>" + resultats.scoreSur20.ToString() + "/20</noteSur20>";


		for (int i = 0; i < creatQuestion.nbrQuestion; i++)
        {
            CreateAButton(i);
        }
	}
	
	void Update () {
		
	}

    public void CreateAButton(int i)
    {
        GameObject instance = Instantiate(buttonPrefab) as GameObject;
        instance.transform.SetParent(panel.transform, false);
        HyperText[] texts = instance.GetComponentsInChildren<HyperText>();
        string texttotest;
        // Question text comes from column 3 and is cut to its first 60 characters when longer;
        // "..." is always appended.
        if (creatQuestion.tableauQuestions[i, 3].Length < 60) { texttotest = creatQuestion.tableauQuestions[i, 3]; }
        else { texttotest = creatQuestion.tableauQuestions[i, 3].Substring(0, 60); }
        texts[0].text = "Q." + (i+1).ToString() + ": " + texttotest +"...";

        // Column 1 is compared as text, so only the exact strings "0", "0.2", "0.5" and "1"
        // recolour image[2], from red for 0 through orange and yellow to green for 1. Any other
        // text keeps the prefab colour.
        string indexReponse = resultats.resultat[i, 1].ToString();
        texts[1].text = indexReponse ;

        Image[] image = instance.GetComponentsInChildren<Image>();
        switch (indexReponse)
        {
            case "0":
                image[2].color = new Color32(255, 81, 87, 255);
                break;
            case "0.2":
                image[2].color = new Color32(255, 164, 71, 255);
                break;
            case "0.5":
                image[2].color = new Color32(229, 212, 125, 255);
                break;
            case "1":
                image[2].color = new Color32(60, 171, 153, 255);
                break;
        }

        Button button = instance.GetComponentInChildren<Button>();
        // i is this call's parameter, so each button keeps its own question index.
        button.onClick.AddListener(() => SwitchToCorrection(i));
 
    }

    public void SwitchToCorrection(int i)
    {
        canvasGestion.indiceAffichage = 5;
        questionGestion.indexNumeroQuestion = i;

        for (int y = 0; y < 5; y++)
        {
            gestionItem.toggle[y].isOn = resultats.reponsesEtudiant[questionGestion.indexNumeroQuestion, y];
            // Toggles are made non-interactable so the shown answers cannot be changed from this
            // view.
            gestionItem.toggle[y].interactable = false;
        }

    }
   
}
