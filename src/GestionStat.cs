/*
 * Fetches a user's per-unit averages and question counts from a server, splits the units into two
 * semesters, and shows a summary plus one bar row per unit for the chosen semester. Start reads
 * the request URL and the semester split from other scene objects, then starts the request unless
 * another account's stats are being viewed. ToGetStat fills tabMoyNombreQuestion and stockPrefab,
 * computes both semester summaries, then shows S1. switchSemestre builds each semester's rows only
 * once per fetch. A reload destroys the rows, resets counts and flags, and fetches again; setting
 * reloadBool from outside triggers one on the next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Candlelight.UI;

public class GestionStat : MonoBehaviour
{
	private LoginV4 loginV4;
	private CanvasGestion canvasGestion;

	[SerializeField] private GameObject[] switchAffichageBouton;
	public GameObject panelSat;

	private string getStat;
	public string loginToTest = string.Empty;
	private bool gettingStat;

	/// <summary>
	/// Each unit record in the response ends with splitUE, so the last split piece is dropped;
	/// within a record, splitInUE separates name, average and question count.
	/// </summary>
	private string splitUE = "<ue>";
	private string splitInUE = "<in_ue>";

 	/// <summary>
 	/// One row per unit, with columns name, average and question count as strings; rows below
 	/// limitUE belong to S1, the rest to S2.
 	/// </summary>
 	private string[,] tabMoyNombreQuestion;

 	public GameObject statPrefab;
 	public Transform panelS1;
 	public Transform panelS2;

 	public GameObject panel_S1;
 	public GameObject panel_S2;

 	[SerializeField]private Candlelight.UI.HyperText S1UI;
 	[SerializeField]private Candlelight.UI.HyperText S2UI;

 	public Candlelight.UI.HyperText moyenne;
 	public Candlelight.UI.HyperText nombreQuestion;

 	private double moyenneS1;
 	private int nombreQuestionS1;

 	private double moyenneS2;
 	private int nombreQuestionS2;

 	/// <summary>
 	/// These flags stop rows from being built twice when switching semesters; relaodStat clears
 	/// them so the next fetch rebuilds the rows.
 	/// </summary>
 	private bool S1_Prefab = false;
 	private bool S2_Prefab = false;

 	/// <summary>
 	/// Count of S1 units, read from CanvasGestion; it is the index where S2 rows begin.
 	/// </summary>
 	private int limitUE;

 	[SerializeField]private GameObject imageFondS1;
 	[SerializeField]private GameObject imageFondS2;

 	/// <summary>
 	/// Indexed like tabMoyNombreQuestion so that relaodStat can destroy every row it built.
 	/// </summary>
 	private GameObject[] stockPrefab;

 	public bool reloadBool = false;
 	public bool loginExt = false;

    public void Start()
    {
    	loginV4 = GameObject.Find("Login").GetComponent<LoginV4>();
    	canvasGestion = GameObject.Find("Canvas").GetComponent<CanvasGestion>();

    	getStat = loginV4.tabUrl[7];

        limitUE = canvasGestion.Length_UES1;
        
        S1UI.text = canvasGestion.tabSemestre[0];
        S2UI.text = canvasGestion.tabSemestre[1];

        if(!loginExt){
        	StartCoroutine(ToGetStat(loginV4.login, loginV4.currentFiliere));
        } else {
        	afficheBoutonRetour(true);
        }
        
    }

    private void Update()
    {

    	// A reload started this way fetches loginToTest, not the logged-in user.
    	if(reloadBool)
    	{

    		relaodStat(loginToTest, loginV4.currentFiliere);
    		reloadBool = false;

    	}


    }

    public void CreatePrefabStat(Transform panel, int i)
    {
    	GameObject statGo = Instantiate(statPrefab) as GameObject;
    	statGo.transform.SetParent(panel.transform, false);
    	stockPrefab[i] = statGo;

    	// The code relies on child order: texts 0 to 2 are name, average and count, image 2 is the
    	// coloured band, and layouts 3 and 4 split the bar width.
    	HyperText[] tabText = statGo.GetComponentsInChildren<HyperText>();
    	Image[] tabImgBand = statGo.GetComponentsInChildren<Image>();
    	LayoutElement[] tabLayout = statGo.GetComponentsInChildren<LayoutElement>();

		tabText[0].text = tabMoyNombreQuestion[i,0];

		// A count of "0", an empty string or a single space means the unit has no questions.
		if(tabMoyNombreQuestion[i,2] != "0" && tabMoyNombreQuestion[i,2] != string.Empty && tabMoyNombreQuestion[i,2] != " "){

			tabText[1].text = tabMoyNombreQuestion[i,1];
			tabText[2].text = tabMoyNombreQuestion[i,2];

			// Example: an average of 12 gives coef 0.6, so the filled part gets 0.6 of the width,
			// the rest 0.4, and the band takes the 10 to 15 colour. An average above 20 matches no
			// branch and keeps the prefab's colour.
			float coef = float.Parse(tabText[1].text, System.Globalization.CultureInfo.InvariantCulture) / 20f;

			if(float.Parse(tabText[1].text, System.Globalization.CultureInfo.InvariantCulture) <= 5f){

				tabImgBand[2].color = new Color32(255, 81, 87, 255);

			} else if(float.Parse(tabText[1].text, System.Globalization.CultureInfo.InvariantCulture) > 5f && float.Parse(tabText[1].text, System.Globalization.CultureInfo.InvariantCulture) <= 10f) {

				tabImgBand[2].color = new Color32(255, 164, 71, 255);

			} else if(float.Parse(tabText[1].text, System.Globalization.CultureInfo.InvariantCulture) > 10f && float.Parse(tabText[1].text, System.Globalization.CultureInfo.InvariantCulture) <= 15f) {

				tabImgBand[2].color = new Color32(229, 212, 125, 255);

			} else if(float.Parse(tabText[1].text, System.Globalization.CultureInfo.InvariantCulture) > 15f && float.Parse(tabText[1].text, System.Globalization.CultureInfo.InvariantCulture) <= 20f) {

				tabImgBand[2].color = new Color32(60, 171, 153, 255);

			}
															
			tabLayout[3].flexibleWidth = coef;
			tabLayout[4].flexibleWidth = 1f - coef;	

		} else {

			tabText[1].text = "<i>Aucune question renseignée</i>";
			tabText[2].text = "-";

			tabImgBand[2].color = new Color(0, 0, 0, 0);

			tabLayout[3].flexibleWidth = 0f;
			tabLayout[4].flexibleWidth = 1f;

		}
    }

    IEnumerator ToGetStat(string loginCible, string filiere)
	{
		// The flag blocks a second request from starting while one is in flight. It is cleared
		// after the 0.3 s delay at the end, or just before a retry.
		if(!gettingStat){
			gettingStat = true;
			WWWForm form = new WWWForm();
	  
			form.AddField("login", loginCible);
			form.AddField("filiere", filiere);

		  	WWW www = new WWW(getStat, form);
		  	yield return www;

		  	// After a network error, the request starts again at once, with no delay.
		  	if (www.error != null) 
		  	{
				Debug.Log(www.error.ToString());
				Debug.Log("Les stats ont été rechargé");
				gettingStat = false;
				StartCoroutine(ToGetStat(loginCible, filiere));
				yield break;
			} else {
				// The server's "failed" reply and the bare HTML reply are handled like an error.
				if(www.text != "failed" && www.text != "<HTML></HTML> ()"){

					string returnedString = www.text.ToString();

					string[] values = Regex.Split(returnedString, splitUE);

					// Example: "A<in_ue>12.5<in_ue>4<ue>B<in_ue>0<in_ue>0<ue>" splits into three
					// pieces, the last one empty, giving two rows.
					tabMoyNombreQuestion = new string[values.Length-1, 3];
					stockPrefab = new GameObject[values.Length-1];

					for(int i = 0; i < values.Length-1; i++){
						string[] currentInUE = Regex.Split(values[i], splitInUE);

						tabMoyNombreQuestion[i, 0] = currentInUE[0];
						tabMoyNombreQuestion[i, 1] = currentInUE[1];
						tabMoyNombreQuestion[i, 2] = currentInUE[2];
					}

					yield return new WaitForSeconds(0.3f);

					// Both sums add to the question counts without resetting them, so they depend
					// on relaodStat having zeroed those counts before.
					caluculeS1();
					caluculeS2();

					switchSemestre("S1");

				} else {
					Debug.Log("La page affiche: " + www.text + ", les stats ont été rechargé");
					gettingStat = false;
					StartCoroutine(ToGetStat(loginCible, filiere));
					yield break;
				}
			}
			yield return new WaitForSeconds(0.3f);
			gettingStat = false;
		}
	}

	public void switchSemestre(string semestre){

		

		if(semestre == "S1")
		{
			panel_S1.SetActive(true);
			panel_S2.SetActive(false);

			moyenne.text = "<noteBrute>"+moyenneS1+"</noteBrute>";
			nombreQuestion.text = "<noteBrute>"+nombreQuestionS1+"</noteBrute>";

			if(!S1_Prefab){
				// Builds rows 0 to limitUE-1; a response with fewer rows than limitUE would index
				// past the array.
				for(int i = 0; i < limitUE; i++){
		    		CreatePrefabStat(panelS1, i);
		    	}

		    	S1_Prefab = true;
			}


		} else if (semestre == "S2") {
			panel_S1.SetActive(false);
			panel_S2.SetActive(true);

			moyenne.text = "<noteBrute>"+moyenneS2+"</noteBrute>";
			nombreQuestion.text = "<noteBrute>"+nombreQuestionS2+"</noteBrute>";

			if(!S2_Prefab){
				for(int i = limitUE; i < tabMoyNombreQuestion.GetLength(0); i++){
		    		CreatePrefabStat(panelS2, i);
		    	}

		    	S2_Prefab = true;
			}

		}
	}

  	public void reloadByBouton()
	{	


		// Picks the account being shown: loginToTest while viewing another account, otherwise the
		// logged-in user.
		string bidouillageString = string.Empty;

		if(loginExt){
			bidouillageString = loginToTest;
		} else {
			bidouillageString = loginV4.login;
		}

		relaodStat(bidouillageString, loginV4.currentFiliere);	
		
	}

    public void relaodStat(string loginCible, string filiere)
    {

    	if(stockPrefab != null){
    		// stockPrefab stays null until the first fetch succeeds, so the loop is skipped before
    		// then.
    		for(int i = 0; i < tabMoyNombreQuestion.GetLength(0); i++){
    			Destroy(stockPrefab[i]);
    		}
    	}

    	// Only the counts need resetting; the averages are overwritten by each calculation.
    	nombreQuestionS1 = 0;
    	nombreQuestionS2 = 0;

    	imageFondS1.SetActive(true);
    	imageFondS2.SetActive(false);

    	S1_Prefab = false;
    	S2_Prefab = false;

    	if(loginExt){
        	afficheBoutonRetour(true);
        }

    	StartCoroutine(ToGetStat(loginCible, filiere));
    }

    public void retourTo()
    {
    	// Leaves the other account's view and hands control back to CanvasGestion.
    	afficheBoutonRetour(false);
    	loginExt = false;

    	canvasGestion.returnTo();
    }

    private void afficheBoutonRetour(bool _bool)
    {
    	// Button 0 shows when _bool is false and button 1 when it is true, so only one is active
    	// at a time.
    	switchAffichageBouton[0].SetActive(!_bool);
    	switchAffichageBouton[1].SetActive(_bool);

    }

    private void caluculeS1()
    {


    	float somme = 0f;
    	int nUE = 0;

    	// Covers S1 rows only; units without questions add nothing to the sum, the unit count or
    	// the question total.
    	for(int i = 0; i < limitUE; i++)
		{
			if(tabMoyNombreQuestion[i,2] != "0" && tabMoyNombreQuestion[i,2] != string.Empty && tabMoyNombreQuestion[i,2] != " "){
				nUE = nUE + 1;
				somme = somme + float.Parse(tabMoyNombreQuestion[i,1], System.Globalization.CultureInfo.InvariantCulture);
				nombreQuestionS1 = nombreQuestionS1 + int.Parse(tabMoyNombreQuestion[i,2]);
			}
			
		}

		// This is the unweighted mean of the unit averages, rounded to 2 decimals. Units with 12
		// and 16 give 14, whatever their question counts. Only units that have questions are
		// counted; with none the mean is 0.
		moyenneS1 = nUE == 0 ? 0 : System.Math.Round((double)(somme / nUE), 2);

    }

    private void caluculeS2()
    {


    	float somme = 0f;
    	int nUE = 0;

    	// Same rule as caluculeS1, over the rows from limitUE to the end of the table.
    	for(int i = limitUE; i < tabMoyNombreQuestion.GetLength(0); i++)
		{
			if(tabMoyNombreQuestion[i,2] != "0" && tabMoyNombreQuestion[i,2] != string.Empty && tabMoyNombreQuestion[i,2] != " "){
				nUE = nUE + 1;
				somme = somme + float.Parse(tabMoyNombreQuestion[i,1], System.Globalization.CultureInfo.InvariantCulture);
				nombreQuestionS2 = nombreQuestionS2 + int.Parse(tabMoyNombreQuestion[i,2]);
			}
			
		}

		moyenneS2 = nUE == 0 ? 0 : System.Math.Round((double)(somme / nUE), 2);

    }


}
