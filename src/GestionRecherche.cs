/*
 * Builds a question search screen. The user adds criterion rows, each a field dropdown plus a text
 * input, and picks a table and a strict or non-strict mode. Update re-reads every row each frame
 * into critere_Champs, which the search coroutine posts, and into temp_critere_Champs, which is
 * used to show matching snippets. The server reply is split by <quest> into questions and by <qcm>
 * into columns, and a result row is created per question with truncated text, a selection toggle
 * and an edit button. The edit button hands the whole result array and the row index to
 * GestionModif.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Text.RegularExpressions;

public class GestionRecherche : MonoBehaviour {

	LoginV4 loginV4;

	CanvasGestion canvasGestion;

	public CreatQuestion creatQuestion;

	public GestionModif gestionModif;

	public GameObject choixPanel;

	public Dropdown criterTable;

	public Dropdown criterType;

	/// <summary>
	/// The chosen caption text, not its index, is what critereType stores and what the search posts
	/// as "what".
	/// </summary>
	string[] critereTypeTab = new string[2] { "critereNonStrict", "critere_Strict" };

	string critere = "critereNonStrict";

	/// <summary>
	/// Has one row per champsRef entry: column 0 holds the field name and column 1 the search text.
	/// getQuestion_Recherche reads rows by fixed index, so champsRef order must match its form
	/// fields.
	/// </summary>
	private string[,] critere_Champs;

	List<string> champsRef = new List<string>();

	public GameObject critere_Prefab;

	public Transform panel_critere;

	int indexPrefab_Critere;

	public List<GameObject> critere_Prefab_Tab = new List<GameObject>();

	public string[] temp_critere_Champs;

	public Text nombreQuestion;

	string getQuestion;

	string splitQuestion = "<quest>";

	string splitQcm = "<qcm>";

	public string[,] tableauQuestions;

	public GameObject question_Prefab;

	public Transform panel_question;

	GameObject[] question_PrefabTab;

	public List<string> questionSelectionne = new List<string>();

	public Text NbreQSelected;
	void Start ()
	{

		loginV4 = GameObject.Find("Login").GetComponent<LoginV4>();
		canvasGestion = GameObject.Find("Canvas").GetComponent<CanvasGestion>();

		getQuestion = loginV4.tabUrl[9];
		
		// Options follow creatQuestion.table order, which lets modifByButton pass the dropdown's
		// value as GestionModif's table index.
		assignOptionsDropDonw(criterTable, creatQuestion.table);
		assignOptionsDropDonw(criterType, critereTypeTab);

		champsRef.Add("tout champs");
		champsRef.Add("question");
		champsRef.Add("image");
		champsRef.Add("itemA");
		champsRef.Add("itemB");
		champsRef.Add("itemC");
		champsRef.Add("itemD");
		champsRef.Add("itemE");
		champsRef.Add("justification");

		nombreQuestion.text = "Nbr Question: ";

		critere_Champs = new string [champsRef.Count,2];
		for (int i = 0; i < champsRef.Count; i++)
		{
			critere_Champs[i,0] = champsRef[i];
			critere_Champs[i, 1] = string.Empty;
		}

		// One empty criterion row is present from the start.
		CreatePrefabCritere(panel_critere, critere_Prefab, indexPrefab_Critere, critere_Prefab_Tab);
	}

	private void Update()
	{
		for (int y = 0; y < champsRef.Count; y++)
		{
			// Texts are cleared first, so a field whose row was deleted or switched to another
			// field is sent empty.
			critere_Champs[y, 1] = string.Empty;
		}
		temp_critere_Champs = new string[critere_Prefab_Tab.Count];
		for (int i = 0; i < critere_Prefab_Tab.Count; i++)
		{
			Dropdown dd = critere_Prefab_Tab[i].GetComponentInChildren<Dropdown>();
			InputField input = critere_Prefab_Tab[i].GetComponentInChildren<InputField>();

			for (int y = 0; y < champsRef.Count; y++)
			{
				// Rows are matched by dropdown caption; when two rows pick the same field, the
				// later row's text wins.
				if (critere_Champs[y, 0] == dd.captionText.text)
				{
					critere_Champs[y, 1] = input.text;
				}

			}

			// Every row's text is kept here, whatever its field, for the snippet matching in
			// CreatePrefabQuestion.
			temp_critere_Champs[i] = input.text;

		}

		NbreQSelected.text = questionSelectionne.Count.ToString() + " q. séléctionnées";
	}

	public void CreatePrefabCritere(Transform panel, GameObject gameObject, int i, List<GameObject> stockPrefab)
	{
		GameObject instance = Instantiate(gameObject) as GameObject;
		instance.transform.SetParent(panel.transform, false);
		stockPrefab.Add(instance);

		Dropdown dd = instance.GetComponentInChildren<Dropdown>();
		assignOptionsDropDonw(dd, champsRef.ToArray());

		Button button = instance.GetComponentInChildren<Button>();
		// The lambda captures this instance, so each delete button removes its own row.
		button.onClick.AddListener(() => destroy_NewCritere_ByButton(instance));
	}

	public void creat_NewCritere_ByButton()
	{
		 
		CreatePrefabCritere(panel_critere, critere_Prefab, indexPrefab_Critere + 1, critere_Prefab_Tab);

	}

	public void destroy_NewCritere_ByButton(GameObject a)
	{
		// Destroy only takes effect at the end of the frame, so the row is also taken out of the
		// list that Update walks.
		Destroy(a);
		critere_Prefab_Tab.Remove(a);
	}

	public void assignOptionsDropDonw(Dropdown cible, string[] tab)
	{
		cible.options.Clear();
		for (int i = 0; i < tab.Length; i++)
		{
			cible.options.Add(new Dropdown.OptionData(tab[i]));
		}
		cible.captionText = cible.captionText;
	}

	public void critereType (int index)
	{
		// Reads the caption rather than the index argument, so "critereNonStrict" or
		// "critere_Strict" is stored.
		critere = criterType.captionText.text;
	}

	public void CreatePrefabQuestion(Transform panel, GameObject gameObject, int i, GameObject[] stockPrefab)
	{
		GameObject instance = Instantiate(gameObject) as GameObject;
		instance.transform.SetParent(panel.transform, false);
		stockPrefab[i] = instance;

		Text[] texts = instance.GetComponentsInChildren<Text>();

		// The first four columns are shown whole up to 59 characters and otherwise cut to their
		// first 60; for example, a 75-character question shows 60.
		for (int y = 0; y < 4; y++)
		{
			
			if (tableauQuestions[i, y].Length < 60)
			{
				texts[y].text = tableauQuestions[i, y];
			}
			else
			{
				texts[y].text = tableauQuestions[i,y].Substring(0, 60);
			}
		}
		for (int y = 0 + 4; y < 17; y++)
		{
			// For columns 4 to 16, the first criterion text found in the column adds "..."
			// followed by the column from that match to its end; if none is found, the label shows
			// "-". An empty criterion text is contained in every string at index 0, so it shows
			// the whole column. With no criterion rows the loop does not run, and the label keeps
			// its prefab text.
			for (int t = 0; t < temp_critere_Champs.Length; t++)
			{
				if (tableauQuestions[i, y].Contains(temp_critere_Champs[t]))
				{
					int index = tableauQuestions[i, y].IndexOf(temp_critere_Champs[t]);
					texts[y].text += "..." + tableauQuestions[i, y].Substring(index);
					break;

				}
				else {
					if (t == temp_critere_Champs.Length -1)
					{
						texts[y].text = "-";
					}
				}
			}

			Toggle toggle = instance.GetComponentInChildren<Toggle>();
			toggle.onValueChanged.AddListener(delegate (    bool a) {
				// Selection is keyed by the row's first label, the id column, and the list is kept
				// sorted with no duplicates.
				if (toggle.isOn == true && questionSelectionne.Contains(texts[0].text)== false)
				{
					questionSelectionne.Add(texts[0].text);
				}
				else if (toggle.isOn == false && questionSelectionne.Contains(texts[0].text) == true)
				{
					questionSelectionne.Remove(texts[0].text);
				}

				questionSelectionne.Sort();
			});

			Button[] buttons = instance.GetComponentsInChildren<Button>();

			// The row's second button opens question i in the edit screen.
			buttons[1].onClick.AddListener(() => modifByButton(i));
			

		}
	}

	IEnumerator getQuestion_Recherche()
	{
		
		WWWForm form = new WWWForm();
		form.AddField("table", criterTable.captionText.text);
		form.AddField("what", critere);
		// Row indices 0 to 8 follow the order in which champsRef was filled in Start.
		form.AddField("textCommun", critere_Champs[0,1]);
		form.AddField("textquestion", critere_Champs[1, 1]);
		form.AddField("textimage", critere_Champs[2, 1]);
		form.AddField("textitemA", critere_Champs[3, 1]);
		form.AddField("textitemB", critere_Champs[4, 1]);
		form.AddField("textitemC", critere_Champs[5, 1]);
		form.AddField("textitemD", critere_Champs[6, 1]);
		form.AddField("textitemE", critere_Champs[7, 1]);
		form.AddField("textjustification", critere_Champs[8, 1]);

		WWW www = new WWW(getQuestion, form);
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
				string[] tabLigneData = Regex.Split(data, splitQuestion);
				// The count is the number of pieces minus one, because the piece after the last
				// separator holds no question; for example, "a<quest>b<quest>" splits into three
				// pieces and gives 2.
				nombreQuestion.text = "Nbr Question: " + (tabLigneData.Length -1).ToString();
				// The rows of an earlier search are destroyed before the new ones are made.
				for (int i = 0; question_PrefabTab != null && i < question_PrefabTab.Length; i++)
				{
					Destroy(question_PrefabTab[i]);
				}
				// Rows get 23 columns, and each question's pieces fill its row from column 0. The
				// last piece is skipped, matching the count above.
				tableauQuestions = new string[tabLigneData.Length,23];
				question_PrefabTab = new GameObject[tabLigneData.Length];
				for (int y = 0; y < tabLigneData.Length-1; y++)
				{
					string[] tabElementLigne = Regex.Split(tabLigneData[y], splitQcm);
					for (int i = 0; i < tabElementLigne.Length; i++)
					{
						tableauQuestions[y, i] = tabElementLigne[i];
					}
					
					CreatePrefabQuestion(panel_question, question_Prefab, y, question_PrefabTab);
				}
			}
			else
			{
				print("failed");
			}
		}
		yield return new WaitForSeconds(0.3f);

	}

	private void modifByButton(int i)
	{
		// 10 is recorded as the previous window before display 9 is shown.
		canvasGestion.fenetre_precedente = 10;
		canvasGestion.indiceAffichage = 9;
		// The whole result array is shared, not copied, along with the row index; sourceExt makes
		// GestionModif copy column 0 into its id field.
		gestionModif.tabQuestions = tableauQuestions;
		gestionModif.curentIndexQuestion = i;
		gestionModif.indexTable = criterTable.value;
		gestionModif.afficheQuestion = true;
		// on indique a gestion modif que le tableau de question provient d'une source ext
		gestionModif.sourceExt = true;
	}

	public void getQuestion_ByButton()
	{
		StartCoroutine("getQuestion_Recherche");
	}

	public void newRecherche()
	{
		criterTable.value = 0;
		criterType.value = 0;

		for (int i = 0; i < critere_Prefab_Tab.Count; i++)
		{
			Destroy(critere_Prefab_Tab[i]);
		}
		critere_Prefab_Tab = new List<GameObject>();
		indexPrefab_Critere = 0;
		// After every criterion row is destroyed, the search starts again from a single empty row,
		// as in Start.
		CreatePrefabCritere(panel_critere, critere_Prefab, indexPrefab_Critere, critere_Prefab_Tab);

		nombreQuestion.text = "Nbr Question: ";
		// Result rows are destroyed and the array is dropped, while questionSelectionne and
		// tableauQuestions keep their contents.
		if (question_PrefabTab != null)
		{
			for (int i = 0; i < question_PrefabTab.Length; i++)
			{
				Destroy(question_PrefabTab[i]);
			}
			question_PrefabTab = null;
		}
	}
}
