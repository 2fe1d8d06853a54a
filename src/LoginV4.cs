/*
 * Runs the app's opening network sequence as a singleton that survives scene loads. Start asks a
 * fixed endpoint for a login URL and shows the login screen through canvasGestion.indiceAffichage.
 * startTestLogin posts the typed credentials to that URL. The reply gives a status, the filiere
 * choice and a new URL table. With one filiere, getElementUI runs at once; otherwise a chooser is
 * shown and filiereButton is awaited. getElementUI fills the CanvasGestion semester, UE and table
 * arrays. Each request coroutine has a busy flag that blocks overlapping calls, and it restarts
 * itself after a network error or a placeholder reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using System.Linq;

public class LoginV4 : MonoBehaviour
{
    /// <summary>
    /// Awake keeps the first instance alive across scene loads and destroys later copies, so tabUrl
    /// and currentFiliere survive the reload started by filiereButton.
    /// </summary>
    private static LoginV4 _instance;
    public GestionFiliere gestionFiliere;
    public CanvasGestion canvasGestion;
    public GameObject elementLogin;
    public GameObject panelAttente;
    public GameObject incorect;
    public GestionOption gestionOption;
    /// <summary>
    /// Set while a login request is in flight so that repeated button presses do not start parallel
    /// requests.
    /// </summary>
    private bool gettingLogin;
    public bool newQCM;

    /// <summary>
    /// Delimiters for Regex.Split on server replies; they hold no regex metacharacters, so they
    /// match literally.
    /// </summary>
    private string splitUrl = "<url>";
    private string splitInfo = "<info>";

    public Text loginText;
    public InputField mdpText;

    /// <summary>
    /// login and mdp are copied from the UI fields every frame in Update, and testLogin posts these
    /// copies.
    /// </summary>
    public string login = string.Empty;
    public string mdp = string.Empty;

    /// <summary>
    /// Raw login reply, kept as returned before it is parsed.
    /// </summary>
    [SerializeField]
    string infoPlayer;
    /// <summary>
    /// First field of the info section of the login reply.
    /// </summary>
    public string statut = string.Empty;
    private string numberSerie = "YOUR_SERIAL_NUMBER";
    private string getUrl = "http://qcm-server.example/qcm_V5/php/xyttapplm22xt_v5.php";

    
    public bool multiFiliere;
    public string[] filiereTab;
    public string currentFiliere;

    public string resultat;
    public bool autreEssaie;

    //RECUPERER URL

    public string[] tabUrl;

    private bool gettingUrl;
    private bool urlOK;
    private bool gettingElementUI;

    public Text frame;
    private int frameRate;

    /// <summary>
    /// semUeTab splits the element reply into three sections, ttt splits a section into two halves,
    /// and intraText splits a half into items.
    /// </summary>
    private string splitUIsemUeTab = "<semUeTab>";
    private string splitIntraText = "<intraText>";
    private string splitTTT = "<ttt>";

    public bool changeFiliere;
    /// <summary>
    /// The Canvas is looked up on every instance, then this object is kept only if no instance
    /// exists yet.
    /// </summary>
    void Awake(){

        canvasGestion = GameObject.Find("Canvas").GetComponent<CanvasGestion>();
        if (_instance == null)
        {
            _instance = this;
       

            DontDestroyOnLoad(this);
        
        }
        else if (this != _instance)
        {
            // A copy created when the scene loads again is destroyed, so the first instance stays
            // the only one.
            Destroy(gameObject);
        }
    }
	// Use this for initialization
	void Start () {

        StartCoroutine(toGetUrl("first"));    
	}
	
	// Update is called once per frame
	void Update () {

        
        // A scene reload destroys the old Canvas while this object survives, so the reference is
        // found again when it is missing.
        if (canvasGestion == null)
        {
            canvasGestion = GameObject.Find("Canvas").GetComponent<CanvasGestion>();
        }

        // filiereButton sets newQCM before it reloads the scene. The flag is used once here, so
        // the new scene fetches the chosen filiere's data.
        if (newQCM)
        {
            StartCoroutine(getElementUI(currentFiliere));
            newQCM = false; 
        }
        if (loginText != null)
        {
            login = loginText.text;
            mdp = mdpText.text;
        }
	}

    /// <summary>
    /// Posts numberSerie and what. A network error or a "failed" or empty-HTML body clears the flag
    /// and starts a new copy at once, with no retry limit. On success the whole body becomes
    /// tabUrl[0], and a non-empty value switches the display to index 1.
    /// </summary>
    IEnumerator toGetUrl(string what)
    {

        if (!gettingUrl)
        {
            gettingUrl = true;

            WWWForm form = new WWWForm();
            form.AddField("numberSerie", numberSerie);
            form.AddField("what", what);
            WWW www = new WWW(getUrl, form);
            yield return www;

            if (www.error != null)
            {
                Debug.Log(www.error.ToString());
                Debug.Log("Url récup relancé");
                gettingUrl = false;
                StartCoroutine(toGetUrl(what));
            }
            else
            {
                if (www.text != "failed" && www.text != "<HTML></HTML> ()")
                {
                    string returnedString = www.text.ToString();

                    tabUrl = new string[1];

                    tabUrl[0] = returnedString;

                    yield return new WaitForSeconds(0.3f);


                    // An empty body leaves urlOK false, so the display stays where it was.
                    if (tabUrl[0] != null && tabUrl[0] != string.Empty)
                    {
                        urlOK = true;
                    }
                    if (urlOK)
                    {
                        canvasGestion.indiceAffichage = 1;
                    }
                }
                else
                {
                    Debug.Log("Recharge car la page affiche: " + www.text);
                    gettingUrl = false;
                    StartCoroutine(toGetUrl(what));
                }
            }

            yield return new WaitForSeconds(0.3f);
        }

    }

    /// <summary>
    /// The reply has an info part and a URL part split by splitInfo. The info part splits by
    /// splitUrl into status, filiere (or "MULTI"), a $-separated filiere list and a single-filiere
    /// flag. For example
    /// "etu&lt;url&gt;L1&lt;url&gt;L1&lt;url&gt;true&lt;info&gt;a&lt;url&gt;b&lt;url&gt;" gives
    /// statut "etu", tabUrl {"a","b"} and currentFiliere "L1".
    /// </summary>
    IEnumerator testLogin(string urlLogin)
    {

        if (!gettingLogin)
        {
            gettingLogin = true;

            WWWForm form = new WWWForm();
            form.AddField("login", login);
            form.AddField("mdp", mdp);
            WWW www = new WWW(urlLogin, form);
            yield return www;

            if (www.error != null)
            {
                Debug.Log(www.error.ToString());
                Debug.Log("Recharge testLogin");
                gettingLogin = false;
                StartCoroutine(testLogin(urlLogin));
            }
            else
            {
                if (www.text != "failed" && www.text != "<HTML></HTML> ()" && www.text != "<HTML></HTML>")
                {
                    string returnedString = www.text.ToString();

                    infoPlayer = returnedString;

                    // "Erreur" means the credentials were refused. The code shows the incorect
                    // object, sets autreEssaie and clears the flag so the user can try again.
                    if (returnedString != "Erreur")
                    {
                        String[] subInfo = Regex.Split(returnedString, splitInfo);
                        String[] elemInfo = Regex.Split(subInfo[0], splitUrl);
                        String[] subUrl = Regex.Split(subInfo[1], splitUrl);

                        statut = elemInfo[0];

                        // The URL section ends with a delimiter, so the split leaves an empty last
                        // piece that is dropped here: "a<url>b<url>" splits into three parts but
                        // keeps two.
                        tabUrl = new string[subUrl.Length - 1];

                        for (int i = 0; i < subUrl.Length - 1; i++)
                        {
                            tabUrl[i] = subUrl[i];
                        }
                        // The data is loaded directly only when the flag is "true" and the name is
                        // not "MULTI". Every other case shows the chooser (display 11) built from
                        // the $ list.
                        if (elemInfo[3] == "true" && elemInfo[1] != "MULTI")
                        {
                            currentFiliere = elemInfo[1];
                            StartCoroutine(getElementUI(elemInfo[1]));
                            gettingLogin = false;
                        }
                        else
                        {
                            multiFiliere = true;
                            // For example "L1$L2" becomes {"L1","L2"}.
                            String[] subFiliere = elemInfo[2].Split('$');
                            filiereTab = new string[subFiliere.Length];

                            for (int i = 0; i < subFiliere.Length; i++)
                            {
                                filiereTab[i] = subFiliere[i];
                            }


                            canvasGestion.indiceAffichage = 11;
                        }
                    }
                    else
                    {
                        autreEssaie = true;
                        incorect.SetActive(true);
                        gettingLogin = false;
                    }
                }
                else
                {
                    Debug.Log("Recharge car la page affiche: " + www.text);
                    gettingLogin = false;
                    StartCoroutine(testLogin(urlLogin));
                }
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Posts filiere to tabUrl[1], so a login must have filled the URL table first. Sections 2 and
    /// 3 each have two halves that are joined. The UE half lengths are stored so the boundary can
    /// be found again. For example
    /// "S1&lt;intraText&gt;S2&lt;semUeTab&gt;A&lt;intraText&gt;B&lt;ttt&gt;C&lt;semUeTab&gt;t1&lt;ttt&gt;t2"
    /// gives tabSemestre {S1,S2}, tabUE {A,B,C}, Length_UES1 2, Length_UES2 1 and table {t1,t2}.
    /// </summary>
    public IEnumerator getElementUI(string filiere)
    {
        if (!gettingElementUI)
        {
            currentFiliere = filiere;

            gettingElementUI = true;

            WWWForm form = new WWWForm();
            form.AddField("filiere", filiere);
            WWW www = new WWW(tabUrl[1], form);
            yield return www;

            if (www.error != null)
            {
                Debug.Log(www.error.ToString());
                Debug.Log("Recharge GetElement");
                gettingElementUI = false;
                StartCoroutine(getElementUI(filiere));
            }
            else
            {
                if (www.text != "failed" && www.text != "<HTML></HTML> ()")
                {
                    string returnedString = www.text.ToString();

                    String[] subAll = Regex.Split(returnedString, splitUIsemUeTab);

                    String[] subsemestre = Regex.Split(subAll[0], splitIntraText);

                    String[] subUe1 = Regex.Split(subAll[1], splitTTT);
                    String[] subUe2 = Regex.Split(subUe1[0], splitIntraText);
                    String[] subUe3 = Regex.Split(subUe1[1], splitIntraText);

                    String[] subTable1 = Regex.Split(subAll[2], splitTTT);
                    String[] subTable2 = Regex.Split(subTable1[0], splitIntraText);
                    String[] subUTable3 = Regex.Split(subTable1[1], splitIntraText);

                    canvasGestion.tabSemestre = new string[subsemestre.Length];

                    for (int i = 0; i < subsemestre.Length; i++)
                    {
                        canvasGestion.tabSemestre[i] = subsemestre[i];
                    }

                    canvasGestion.tabUE = subUe2.Concat(subUe3).ToArray();

                    canvasGestion.Length_UES1 = subUe2.Length;
                    canvasGestion.Length_UES2 = subUe3.Length;


                    canvasGestion.table = subTable2.Concat(subUTable3).ToArray();
                    // The display moves to 2 only when the last element of each array is
                    // non-empty; a trailing delimiter leaves the current screen in place. The busy
                    // flag is cleared in either case.
                    if (canvasGestion.tabSemestre[canvasGestion.tabSemestre.Length - 1] != string.Empty && canvasGestion.table[canvasGestion.table.Length - 1] != string.Empty && canvasGestion.tabUE[canvasGestion.tabUE.Length - 1] != string.Empty)
                    {
                       canvasGestion.indiceAffichage = 2;
                    }
                    gettingElementUI = false;
                }
                else
                {
                    Debug.Log("Recharge car la page affiche: " + www.text);
                    gettingElementUI = false;
                    StartCoroutine(getElementUI(filiere));
                }
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Until a login succeeds, tabUrl[0] is the URL that toGetUrl fetched.
    /// </summary>
    public void startTestLogin()
    {
        StartCoroutine(testLogin(tabUrl[0]));
    }

    /// <summary>
    /// With changeFiliere set (changeBoolFiliere toggles it), the choice is stored, newQCM is set
    /// and the scene reloads; the surviving singleton's Update then fetches the data. Otherwise the
    /// data is fetched without a reload.
    /// </summary>
    public void filiereButton(string filiere)
    {
        if (changeFiliere)
        {
            currentFiliere = filiere;
            newQCM = true;
            Application.LoadLevel(Application.loadedLevel);
        }
        else
        {
            StartCoroutine(getElementUI(filiere));
        }
    }
    public void changeBoolFiliere()
    {
        changeFiliere = !changeFiliere;
    }
}
