/*
 * Drives the question editing panel. It either loads one question row from a server or receives a
 * row array from GestionOption or GestionRecherche, shows its columns in input fields, and sends
 * single-column updates back. Display happens in Update through the one-shot afficheQuestion flag,
 * so other components only set tabQuestions, curentIndexQuestion, indexTable and sourceExt and
 * then raise the flag. Each field's button posts that field's column name and text, together with
 * the id and table from the choix panel, and server replies build up in a log label. When column 4
 * holds a web address, the image is downloaded and shown in a zoomable panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Text.RegularExpressions;
using Candlelight.UI;
using System.Linq;
using System;
using UnityEngine.Events;

public class GestionModif : MonoBehaviour {

	public string idModif = string.Empty;

	private LoginV4 loginV4;

	private CanvasGestion canvasGestion;

	public CreatQuestion creatQuestion;

	public QuestionGestion questionGestion;

	public InputField[] choixId;

	private HyperText[] choixHypertext;

	[SerializeField]
	private InputField[] inputFiledTab;

	private HyperText[] hypertextTitre;

	[SerializeField]
	private GameObject gestionModif;

	[SerializeField]
	public GameObject choix;

	[SerializeField]
	private GameObject RetourRecherche;

	[SerializeField]
	private GameObject pannelImage;

	[SerializeField]
	private RectTransform panelRawImage;

	[SerializeField]
	private RawImage image;

	[SerializeField]
	private Slider sliderZoom;

	Vector2 tailleImage = new Vector2(0,0);

	Vector2 sizePanel = new Vector2(0, 0);

	Vector2 taillePanelDebut = new Vector2(0, 0);

	/// <summary>
	/// Column names in server order. Index i names input field i and title label i, so the title
	/// labels must not outnumber these 16 entries.
	/// </summary>
	private string[] elementQuestion = new string[] {"id","ue","chapitre","question","image","itemA","itemB", "itemC","itemD","itemE","reponse","justification","auteur","annee","statut","version" };

	/// <summary>
	/// Holds one question row of 22 columns. Other components may replace it with their own larger
	/// array, which is then shared rather than copied.
	/// </summary>
	public string[,] tabQuestions = new string[1, 22];

	public int indexTable;
	public bool afficheQuestion;

	/// <summary>
	/// afficheImageEnonce reads only slot 0.
	/// </summary>
	public Texture2D[] tabTexture2D = new Texture2D [10];

	private string modifUrl;

	private string getQuestionUrl;

	/// <summary>
	/// Set while a modification request is in flight; modifQuestion drops any click made during
	/// that time rather than queueing it.
	/// </summary>
	bool modifQ;

	public int curentIndexQuestion;
	public bool sourceExt;

	public bool switchByQCM;

	public void Start()
	{
		loginV4 = GameObject.Find("Login").GetComponent<LoginV4>();
		canvasGestion = GameObject.Find("Canvas").GetComponent<CanvasGestion>();
		choixId = choix.GetComponentsInChildren<InputField>();
		choixHypertext = choix.GetComponentsInChildren<HyperText>();

		inputFiledTab = gestionModif.GetComponentsInChildren<InputField>();
		modifUrl = loginV4.tabUrl[11];
		getQuestionUrl = loginV4.tabUrl[4];

		choixHypertext[2].text = "Retour Php: ";

		hypertextTitre = gestionModif.GetComponentsInChildren<HyperText>();
		for (int i = 0; i < hypertextTitre.Length; i++)
		{
			hypertextTitre[i].text = elementQuestion[i];
		}

		Button[] buttonTab = gestionModif.GetComponentsInChildren<Button>();
		for (int i = 0; i < buttonTab.Length; i++)
		{
			// A fresh copy is captured on each iteration, so button i sends column i+1. The first
			// button edits elementQuestion[1], "ue", and the id column 0 gets no button.
			int a = i+1;
			buttonTab[i].onClick.AddListener(() => modifByButton(a));
		}

		// Kept as the starting size that every image resize in afficheImageEnonce begins from, so
		// sizes from earlier images do not compound.
		taillePanelDebut = panelRawImage.sizeDelta;

	}
	private void Update()
	{
		// tables
		choixId[1].text = creatQuestion.table[indexTable];

		// Other components raise this flag after filling tabQuestions. Showing the row once here
		// and then clearing the flag keeps the fields from being overwritten every frame.
		if (afficheQuestion == true)
		{
			assigneAffichage(tabQuestions, curentIndexQuestion);
			afficheQuestion = false;
		}

		if (pannelImage.activeSelf == true)
		{
			// The slider value becomes the x and y scale, so 1.5 shows the image at one and a half
			// times its size; z is set to 0.
			image.transform.localScale = new Vector3(sliderZoom.value, sliderZoom.value, 0);
		}
	}

	public void newQuestion()
	{
		for (int i = 0; i < inputFiledTab.Length; i++)
		{
			inputFiledTab[i].text = string.Empty;
		}
		choixHypertext[0].text = string.Empty;
		choixHypertext[2].text = "Retour Php: ";
		// A fresh array is allocated instead of clearing the old one, so an array handed over by
		// another component is left untouched.
		tabQuestions = new string[1, 22];
		tabTexture2D = new Texture2D[10];
		curentIndexQuestion = 0;

	}

	public void idToModif()
	{
		idModif = choixId[0].text;
	}

	// bouton gestion tableau -----------------------
	public void upIndexTable()
	{
		// Keeps indexTable within 0 to table.Length-1.
		if (indexTable < creatQuestion.table.Length -1)
		{
			indexTable = indexTable + 1;
		}
	}

	public void downIndexTable()
	{
		if (indexTable >0)
		{
			indexTable = indexTable - 1;
		}
	}
	//---------------------------------------------------------------



	// affichage choosen question

	public void getQuestionToModif()
	{
		newQuestion();
		int id;
		// Nothing is fetched while the id field is empty or not a number.
		if (int.TryParse(choixId[0].text, out id))
		{
			StartCoroutine(getQCM(choixId[1].text, id, 0, false));
		}

	}

	public void assigneAffichage(string[,] tab, int index)
	{
		// Field i takes column i, so the array must have at least as many columns as there are
		// input fields.
		for (int i = 0; i < inputFiledTab.Length; i++)
		{
			inputFiledTab[i].text = tab[index, i];
		}
		// Only rows handed over from another component carry their id into the id field. The flag
		// is cleared below so later loads do not repeat this.
		if (sourceExt == true)
		{
			choixId[0].text = tab[index, 0];
		}

		if (tab[index, 4] != string.Empty && tab[index, 4].Contains("http://www"))
		{
			StartCoroutine(getImage(inputFiledTab[4].text, 0));
		}
		else
		{
			afficheImageEnonce(false);
		}

		sourceExt = false;

	}

	public void afficheImageEnonce(bool ordre)
	{
		if (ordre == true)
		{
			pannelImage.SetActive(true);
			Texture2D tex = tabTexture2D[0];
			// The panel is resized from its starting size to fit the texture, through
			// questionGestion, before the texture is shown.
			panelRawImage.sizeDelta = questionGestion.resizeImageInPanel(taillePanelDebut, panelRawImage, tex);
			image.texture = tex;
		}
		else
		{
			pannelImage.SetActive(false);
		}
	}

	// bouton de modification des champs
	public void modifByButton(int i)
	{
		// Posts the current table and id from the choix panel with column name i and that field's
		// text; for example, i = 3 sends column "question".
		StartCoroutine(modifQuestion(choixId[1].text, choixId[0].text, elementQuestion[i], inputFiledTab[i].text));
	}
	//-------------------------------------------

	IEnumerator getImage(string imgUrl, int ligneId)
	{
		WWW www = new WWW(imgUrl);
		yield return www;
		tabTexture2D[ligneId] = www.texture;
		afficheImageEnonce(true);
	}
	public IEnumerator getQCM(string tableCible, int id,  int ligneId, bool quadBool)
	{
		WWWForm form = new WWWForm();
		form.AddField("table", tableCible);
		form.AddField("id", id);

		
		// The reply is either the word failed or one row whose columns are separated by
		// creatQuestion.splitQcm.
		WWW www = new WWW(getQuestionUrl, form);
		yield return www;

		if (www.error != null)
		{
			print(www.error.ToString());
		}
		else
		{
			if (www.text != "failed")
			{
				string data = www.text.ToString();
				string[] tabLigneData = Regex.Split(data, creatQuestion.splitQcm);
				// Only the first 22 pieces are copied into row 0, so the reply must split into at
				// least 22 pieces.
				for (int i = 0; i < 22; i++) {
					tabQuestions[0, i] = tabLigneData[i];
				}
				assigneAffichage(tabQuestions, 0);

			}
			else
			{
				print("failed");
			}
			yield return new WaitForSeconds(0.3f);
		}
	}

	IEnumerator modifQuestion(string tableChoix, string id, string colonne, string newText)
	{
		// If a request is already in flight, this call ends at once without sending anything.
		if (modifQ == false)
		{
			modifQ = true;
			

			WWWForm form = new WWWForm();
			form.AddField("table", tableChoix);
			form.AddField("id", id);
			form.AddField("colonne", colonne);
			form.AddField("newText", newText);

			WWW www = new WWW(modifUrl, form);
			yield return www;

			if (www.error != null)
			{
				print(www.error.ToString());
			}
			else
			{
				if (www.text != "failed")
				{
					// Each successful reply is appended on a new line under the "Retour Php: "
					// heading that newQuestion restores.
					choixHypertext[2].text += "\n" + www.text.ToString();
				}
			}
			// Cleared after any reply, error or not, so the next button click can send again.
			modifQ = false;
			yield return new WaitForSeconds(0.3f);
		}
	}

	public void retourTo()
	{
		// Fields and arrays are cleared before the canvas changes screen.
		newQuestion();
		canvasGestion.returnTo();
	}
}
