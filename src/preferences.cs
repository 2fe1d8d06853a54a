/*
 * Holds the player's display and quiz preferences and runs the quiz timer. Awake copies font, size
 * and colour from the base HyperText style, and Start pushes font and size onto every Text and
 * TEXDraw under the Canvas. get_pref loads preferences from the server or falls back to defaults,
 * which set_pref saves back. Both rely on the LoginV6 found on the same GameObject in Start.
 * startTimer_Q counts down the whole quiz and then hands over to an overtime count of equal
 * length.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Candlelight.UI;
using UnityEngine.SceneManagement;

public class preferences : MonoBehaviour
{
    #region variable général
    [SerializeField] private GameObject canvas;
    LoginV6 loginV6;

    //font
    public int fontSize;
    public Font font;
    public Color color;
    public HyperTextStyles baseStyle;
    public string version = "1.6.2";
    #endregion

    #region variables préférences
        public bool mail_bool;
        public int fontSize_pref;
        public string correction_type;
        public bool affichage_image;
        public bool pref_loaded;
        public bool pref_loaded_error;
        /// <summary>
        /// Delimiter between the four fields of a get_pref reply: mail flag, font size, correction
        /// type and image flag.
        /// </summary>
        private string split_pref = "<pref>";
        /// <summary>
        /// One endpoint serves both reading and saving; the posted "what" field picks the action.
        /// </summary>
        private string urlPref = "https://www.quiz-app.example/qcmV6/php/preferences.php";
    #endregion

    #region variables timer
        [SerializeField] private GameObject[] prefab_tab;
        public bool timer_bool;
        public Coroutine animTimer;
        public bool timerQ_isPlaying;
        /// <summary>
        /// Start sets this to 90, overriding any inspector value; the quiz total is this times the
        /// question count.
        /// </summary>
        public float temps_par_Q;//en seconde
        public HyperText HT_timer_barreHaute; 
        /// <summary>
        /// Holds formatted text, not a number: the elapsed time such as "2min 5s" during the
        /// countdown, then the whole overtime label.
        /// </summary>
        public string temps_effectue; //en secondes
    #endregion
    
    #region methode général
    private void Awake()
    {
        font = baseStyle.Font;
        fontSize = baseStyle.FontSize;
        color = baseStyle.DefaultTextColor;
    }

    void Start()
    { 
        loginV6=this.gameObject.GetComponent<LoginV6>();
        temps_par_Q = (float)90;
        startScene();
    }
    
    public void startScene()
    {
        // Looked up again on each call because a newly loaded scene brings its own Canvas;
        // ajustFont and ajustFontSize both read this field.
        canvas = GameObject.Find("Canvas");
        ajustFont();
        ajustFontSize();
    }

    public void FonSizeUP() 
    {
        canvas = GameObject.Find("Canvas");
        // Steps by 2 only while below 21, so 16 goes to 18, 20, then 22 and stops; FonSizeDown
        // mirrors this above 15 and bottoms out at 14.
        if(fontSize<21){
            fontSize=fontSize+2;
        }
        ajustFontSize();
    }

    public void FonSizeDown() 
    {
        canvas = GameObject.Find("Canvas");
        if(fontSize>15){
            fontSize=fontSize-2;
        }
        ajustFontSize();
    }

    private void ajustFontSize() 
    {
        baseStyle.FontSize = fontSize;
        // The true argument includes inactive children, so hidden panels are resized before they
        // appear; Text tagged textFixe keeps its own size.
        Text[] tab_Text_question = canvas.GetComponentsInChildren<Text>(true);
        foreach (Text TQ in tab_Text_question)
        {
            if(TQ.gameObject.tag != "textFixe"){
                TQ.fontSize = fontSize;
            }
        }
        TEXDraw[] tab_texdraw_question = canvas.GetComponentsInChildren<TEXDraw>(true);
        foreach (TEXDraw TQ in tab_texdraw_question)
            TQ.size = fontSize;
    }

    private void ajustFont()
    {
        Text[] tab_TextQuestion = canvas.GetComponentsInChildren<Text>(true);
        foreach (Text TQ in tab_TextQuestion)
            TQ.font = font;
        TEXDraw[] tab_txtDwQuestion = canvas.GetComponentsInChildren<TEXDraw>(true);
        foreach (TEXDraw TQ in tab_txtDwQuestion)
            TQ.fontIndex = 15;
    }

    /// <summary>
    /// On a network error it starts a fresh copy of itself and ends, so pref_loaded is set by
    /// whichever run succeeds. A reply of failed or an empty HTML page leaves pref_loaded false and
    /// is not retried.
    /// </summary>
    public IEnumerator get_pref(string id_etudiant)
    {
        WWWForm form = new WWWForm();
        form.AddField("id_etudiant", id_etudiant);
        form.AddField("what", "get");

        WWW www = new WWW(urlPref, form);
        yield return www;

        if (www.error != null)
        {
            StartCoroutine(get_pref(id_etudiant));
        }
        else
        {
            if ((www.text != "failed") && (www.text != "<HTML></HTML> ()") && (www.text != "<HTML></HTML>"))
            {
                string returnString = www.text.ToString();
                if (returnString != "Aucune preference")
                {
                    //Récupération valeurs préférences
                    string[] values = Regex.Split(returnString, split_pref);
                    // The reply needs at least four fields and a numeric second one, or indexing
                    // or int.Parse throws; only the exact text oui counts as true.
                    mail_bool = values[0] == "oui" ? true : false;
                    fontSize = int.Parse(values[1]);
                    fontSize_pref = fontSize;
                    correction_type = values[2];
                    affichage_image = (values[3] == "oui") ? true : false;
                }
                else if (returnString == "Aucune preference")
                {
                    //preférence par défaut
                    mail_bool = true;
                    fontSize = 16; //16 par défaut
                    fontSize_pref = fontSize;
                    correction_type = "examen";
                    affichage_image = false;

                    //enregistre les pref dans SQL+met à jour PHP dans loginV6.php
                    GestionOption_V6 gestionOption_V6 = null;
                    // Passing null saves the defaults without calling back to an options window.
                    StartCoroutine(set_pref(gestionOption_V6));
                }

                pref_loaded = true;
            }
        }  
    }

    /// <summary>
    /// Refreshes the login session, then posts the preferences as an insert. It sends fontSize_pref
    /// rather than the live fontSize, so FonSizeUP and FonSizeDown changes are not sent by
    /// themselves. Network errors restart it with the same caller, which is notified only on the
    /// exact reply MAJ preferences.
    /// </summary>
    public IEnumerator set_pref(GestionOption_V6 gestionOption_V6)
    {
        //Met à jour PHP dans loginV6.php
        loginV6.start_updateSession();

        WWWForm form = new WWWForm();
        form.AddField("id_etudiant", loginV6.id_login);
        form.AddField("what", "insert");
        form.AddField("mail_resultat", boolTo_OuiNon(mail_bool));
        form.AddField("size_font", fontSize_pref.ToString());
        form.AddField("correction_type", correction_type);
        form.AddField("affichage_image", boolTo_OuiNon(affichage_image));

        WWW www = new WWW(urlPref, form);
        yield return www;

        if (www.error != null)
        {
            StartCoroutine(set_pref(gestionOption_V6));
        }
        else
        {
            if ((www.text != "failed") && (www.text != "<HTML></HTML> ()") && (www.text != "<HTML></HTML>"))
            {
                string returnString = www.text.ToString();
                if ((returnString == "MAJ preferences") && (gestionOption_V6 != null))
                {
                    gestionOption_V6.setPref_OK();
                }
            }
        }
    }

    /// <summary>
    /// Produces the strings get_pref parses back: true gives oui, anything else gives non.
    /// </summary>
    private string boolTo_OuiNon(bool value)
    {
        string oui_ou_non = "non";
        if(value == true){
            oui_ou_non = "oui";
        }

        return oui_ou_non;
    }
    #endregion

    #region methode timer
    /// <summary>
    /// Cancels any running timer first so an earlier one stops writing the label. The total is
    /// temps_par_Q times the question count, e.g. 90 × 10 = 900 s; as the animation fraction goes
    /// from 0 to 1, the label counts 900 down to 0 while temps_effectue shows the elapsed part.
    /// When it ends, the overtime count starts.
    /// </summary>
    public void startTimer_Q()
    {
        if (animTimer != null)
        {
            AnimationHelper.Cancel(ref animTimer);
        }

        timerQ_isPlaying = true;
        HT_timer_barreHaute = canvas.GetComponentInChildren<GestionBarreHaute>().HT_Timer_barreHaute;
        float timeSeconde = temps_par_Q;
        int nbreQ = loginV6.quizz.NbreQuestion_Quiz;        
        float timerQuizTime = temps_par_Q * nbreQ;
        animTimer = AnimationHelper.Animate(Time.time, timerQuizTime, t =>
        {
            timeSeconde = Mathf.Lerp(timerQuizTime, 0, t);

            int time_sec = (int)timeSeconde;
            if (HT_timer_barreHaute != null)
            {
                HT_timer_barreHaute.text = seconde_to_minSec(time_sec);
            }
            temps_effectue = seconde_to_minSec((int)timerQuizTime - time_sec);
        }, () =>
        {
            startTimer_tempsSup();
        });
    }

    /// <summary>
    /// Counts from 0 up to the same total in red after the base time, e.g. "15min 0s + 2min 5s"; at
    /// the end the label shows a fixed message that twice the allowed time was used.
    /// </summary>
    private void startTimer_tempsSup()
    {
        int nbreQ = loginV6.quizz.NbreQuestion_Quiz;        
        float timerQuizTime = temps_par_Q * nbreQ;
        float timeSeconde = 0;
        animTimer = AnimationHelper.Animate(Time.time, timerQuizTime, t =>
        {
            timeSeconde = Mathf.Lerp(0, timerQuizTime,t);

            int time_sec = (int)timeSeconde;
            if(HT_timer_barreHaute != null){
                HT_timer_barreHaute.text = seconde_to_minSec((int)timerQuizTime) + " + <color=red>" + seconde_to_minSec(time_sec) + "</color>";
            }
            temps_effectue = HT_timer_barreHaute.text;
        }, () =>
        {
            HT_timer_barreHaute.text = "<color=red>Vous avez usez 2 fois le temps accordé...</color>";
        });
    }

    /// <summary>
    /// Under 60 the seconds print alone, e.g. 45 gives "45s"; otherwise minutes and remainder, e.g.
    /// 125 gives "2min 5s" and 60 gives "1min 0s".
    /// </summary>
    public string seconde_to_minSec(int sec)
    {
        if (sec < 60)
        {
            string valueReturn = sec.ToString() + "s";
            return valueReturn;
        }

        int minute = sec / 60;
        int seconde = sec - minute*60;

        string value_minSec = minute.ToString() + "min " + seconde.ToString() + "s";

        return value_minSec;
    }

    public void stop_coroutine_TimerQ()
    {
        if (timerQ_isPlaying)
        {
            AnimationHelper.Cancel(ref animTimer);
            timerQ_isPlaying = false;
        }
    }

    #endregion

    #region methode fonctionnement QCM
    /// <summary>
    /// Resets the question index, destroys the quiz object held by LoginV6 and reloads the quiz
    /// scene to start over.
    /// </summary>
    public void new_QCM() 
    {
        gameQCM.indexQ = 0;
        QuizClass quizz = loginV6.quizz;
        Destroy(quizz);
        SceneManager.LoadScene("quizz");
    }
    #endregion
}
