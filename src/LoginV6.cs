/*
 * Runs login and session handling from one object that survives scene loads. Start picks a panel
 * by platform and demo flag, and toGetUrl fetches a single URL into tabUrl[0]. A login reply, or a
 * WebGL session reply, goes to resultLogin, which fills the player fields and the full URL list
 * before loading the quiz scene. After that, a five-minute countdown ends in the "deconnected"
 * scene unless a user action or a keep-alive reply restarts it. Every network coroutine restarts
 * itself on an error or on a "failed" or empty-HTML reply.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;
using Candlelight.UI;

public class LoginV6 : MonoBehaviour 
{
 /// <summary>
 /// Set by the first Awake. Later copies destroy their GameObject, so other scripts that look up
 /// the object named "Login" find only this one.
 /// </summary>
 private static LoginV6 _instance = null;
  /// <summary>
  /// Epoch that getTime measures from.
  /// </summary>
  private static DateTime JanFirst1970 = new DateTime(1970, 1, 1);

 preferences pref;
	public GameObject incorect;
	bool restart;

	public bool IsMobile;
	public bool IsWebGL;
	bool testPlatforme;

	/// <summary>
	/// Sent as numberSerie to the URL service. toGetUrl overwrites it with "demo" in demo mode, and
	/// reinitSession sends whatever value it holds at that point.
	/// </summary>
	private string  numberSerie = "alnofen_V6";
	 private string getUrl = "https://www.quiz-portal.example/qcmV6/php/xyttapplm22xt_V6.php";
	 /// <summary>
	 /// splitUrl separates fields and URLs inside a reply; splitInfo separates the player block
	 /// from the URL block.
	 /// </summary>
	 private string splitUrl = "<url>";
	 private string splitInfo = "<info>";

    public GameObject panelLogin;
    [SerializeField]private GameObject panelElementLogin;
    [SerializeField]private GameObject panelDemo;
    [SerializeField]private GameObject panelSession;
    [SerializeField]private Toggle email_Info;
    private string splitSession = "<sep>";
    public GameObject panelDeconnectionForce;
    [SerializeField]private Text sessionText;
    private bool rememberMe;
    [SerializeField]private Toggle toggle_remember;

	public bool demo = true;

	//load url
	public string[]tabUrl;
	/// <summary>
	/// Blocks a second toGetUrl request. It stays true after a usable reply, so later calls return
	/// without sending anything.
	/// </summary>
	bool gettingUrl;
	/// <summary>
	/// Set only after a non-empty URL arrives; getSessionV6 waits on it.
	/// </summary>
	bool urlOK;
	//end load Url


	//load login
	bool gettingLogin;
	public string login=string.Empty;
	[SerializeField]private string mdp=string.Empty;
	public string statut=string.Empty;

	public bool newQCM;

	[SerializeField]private InputField loginText;
	[SerializeField]private InputField mdpText;

	public string id_login;

	[SerializeField]private string infoPlayer;
	[SerializeField]private string resultat;
	public bool autreEssaie;
	[SerializeField]private Button valid_button;
	[SerializeField]private GameObject loadingPanel;
	//end load login

	//INIT FILIERE

    public bool multiFiliere;
	private string[] filiereTab;
	public string currentFiliere;
	public bool changeFiliere;
	[SerializeField]private GameObject prefabFiliere;
	[SerializeField]private RectTransform panelFiliere;
	//END INIT FILIERE

	//Barre Haut
	public GameObject BarreHaute;
	//fin Barre Haut

	//pass element to Question Menu;
	public QuizClass quizz;
	//end pass element 

	//Deconnexion par min
		[SerializeField]private GameObject prefab_deconnexion;
		/// <summary>
		/// True while the warning object exists, so the countdown creates it only once.
		/// </summary>
		bool init_Deco;
		public GameObject deconnection;
		[SerializeField]private HyperText textDeconnection;
		private Coroutine animTimer;
		public bool timer_ON=false;

		

	//fin deco

	void Awake()
	{
		// Singleton check: the first instance keeps itself across scene loads.
		if(_instance==null)
		{
			_instance=this;
			DontDestroyOnLoad(this);
		}
		else if(this != _instance)
		{
			Destroy(this.gameObject);
		}
	}

	// Use this for initialization
	void Start () 
	{
		// preferences must sit on the same object, because resultLogin needs it before it loads a
		// scene.
		pref = this.gameObject.GetComponent<preferences>();
		// Makes sure switchPlatform runs once per instance.
		if(!testPlatforme)
		{
			switchPlatform();
			testPlatforme=true;
		}

        PreviewLabs.PlayerPrefs.EnableEncryption (true);
	}

	void affich_Button_Valid()
	{
		valid_button.interactable=true;
	}

	/// <summary>
	/// The panel choice reads demo only once, in Start. toGetUrl and start_updateSession read it on
	/// every call.
	/// </summary>
	public void setDemo(bool value)
	{
		demo=value;
	}

	private void switchPlatform()
	{
		// Example: on WebGL with demo false, panel 3 and the loading dots are shown and
		// getSessionV6 fetches the URL itself. Every other case starts toGetUrl here.
		if(Application.platform==RuntimePlatform.WebGLPlayer)
		{
			IsWebGL=true;
			if(!demo)
			{
				switchPanelLogin(3);
				GameObject.Find("Canvas").GetComponentInChildren<DotRunningLoading_z1>(true).gameObject.SetActive(true);
                StartCoroutine("getSessionV6");
                
			}
			else
			{
				switchPanelLogin(2);
				StartCoroutine(toGetUrl("first"));
				
			}
			
		}
		else
		{
			IsWebGL=false;
            PreviewLabs.PlayerPrefs.EnableEncryption (true);
			if(demo)
			{
				switchPanelLogin(2);
				StartCoroutine(toGetUrl("first"));
				
			}
			else
			{
				switchPanelLogin(1);
				// Stored credentials are loaded into the fields before the user can press the
				// enabled button.
				IsRemember();
				StartCoroutine(toGetUrl("first"));
			}
		}
		
		if( Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.Android)
		{
			IsMobile=true;
		}
		else
		{
			IsMobile=false;
		}

	}

    private void switchPanelLogin(int value)
    {
        // 1 shows the login form, 2 the demo panel and 3 the session panel; any other value
        // changes nothing.
        switch(value)
        {
            case 1 :
                panelElementLogin.SetActive(true);
                panelDemo.SetActive(false);
                panelSession.SetActive(false);
            break;

            case 2 :
                panelElementLogin.SetActive(false);
                panelDemo.SetActive(true);
                panelSession.SetActive(false);
            break;

            case 3 :
                panelElementLogin.SetActive(false);
                panelDemo.SetActive(false);
                panelSession.SetActive(true);
            break;


        }

    }
    /// <summary>
    /// Waits for the URL list, then asks the server for the current session; a page reading
    /// "failed" or empty HTML retries without limit, an error or no session shows the login form.
    /// </summary>
    IEnumerator getSessionV6()
    {
        // If a URL was already fetched, this call does nothing and urlOK is already true.
        StartCoroutine(toGetUrl("first"));

        //wait urlOK

        yield return new WaitUntil(()=> urlOK==true);


        WWWForm form = new WWWForm();
        form.AddField("platform", Application.platform.ToString());

        WWW www =new WWW(tabUrl[0], form);
        yield return www;
        if(www.error != null)
        {
            Debug.Log(www.error.ToString());
            switchPanelLogin(1);
            affich_Button_Valid();
        }
        else if(www.text != "failed" && www.text!="<HTML></HTML> ()")
        {
            string returnedString = www.text.ToString();

            infoPlayer=returnedString;

            if(returnedString!="Erreur")
            {
                StartCoroutine (resultLogin(returnedString));
            }
            else
            {
                autreEssaie=true;
                gettingLogin=false;
                switchPanelLogin(1);
                affich_Button_Valid();
            }

        }
        else
        {
            Debug.Log("Recharge car la page affiche: "+www.text);
            // The retry restarts the whole coroutine. Its inner toGetUrl call does nothing, so the
            // session page is asked again at once, with no delay and no limit.
            StartCoroutine("getSessionV6");
        }
        yield return new WaitForSeconds(0.3f);
    }
	
	/// <summary>
	/// Posts numberSerie and the caller's "what" tag. On an error or a failure page it clears the
	/// guard and starts a fresh copy of itself.
	/// </summary>
	IEnumerator toGetUrl(string what)
	{
		if(!gettingUrl)
		{
			gettingUrl=true;

			if(demo)
			{
				 numberSerie = "demo";
			}

			 WWWForm form = new WWWForm();
			form.AddField("numberSerie", numberSerie);
			form.AddField("what", what);

			WWW www =new WWW(getUrl, form);
			yield return www;
			
			if(www.error != null)
			{
				Debug.Log(www.error.ToString());
				Debug.Log("Url récup relancé");
				
			//retry
				gettingUrl=false;
				StartCoroutine(toGetUrl(what));
			}
			else if(www.text != "failed" && www.text!="<HTML></HTML> ()")
			{
				string returnedString = www.text.ToString();
				// Replaces tabUrl with a one-entry array, even if resultLogin has already filled
				// it.
				tabUrl = new string[1];
				tabUrl[0]=returnedString;

				// urlOK becomes true 0.3 s after the reply, and only if the text is non-empty. An
				// empty reply leaves both urlOK false and the guard set.
				yield return new WaitForSeconds(0.3f);
				if(tabUrl[0]!=null && tabUrl[0]!=string.Empty)
				{
					urlOK=true;
				}

			}
			else
			{
				Debug.Log("Recharge car la page affiche: "+www.text);
				gettingUrl=false;
				StartCoroutine(toGetUrl(what));
				
			}

			// Outside WebGL the valid button is enabled after every attempt, including attempts
			// that have scheduled a retry.
			if(Application.platform!=RuntimePlatform.WebGLPlayer)
			{
				affich_Button_Valid();
			}

		}

	}

	public void goToTestLogin()
	{

		login = loginText.text;
		mdp = mdpText.text;
		// tabUrl[0] must already be set by toGetUrl.
		StartCoroutine(testLogin( tabUrl[0]));
	}

	IEnumerator testLogin(string urlLogin)
	{
		if(!gettingLogin)
		{
			
			// A data reply clears this flag only in resultLogin's single-filiere branch. While a
			// filiere list is shown, further login calls are ignored.
			gettingLogin=true;
			
			WWWForm form = new WWWForm();
			form.AddField("login", login);
			form.AddField("mdp", mdp);

			WWW www =new WWW(urlLogin, form);
			yield return www;
			if(www.error != null)
			{
				Debug.Log(www.error.ToString());
				Debug.Log("Recharge testLogin");
				gettingLogin=false;
				//retry
				StartCoroutine(testLogin(urlLogin));
			}
			else if(www.text != "failed" && www.text!="<HTML></HTML> ()" && www.text!="<HTML></HTML>" )
			{
				string returnedString = www.text.ToString();

				infoPlayer = returnedString;

				// "Erreur" means wrong credentials and "Deja connecte" means an open session
				// elsewhere. Any other text is parsed as player data.
				if(returnedString !="Erreur" && returnedString !="Deja connecte")
				{
					StartCoroutine (resultLogin(returnedString));
				}
				else if (returnedString=="Erreur")
				{
					// Fades the panel back in, because testEmail fades it out before the request.
					panelLogin.GetComponent<BeautifulTransitions.Scripts.Transitions.Components.GameObject.TransitionFade>().TransitionIn();
					loadingPanel.SetActive(false);
					autreEssaie = true;
					incorect.SetActive(true);
					gettingLogin=false;
				}
                else if (returnedString=="Deja connecte")
				{

                    panelLogin.GetComponent<BeautifulTransitions.Scripts.Transitions.Components.GameObject.TransitionFade>().TransitionIn();
                    loadingPanel.SetActive(false);
                    panelElementLogin.SetActive(false);
                    panelDeconnectionForce.SetActive(true);
					gettingLogin=false;
				}

                // Saves or clears the stored credentials after every reply that is not a failure
                // page.
                switchRememberMe(rememberMe);

			}
			else
			{
				Debug.Log("Recharge car la page affiche: "+www.text);
				gettingLogin=false;
				StartCoroutine(testLogin(urlLogin));
				
			}
			
			yield return new WaitForSeconds(0.3f);

		}
	}

	IEnumerator resultLogin(string returnedString)
	{
		infoPlayer = returnedString;

		// Example: "u<url>s<url>F<url>F$G<url>true<url>42<info>a<url>b<url>" gives login u, statut
		// s and id_login 42. tabUrlLocal is ["a","b",""], so tabUrl becomes ["a","b"].
		string[] info1 =  Regex.Split(returnedString, splitInfo);

		string[] info = Regex.Split(info1[0], splitUrl);

		string[] tabUrlLocal = Regex.Split(info1[1], splitUrl);

		login = info[0];

		statut = info[1];

		id_login=info[5];

		// The last split piece is dropped, because the URL block ends with a separator.
		tabUrl = new string[tabUrlLocal.Length-1];

		for (int i = 0; i < tabUrlLocal.Length-1; i++)
		{
			tabUrl[i]=tabUrlLocal[i];
		}

        StartCoroutine(pref.get_pref(id_login));

        // Preferences for this id must finish loading before any scene loads.
        yield return new WaitUntil(()=>pref.pref_loaded==true);

		// info[4] must be exactly "true" and info[2] must not be "MULTI" for the quiz to load
		// directly. Otherwise the '$'-separated list in info[3] becomes one button per filiere.
		if(info[4]=="true"&& info[2]!="MULTI")
		{
			currentFiliere =info[2];
            gettingLogin = false;//reinit login
            LoadLevel("quizz");
            startTimerSeesion();
		}
		else
		{
			multiFiliere=true;
			string[] tabLocal = info[3].Split('$');

			filiereTab = new string[tabLocal.Length];

			for (int i = 0; i < tabLocal.Length; i++)
			{
				filiereTab[i]=tabLocal[i];
			}

			for (int i = 0; i < filiereTab.Length; i++)
			{
				instantiate_Filiere(prefabFiliere ,panelFiliere,filiereTab[i]);
			}
		}

        
	}

    /// <summary>
    /// Only runs outside WebGL and never on the Login, Login2 or deconnected scenes. On losing
    /// focus it stores the time; on regaining focus it compares against it.
    /// </summary>
    void OnApplicationFocus(bool value)
    {
        if(!IsWebGL)
        {
            Scene scene = SceneManager.GetActiveScene();
            

            if(!value)
            {
                if(scene.name!="Login" && scene.name!="Login2" && scene.name!="deconnected")
                {
                    start_updateSession();
                }

                // Stored on every focus loss, whatever the scene.
                PreviewLabs.PlayerPrefs.SetLong("now", getTime());
                PreviewLabs.PlayerPrefs.Flush();
            }
            else
            {
                if(scene.name!="Login" && scene.name!="Login2" && scene.name!="deconnected")
                {
                    // Example: stored 1000 and back at 1302 gives 302, which is above 301, so the
                    // user is disconnected. Back at 1250 sends a keep-alive instead.
                    long dif =getTime()-PreviewLabs.PlayerPrefs.GetLong("now");

                    if(dif>301)
                    {
                        go_deconnected();
                    }
                    else
                    {
                        start_updateSession();
                    }
                }

            }
        }


    }


    public void start_updateSession()
    {
        // Demo sessions never contact the session page.
        if(!demo)
        {
         StartCoroutine("updateSession");
        }
        
    }

	IEnumerator updateSession()
	{
		WWWForm form = new WWWForm();
		form.AddField("id_login", id_login);

		WWW www =new WWW(tabUrl[11], form);
		yield return www;

        // The countdown restarts after every reply, errors included. On an error the request is
        // then resent at once.
        startTimerSeesion();
		if(www.error != null)
		{
            StartCoroutine("updateSession");
        }
		else if(www.text != "failed" && www.text!="<HTML></HTML> ()" && www.text!="<HTML></HTML>" )
		{

		}

    }

    /// <summary>
    /// Posts a logout flag to the session page. Only a usable reply calls relaodGame on the
    /// caller's options object; errors resend the request.
    /// </summary>
    public IEnumerator deconnexion(GestionOption_V6 gestionOption_V6)
    {
        WWWForm form = new WWWForm();
        form.AddField("id_login", id_login);
        form.AddField("deconnexion", "true");

        WWW www =new WWW(tabUrl[11], form);
        yield return www;

        if(www.error != null)
        {
            StartCoroutine(deconnexion(gestionOption_V6));
        }
        else if(www.text != "failed" && www.text!="<HTML></HTML> ()" && www.text!="<HTML></HTML>" )
        {
            gestionOption_V6.relaodGame();
            
        }

    }

    private void instantiate_Deconnexion(GameObject prefab)
	{
		//load
        RectTransform CanvasRT = GameObject.Find("Canvas").GetComponent<RectTransform>();
       
        //instantiate
        GameObject goInst = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
        
        // brak instance link with Prefab
        goInst.transform.SetParent(CanvasRT, false);
		
		// Kept so that later Destroy calls remove this warning.
		deconnection=goInst;
		
		HyperText txt =goInst.GetComponentInChildren<HyperText>();
		textDeconnection=txt;

		Button  btn = goInst.GetComponentInChildren<Button>();
        // Pressing the warning's button renews the session.
        btn.onClick.AddListener (() => {  session_button_activ();});
		
	}

    public void startTimerSeesion()
    {
		// Any running countdown is cancelled and its warning removed, so only one timer drives the
		// text.
		if(animTimer!=null)
		{
			AnimationHelper.Cancel(ref animTimer);
			Destroy(deconnection);
			init_Deco=false;
		}
		
        float timeSeconde = 300.0f;
        float t = 300.0f;
		
			// The callback's progress value is lerped from 300 to 0 seconds. For example, progress
			// 0.9 gives 30, which creates the warning. When the countdown completes,
			// go_deconnected runs.
			animTimer=AnimationHelper.Animate(Time.time, t, delegate(float time)
			{
				//lerp
				timeSeconde=Mathf.Lerp(300.0f, 0, time);//le timeSeconde sera interpolé entre le 300 (5min) et 0
				int seconde =(int) timeSeconde;
				
					if(seconde <31)
					{
						// Creates the warning once, when the whole seconds first read 30.
						if(seconde ==30 && !init_Deco)
						{
							init_Deco=true;
							instantiate_Deconnexion(prefab_deconnexion);
						}
						
						// Rewritten each frame while 30 or fewer seconds remain.
						textDeconnection.text ="Vous allez être déconnecté dans \r\n\r\n<textime>"+seconde.ToString()+ " s</textime> ";
					}
				
				
			}, delegate
			{
				//fin
                go_deconnected();
				
				//delegate code to be invoked when animation completes
			});
		
    }

	public void session_button_activ()
	{
		Destroy(deconnection);
		init_Deco=false;
		// The countdown starts again at once: it must not run on behind the removed warning, and a
		// demo sends no keep-alive whose reply would restart it.
		startTimerSeesion();
		start_updateSession();
	}

    /// <summary>
    /// Stops the countdown before loading the scene, so its completion cannot fire a second time.
    /// </summary>
    private void go_deconnected()
    {
        AnimationHelper.Cancel(ref animTimer);
        Destroy(deconnection);
        init_Deco=false;
        LoadLevel("deconnected");
    }

    // A logout destroys Login: its session countdown must not outlive it.
    void OnDestroy()
    {
        AnimationHelper.Cancel(ref animTimer);
    }

	public void changeBoolFiliere()
	{
		changeFiliere = !changeFiliere;
	}
	public void LoadLevel (string level) 
	{
        SceneManager.LoadScene(level);
	}

	private void instantiate_Filiere(GameObject prefab, RectTransform panelCible, string text_value)
	{
		//instantiate
		GameObject goInst = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)))as GameObject;
		

		// brak instance link with Prefab
		goInst.transform.SetParent(panelCible, false);
		
		Text textPrefab = goInst.GetComponentInChildren<Text>();

		textPrefab.text = text_value;
		Button btn =goInst.GetComponent<Button>();
		// The closure captures this button's own text_value, so each button selects its own
		// filiere.
		btn.onClick.AddListener(()=>
		{
			currentFiliere=text_value;
			LoadLevel("quizz");
			startTimerSeesion();
		});
	}

    private void IsRemember()
    {
        // Fills both the fields and the login and mdp members, so goToTestLogin reads the same
        // values back.
        if(PreviewLabs.PlayerPrefs.GetBool("RememberMe"))
        {

            toggle_remember.isOn=true;
            login = PreviewLabs.PlayerPrefs.GetString("Login");
            loginText.text =login ;
            mdp = PreviewLabs.PlayerPrefs.GetString("Mdp");
            mdpText.text =mdp ;

        }
        else
        {
            toggle_remember.isOn=false;
        }
    }

    /// <summary>
    /// Writes the flag and either stores or deletes both credentials, then flushes them to disk.
    /// </summary>
    public void switchRememberMe(bool value)
    {
       PreviewLabs.PlayerPrefs.SetBool("RememberMe", value);

    if(value)
    {
        PreviewLabs.PlayerPrefs.SetString("Login", login);
        PreviewLabs.PlayerPrefs.SetString("Mdp",mdp);
    }
            else
            {
                PreviewLabs.PlayerPrefs.DeleteKey("Login");
                PreviewLabs.PlayerPrefs.DeleteKey("Mdp");
            }
       
            PreviewLabs.PlayerPrefs.Flush();
    }

    public void switchToggleRememberMe(bool value)
    {
        // Turning the option on only records the choice; credentials are saved after the next
        // login reply. Turning it off clears them at once.
        rememberMe=value;

        if(value==false)
        {
            switchRememberMe(value);
           
        }
    }

    public void testEmail(InputField input)
    {
        // Accepts any text containing both "@" and ".". The email becomes the login, and the
        // toggle state "True" or "False" is sent as mdp.
        if(input.text.Contains("@")&&input.text.Contains("."))
        {
            login=input.text;
            mdp=email_Info.isOn.ToString();

            StartCoroutine(testLogin(tabUrl[0]));

            panelLogin.GetComponent<BeautifulTransitions.Scripts.Transitions.Components.GameObject.TransitionFade>().TransitionOut();
        }
        else
        {
            input.text = "ENTREZ_UNE_ADRESSE_EMAIL_!";
        }
    }

        public void inscription_url()
    {
        Application.OpenURL("https://www.quiz-portal.example/");
    }

    //deconnection forcé

    public void deconnection_force(GameObject mailOK)
    {
        // Starts the reset request; mailOK is the panel shown on success.
        StartCoroutine(reinitSession(mailOK));
    }

    IEnumerator reinitSession(GameObject mailOK)
    {

        WWWForm form = new WWWForm();
        form.AddField("login", login);

        // The reset page resets an existing session; the panel is shown only on the exact reply "mail
        // ok". Before a login tabUrl holds only the login URL, so the URL service gives that page.
        WWWForm formUrl = new WWWForm();
        formUrl.AddField("numberSerie", numberSerie);
        formUrl.AddField("what", "reinit");
        WWW wwwUrl = new WWW(getUrl, formUrl);
        yield return wwwUrl;

        // The URL service's reply text is used directly as the reset page address.
        WWW www =new WWW(wwwUrl.text, form);
        yield return www;

        if(www.error != null)
        {
            // Retries the whole sequence, including the URL request.
            StartCoroutine(reinitSession(mailOK));
        }
        else if(www.text != "failed" && www.text!="<HTML></HTML> ()" && www.text!="<HTML></HTML>" )
        {
            string  retourMail = www.text;

            if(retourMail == "mail ok")
            {
                mailOK.SetActive(true);
            }

        }

    }

    private void afficheFenetre_ReinitOK()
    {
    }

    static public long getTime()
    {
        // Whole seconds since the Unix epoch in UTC, truncated. OnApplicationFocus subtracts two
        // of these values.
        return (long)(DateTime.Now.ToUniversalTime () - JanFirst1970).TotalSeconds;
    }
}
