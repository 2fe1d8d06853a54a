/*
 * Drives the quiz-setup screen. On Start it finds the persistent Login object, applies colours and
 * preferences, and attaches a fresh QuizClass to Login. Once the quiz loader reports quizzLoaded,
 * semester toggles are built, and the first semester fills the UE list. The selected UE's chapter
 * toggles are built only after its chap_loaded flag is set. Chapter toggles keep
 * chap_Selected_List and NbrQuestionDisponible in step, and verifNbrQuestion enables the button
 * only when enough questions are available. Validation requests question ids chapter by chapter,
 * waits for lastQ_loaded, and then loads the question scene while a 120-second bar runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;


public class CreatQuestion_Gestion : MonoBehaviour
{
    //Variable du Login
    GameObject login;
    [SerializeField] LoginV6 loginV6;
    /// <summary>
    /// Start overwrites this with this object's own Gestion_Quad, so any Inspector value is
    /// replaced.
    /// </summary>
    [SerializeField] Gestion_Quad gestion_Quad;
    public GameObject BarreHaute;

    //Variables pour preferences
    preferences pref;

    CanvasGestionV6 canvasGestionV6;

    //Quizz
    public QuizClass quizz;


    //Prefab Semestre
    public GameObject prefabSemestre;
    public RectTransform panelSemestre;
    public GameObject demo_panel;
    public GameObject demo_mess_erreurSemestre;

    //Prefab Matieres (Ue)
    public GameObject prefabUE;
    public RectTransform panelUE;

    //Prefab Chapitre
    public GameObject prefabChap;
    public RectTransform panelChap;

    [SerializeField]GameObject loading_GO;
    [SerializeField]GameObject image_button_examen;
    [SerializeField]GameObject image_button_entrainement;

    public Text text_bouton_chap;

    private int nbrQ_option = 0;
    public Button valid;

    [SerializeField]
    private GameObject loading_Q;
    [SerializeField]
    private GameObject Erreur_loading_Q;
    /// <summary>
    /// Handle of the running loading-bar animation, so startSlider_Q can cancel a previous run
    /// before starting a new one.
    /// </summary>
    private Coroutine animTimer;

    //Scrollbar nbrQ sélectionnées:
    public Slider slider_nbr_Q;
    public Text Q_Selected;
    public Text Q_Max;

    public GameObject panel_bouton_NbreQ;
    public GameObject panel_Slider;
 
    private string splitImg = "<img>";

    /// <summary>
    /// Hands the reset to the preferences component on Login, unlike new_QCM below, which destroys
    /// the quiz itself.
    /// </summary>
    public void newQCM()
    {
        login.GetComponent<preferences>().new_QCM();

    }

    /// <summary>
    /// Order matters here: loginV6 must be found before the demo check, and pref must be set before
    /// new_Quizz, because creat_Quizz reads pref.correction_type.
    /// </summary>
    void Start()
    {

        gestion_Quad = GetComponent<Gestion_Quad>();
        login = GameObject.Find("Login");
        loginV6 = login.GetComponent<LoginV6>();
        GameObject BarreHaute = GameObject.Find("Login").GetComponent<Prefab_ref_V6>().prefab_barreHaute;
        canvasGestionV6 = GameObject.Find("Canvas").GetComponent<CanvasGestionV6>();
        if (loginV6.demo)
        {
            demo_panel.SetActive(true);
        }
        else
        {
            demo_panel.SetActive(false);
        }

        Color_gestion color_Gestion = login.GetComponent<Color_gestion>();
        color_Gestion.apply_color();

        pref = GameObject.Find("Login").GetComponent<preferences>();
        pref.startScene();

        new_Quizz();

    }

    /// <summary>
    /// The new QuizClass lives on the Login object and is referenced from loginV6.quizz, which is
    /// where the results scene reads it. The static scores and gameQCM.indexQ are shared, so they
    /// are zeroed for the new quiz.
    /// </summary>
    public void creat_Quizz()
    {
        loginV6.start_updateSession();
        QuizClass newQuizz = loginV6.gameObject.AddComponent<QuizClass>();
        loginV6.quizz = newQuizz;

        quizz = newQuizz;
        quizz.url = loginV6.tabUrl;
        // For example, login id u1 gives u1 followed by 14 digits: year, month, day, hour, minute
        // and second.
        quizz.Name_Quiz = loginV6.id_login + DateTime.Now.ToString("yyyyMMddHHmmss");
        QuizClass.score_brut = 0f;
        QuizClass.score_final = 0f;
        gameQCM.indexQ = 0;
        quizz.gestion_Quad = login.GetComponent<Gestion_Quad>();

        // Only starts the catalogue load. The semester toggles appear later, once GetAndWait_Quizz
        // sees quizzLoaded.
        StartCoroutine(GetAndWait_Quizz("PACES", quizz));
        // Training mode is used when the stored correction type is entrainement, and exam mode
        // otherwise.
        type_Quizz(pref.correction_type == "entrainement");
        quizz.critere = "chapitre";
        // Defaults are the chapter criterion with 5 questions; text_bouton_Chap then shows the
        // fixed-count buttons instead of the slider.
        quizz.NbreQuestion_Quiz = 5;
        text_bouton_Chap();
    }

    /// <summary>
    /// A leftover QuizClass is destroyed rather than reused. Destroy takes effect at the end of the
    /// frame, while loginV6.quizz already points at the new component.
    /// </summary>
    public void new_Quizz()
    {
        QuizClass old_quizz = loginV6.GetComponent<QuizClass>();
        if (old_quizz == null){
            creat_Quizz();
        }else{
                Destroy(old_quizz);
                creat_Quizz();
        }
        
    }
    public void switch_to_Question()
    {
        SceneManager.LoadScene("question_2");
    }

    private void instantiate_BarreHaute(GameObject prefab)
    {
        RectTransform panelCible = GameObject.Find("Canvas").GetComponent<RectTransform>();
        GameObject newElement = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
        newElement.transform.SetParent(panelCible, false);
    }

    /// <summary>
    /// Builds one semester toggle. Index 0 is switched on and its UEs are shown before the listener
    /// exists, so that initial isOn does not call switchUE. Later selections go through switchUE,
    /// which clears chapters and UEs before rebuilding.
    /// </summary>
    private void instantiate_Semestre(GameObject prefab, RectTransform panelCible, int indexElement, string text_value)
    {

        GameObject newElement = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
        newElement.transform.SetParent(panelCible, false);
        Toggle elementToggle = newElement.GetComponent<Toggle>();

        if (indexElement == 0)
        {
            elementToggle.isOn = true;
            affichUE(text_value);
        }
        else
        {
            elementToggle.isOn = false;
        }

        elementToggle.group = panelCible.gameObject.GetComponent<ToggleGroup>();
        // The listener fires on both on and off changes; the isOn check lets only the newly
        // selected toggle act.
        elementToggle.onValueChanged.AddListener((bool value) =>
        {
            if (elementToggle.isOn)
            {
                switchUE(text_value);
            }
        });
        Text slotText = newElement.GetComponentInChildren<Text>();

        slotText.font = login.GetComponent<preferences>().font;
        slotText.fontSize = login.GetComponent<preferences>().fontSize;
        slotText.text = text_value;



    }

    /// <summary>
    /// The first UE becomes Ue_Selected at once, before affichUE compares names against it.
    /// </summary>
    private void instantiate_Ue(GameObject prefab, RectTransform panelCible, int indexElement, string text_value)
    {
        GameObject newElement = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
        newElement.transform.SetParent(panelCible, false);
        Toggle elementToggle = newElement.GetComponent<Toggle>();

        if (indexElement == 0)
        {
            elementToggle.isOn = true;
            quizz.Ue_Selected = text_value;
        }
        else
        {
            elementToggle.isOn = false;
        }

        elementToggle.group = panelCible.gameObject.GetComponent<ToggleGroup>();
        // This listener is added first, so it updates Ue_Selected before the chapter wait below
        // starts.
        elementToggle.onValueChanged.AddListener((bool value) =>
        {
            if (elementToggle.isOn)
            {
                quizz.Ue_Selected = text_value;
            }
        });

        // Runs on every change, on or off. Because switchChap ignores its argument and affichChap
        // reads quizz.Ue_Selected, whichever wait finishes rebuilds the chapters of the selected
        // UE.
        elementToggle.onValueChanged.AddListener((bool value) =>
        {
            StartCoroutine(affiche_Chap_FirstTime(quizz.semestre_Dico[quizz.Sem_Selected].ue_Dico[text_value]));
        });
        Text slotText = newElement.GetComponentInChildren<Text>();

        slotText.font = login.GetComponent<preferences>().font;
        slotText.fontSize = login.GetComponent<preferences>().fontSize;
        slotText.text = text_value;



    }

    /// <summary>
    /// No ToggleGroup is assigned here, so several chapters can be on together. Turning one on adds
    /// its name to chap_Selected_List, adds its count to NbrQuestionDisponible and sets
    /// Selected_Chap; turning it off undoes all three. For example, chapters of 12 and 8 questions
    /// both on give 20 available.
    /// </summary>
    private void instantiate_Chap(GameObject prefab, RectTransform panelCible, string text_value, int nbr_question_chap)
    {
        GameObject newElement = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
        newElement.transform.SetParent(panelCible, false);
        Toggle elementToggle = newElement.GetComponent<Toggle>();
        elementToggle.onValueChanged.AddListener((bool value) =>
        {
            if (elementToggle.isOn)
            {
                quizz.chap_Selected_List.Add(text_value);
                quizz.NbrQuestionDisponible += nbr_question_chap;
                ChapitreClass chapitreToUpdate = quizz.semestre_Dico[quizz.Sem_Selected].ue_Dico[quizz.Ue_Selected].chap_Dico[text_value];
                chapitreToUpdate.Selected_Chap = true;
                verifNbrQuestion();
            }
            else
            {
                quizz.chap_Selected_List.Remove(text_value);
                quizz.NbrQuestionDisponible -= nbr_question_chap;
                ChapitreClass chapitreToUpdate = quizz.semestre_Dico[quizz.Sem_Selected].ue_Dico[quizz.Ue_Selected].chap_Dico[text_value];
                chapitreToUpdate.Selected_Chap = false;
                verifNbrQuestion();
            }
        });
        Text slotText = newElement.GetComponentInChildren<Text>();

        slotText.font = login.GetComponent<preferences>().font;
        slotText.fontSize = login.GetComponent<preferences>().fontSize;
        // The label shows the chapter's question count, for example Name (12).
        slotText.text = text_value + " (" + nbr_question_chap.ToString() + ")";



    }



    /// <summary>
    /// Polls every frame until quizzLoaded is true; if it never becomes true, affichQuizz is never
    /// reached. The loader runs on the field quizz with quizz_cible as its target, and creat_Quizz
    /// passes the same object for both.
    /// </summary>
    public IEnumerator GetAndWait_Quizz(string filiere, QuizClass quizz_cible)
    {
            StartCoroutine(quizz.getElementUI(filiere, quizz_cible));
            yield return new WaitUntil(() =>
            {
                bool value = true;
                return (quizz.quizzLoaded == value);
            });
            affichQuizz();
    }

    /// <summary>
    /// Semester toggles follow the dictionary's enumeration order. Only the first gets index 0 and
    /// so starts selected.
    /// </summary>
    public void affichQuizz()
    {
        int numEle = 0;
        foreach (KeyValuePair<string, SemestreClass> sem_in_Dico in quizz.semestre_Dico)
        {
            instantiate_Semestre(prefabSemestre, panelSemestre, numEle, sem_in_Dico.Value.Name_Sem);
            numEle++;
        }
    }

    /// <summary>
    /// Records the semester and builds one toggle per UE. A UE whose chapters are not loaded gets
    /// its request started, and the selected UE also gets a wait before its chapters are shown.
    /// Because instantiate_Ue sets Ue_Selected for index 0 first, the first UE is the one that gets
    /// the wait. An already loaded UE triggers an immediate chapter rebuild for quizz.Ue_Selected.
    /// </summary>
    public void affichUE(string name_sem)
    {
        quizz.Sem_Selected = name_sem;
        int numEle = 0;
        foreach (KeyValuePair<string, UeClass> ue_in_Dico in quizz.semestre_Dico[name_sem].ue_Dico)
        {
            instantiate_Ue(prefabUE, panelUE, numEle, ue_in_Dico.Value.Name_Ue);
            if (!ue_in_Dico.Value.chap_loaded)
            {
                load_Chap(ue_in_Dico.Value);
                if (ue_in_Dico.Value.Name_Ue == quizz.Ue_Selected)
                {
                    StartCoroutine(affiche_Chap_FirstTime(ue_in_Dico.Value));
                }
            }
            else
            {
                switchChap(quizz.Ue_Selected);
            }
            numEle++;
        }
    }

    /// <summary>
    /// Uses the third url entry and the current critere. The UE's chap_loaded flag is what
    /// affiche_Chap_FirstTime waits on.
    /// </summary>
    public void load_Chap(UeClass ue)
    {
        StartCoroutine(ue.getGroupQuestion(quizz.url[2], quizz.critere));
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so during this frame the old UE toggles still
    /// sit in panelUE beside the new ones.
    /// </summary>
    public void switchUE(string name_sem)
    {
        destroy_Chap();
        foreach (Transform t in panelUE)
        {
            Destroy(t.gameObject);
        }
        affichUE(name_sem);
    }

    /// <summary>
    /// Clears the selection list and the available count before rebuilding, so they are refilled
    /// only from the new chapter toggles. It then caps the slider and refreshes the button state.
    /// </summary>
    public void affichChap()
    {
        loading_GO.SetActive(false);
        quizz.chap_Selected_List.Clear();
        quizz.NbrQuestionDisponible = 0;
        foreach (KeyValuePair<string, ChapitreClass> chap_in_Dico in quizz.semestre_Dico[quizz.Sem_Selected].ue_Dico[quizz.Ue_Selected].chap_Dico)
        {
            instantiate_Chap(prefabChap, panelChap, chap_in_Dico.Value.Name_Chap, chap_in_Dico.Value.NbrQuestionTotal_Chap);
        }
        ajusteSlider();
        verifNbrQuestion();
    }


    private void destroy_Chap()
    {
        // The loading indicator stays visible until affichChap hides it.
        loading_GO.SetActive(true);
        foreach (Transform t in panelChap)
        {
            Destroy(t.gameObject);
        }
    }


    public void switchChap(string name_ue)
    {
        foreach (Transform t in panelChap)
        {
            Destroy(t.gameObject);
        }
        affichChap();
    }


    /// <summary>
    /// Polls the UE's chap_loaded flag each frame, then rebuilds the chapter panel.
    /// </summary>
    private IEnumerator affiche_Chap_FirstTime(UeClass ue_cible)
    {
        yield return new WaitUntil(() =>
        {
            bool value = true;
            return (ue_cible.chap_loaded == value);
        });

        switchChap(ue_cible.Name_Ue);
    }
    /// <summary>
    /// Only asks the quiz to change its criterion; switchVersion does the reload.
    /// </summary>
    public void boutonVersion(string new_critere)
    {
        quizz.change_Version(new_critere);
    }

    /// <summary>
    /// Restarts the chapter request for every UE in every semester under the current critere, then
    /// waits on the selected UE before redrawing its chapters.
    /// </summary>
    public void switchVersion()
    {
        foreach (KeyValuePair<string, SemestreClass> sem_in_Dico in quizz.semestre_Dico)
        {
            foreach (KeyValuePair<string, UeClass> ue_in_Dico in sem_in_Dico.Value.ue_Dico)
            {
                load_Chap(ue_in_Dico.Value);
                if (ue_in_Dico.Value.Name_Ue == quizz.Ue_Selected)
                {
                    StartCoroutine(affiche_Chap_FirstTime(ue_in_Dico.Value));
                }
            }
        }
    }

    /// <summary>
    /// Critere values other than chapitre and version leave the label unchanged.
    /// </summary>
    public void text_bouton_Chap()
    {
        if(quizz.critere == "chapitre"){
            text_bouton_chap.text = "Chapitres:";
        }
        else if (quizz.critere == "version")
        {
            text_bouton_chap.text = "Colles/Concours";
        }
        switch_Type_NbreQ(quizz.critere);

    }

    /// <summary>
    /// Chapter mode shows the fixed-count buttons and version mode shows the slider; any other
    /// value changes neither panel.
    /// </summary>
    public void switch_Type_NbreQ(string type)
    {
        if (type == "chapitre")
        {
            panel_bouton_NbreQ.SetActive(true);
            panel_Slider.SetActive(false);
        }
        else if (type == "version")
        {
            panel_bouton_NbreQ.SetActive(false);
            panel_Slider.SetActive(true);
            // The count shown is the slider's, not one picked with the chapter buttons.
            quizz.NbreQuestion_Quiz = (int)slider_nbr_Q.value;
        }
    }

    /// <summary>
    /// Called from the fixed-count buttons; the button state is rechecked against the new request.
    /// </summary>
    public void modif_NbrQ_Quizz(int NbreQ)
    {
        quizz.NbreQuestion_Quiz = NbreQ;
        verifNbrQuestion();
    }


    private void gesionNb_rQuestion(int nbreQChap)
    {
        if(nbrQ_option == 0){
            verifNbrQuestion();
        }
    }


    /// <summary>
    /// Enables validation when the available count is at least the requested count. For example, 20
    /// available and 5 requested enables it, while 3 available disables it with the error label.
    /// Both branches re-cap the slider.
    /// </summary>
    private void verifNbrQuestion()
    {
        if (quizz.NbrQuestionDisponible >= quizz.NbreQuestion_Quiz)
        {
            valid.interactable = true;
            valid.GetComponentInChildren<Text>().text = "Validation";
            ajusteSlider();

        }
        else
        {
            valid.interactable = false;
            valid.GetComponentInChildren<Text>().text = "Nbr question incorrect";
            ajusteSlider();
        }

    }

    //Gestion QuesstionsNbrSelect Scrollbar

    public void Gestion_slider(float valueF)
    {
        // The slider value is truncated, so 7.6 becomes 7, and becomes the quiz's question count.
        // The max label falls back to 20 when nothing is available.
        int value = (int)valueF;
        Q_Selected.text = value.ToString();
        quizz.NbreQuestion_Quiz = value;
        if (quizz.NbrQuestionDisponible != 0)
        {
            Q_Max.text = quizz.NbrQuestionDisponible.ToString();
        }
        else
        {
            Q_Max.text = "20";
        }

    }
    /// <summary>
    /// With nothing available, the slider falls back to a max of 20 and a value of 5. Otherwise
    /// only the max changes, and Unity's Slider clamps the current value to it, so a value of 15
    /// with 10 available becomes 10.
    /// </summary>
    private void ajusteSlider()
    {
        if (quizz.NbrQuestionDisponible == 0)
        {
            slider_nbr_Q.maxValue = 20;
            slider_nbr_Q.value = 5;
        }
        else
        {
            slider_nbr_Q.maxValue = quizz.NbrQuestionDisponible;
        }
        if (quizz.NbrQuestionDisponible != 0)
        {
            Q_Max.text = quizz.NbrQuestionDisponible.ToString();
        }
        else
        {
            Q_Max.text = "20";
        }

    }

    /// <summary>
    /// Requests ids one chapter at a time, waiting for each chapter's id_loaded before the next,
    /// with NbrQ_Selected_Chap as its count. An empty chap_Selected_List goes straight to the
    /// lastQ_loaded wait, and the question scene loads after that.
    /// </summary>
    public IEnumerator get_ID_and_Question()
    {
        foreach (string chap in quizz.chap_Selected_List)
        {
            string tab = quizz.semestre_Dico[quizz.Sem_Selected].ue_Dico[quizz.Ue_Selected].Table_Ue;
            ChapitreClass chap_Instance = quizz.semestre_Dico[quizz.Sem_Selected].ue_Dico[quizz.Ue_Selected].chap_Dico[chap];
            StartCoroutine(quizz.getId(false, chap, tab, chap_Instance.NbrQ_Selected_Chap));
            yield return new WaitUntil(() =>
            {
                bool value = true;
                return chap_Instance.id_loaded == value;
            });
        }

        yield return new WaitUntil(() =>
        {
            bool value = true;
            return (quizz.lastQ_loaded == value);
        });

        switch_to_Question();



    }

    /// <summary>
    /// False shows the exam icon and true shows the training icon; the value is stored as
    /// correctionDirect.
    /// </summary>
    public void type_Quizz(bool value)
    {
        if (value == false)
        {
            image_button_examen.SetActive(true);
            image_button_entrainement.SetActive(false);

        }
        else
        {
            image_button_examen.SetActive(false);
            image_button_entrainement.SetActive(true);
        }
        quizz.correctionDirect = value;
    }

    /// <summary>
    /// Demo logins can validate only when Sem_Selected is Semestre 1; otherwise an error panel is
    /// shown. assignQ_Chap runs ahead of the coroutine that reads NbrQ_Selected_Chap.
    /// </summary>
    public void validation()
    {
        if(loginV6.demo && quizz.Sem_Selected != "Semestre 1"){
            demo_mess_erreurSemestre.SetActive(true);
        }else{
            //LISTE DES COMMANDE POUR LE QUIZ
            quizz.assignQ_Chap();    
            StartCoroutine("get_ID_and_Question");
            loginV6.start_updateSession();
            Scrollbar loading_Q_Size = loading_Q.GetComponentInChildren<Scrollbar>();  
            startSlider_Q(loading_Q_Size);
        }
    }

   

    /// <summary>
    /// The completion callback shows the loading error panel, so the 120 seconds act as a time
    /// limit for loading the questions.
    /// </summary>
    public void startSlider_Q(Scrollbar slider)
    {
        if (animTimer != null)
            AnimationHelper.Cancel(ref animTimer);
        float time = 120;
        animTimer = AnimationHelper.Animate(Time.time, time, (float t) =>
        {
                // Lerps up to 1, a full Scrollbar.size, so the bar fills over the 120 seconds.
                slider.size = Mathf.Lerp(0f, 1.0f, t);
        }, () =>
        {
            affich_erreur_loadingQ();
        });
    }

    private void affich_erreur_loadingQ(){
        if(Erreur_loading_Q != null){
            Erreur_loading_Q.SetActive(true);
        }
    }

    /// <summary>
    /// Resets the question index, destroys the QuizClass held by loginV6 and reloads the quizz
    /// scene.
    /// </summary>
    public void new_QCM(){
        gameQCM.indexQ = 0;
        QuizClass quizz = loginV6.quizz;
        Destroy(quizz);
        SceneManager.LoadScene("quizz");
    }

    /// <summary>
    /// On WebGL the page opens in a new browser tab through JavaScript; other platforms use
    /// Application.OpenURL.
    /// </summary>
    public void inscription_url(){
        string url = "http://www.quiz-site.example/";
        if(Application.platform == RuntimePlatform.WebGLPlayer){
            Application.ExternalEval("window.open(\""+url+"\",\"_blank\")");
        }else{
            Application.OpenURL(url);
        }

    }
}
