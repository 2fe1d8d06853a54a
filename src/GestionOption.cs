/*
 * Sets which option buttons are visible from the login's statut and multiFiliere values and from
 * the canvas display index, and provides the handlers those buttons call. Switching to the edit
 * screen from display 3 or 5 hands the current question array and index to GestionModif and raises
 * its display flag; from any other display, the canvas's own switch is used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class GestionOption : MonoBehaviour {

	private LoginV4 loginV4;

	private CanvasGestion canvasGestion;

	public GestionModif gestionModif;

	public QuestionGestion questionGestion;

	public CreatQuestion creatQuestion;

	public GestionStat gestionStat;

	public GameObject panelOption;

	public GameObject[] boutonTab = new GameObject[10];

	private void Awake()
	{
		loginV4 = GameObject.Find("Login").GetComponent<LoginV4>();
	}
	void Start ()
	{
		canvasGestion = GameObject.Find("Canvas").GetComponent<CanvasGestion>();

		// Any statut other than admin hides buttons 5 to 7, and nothing here shows them again.
		if (loginV4.statut != "admin")
		{
			boutonTab[5].SetActive(false);
			boutonTab[6].SetActive(false);
			boutonTab[7].SetActive(false);
		}

		if (loginV4.multiFiliere == true)
		{
			boutonTab[9].SetActive(true);
		}
		else
		{
			boutonTab[9].SetActive(false);
		}
		
	}
	void Update()
	{
		// Re-evaluated every frame. Display 3 hides buttons 0, 4 and 9; any other display restores
		// 0 and 4, and restores 9 only for multiFiliere logins.
		if (canvasGestion.indiceAffichage == 3)
		{
			boutonTab[0].SetActive(false);
			boutonTab[4].SetActive(false);
			boutonTab[9].SetActive(false);
		}
		else
		{
			boutonTab[0].SetActive(true);
			boutonTab[4].SetActive(true);
			if (loginV4.multiFiliere == true)
			{ 
				boutonTab[9].SetActive(true);
			}
		}
	}
	

	public void newQCM()
	{
		loginV4.newQCM = true;
		Application.LoadLevel(Application.loadedLevel);
	}

	public void deconexion()
	{
		GameObject logig = GameObject.Find("Login");
		Destroy(logig);
		Application.LoadLevel(Application.loadedLevel);
	}

	public void switchTo_Modif()
	{
		if ( canvasGestion.indiceAffichage == 3 || canvasGestion.indiceAffichage == 5 )
		{
			canvasGestion.fenetre_precedente = canvasGestion.indiceAffichage;
			canvasGestion.indiceAffichage = 9;
			// The same array reference is passed, and sourceExt makes GestionModif copy the row's
			// column 0 into its id field. A later newQuestion in GestionModif swaps in a new
			// array, so creatQuestion's array keeps its contents.
			gestionModif.tabQuestions = creatQuestion.tableauQuestions;
			gestionModif.curentIndexQuestion = canvasGestion.indexCurentQuestion;
			gestionModif.indexTable = creatQuestion.indexUe;
			gestionModif.afficheQuestion = true;
			// on indique a gestion modif que le tableau de question provient d'une source ext
			gestionModif.sourceExt = true;
		}
		else
		{
			canvasGestion.affichageParBouton(9);
		}
		 
	}

	public void returnToStatPerso()
	{
		// Only after viewing another login's stats does this switch back to the logged-in user and
		// ask GestionStat to reload.
		if (gestionStat.loginExt == true)
		{
			gestionStat.loginExt = false;
			gestionStat.loginToTest = loginV4.login;
			gestionStat.reloadBool = true;
		}
	}

	public void boolFiliere()
	{
		// Only ever raises the flag; a value that is already true is left as is.
		if (loginV4.changeFiliere == false)
		{
			loginV4.changeFiliere = true;
		}
	}

}
