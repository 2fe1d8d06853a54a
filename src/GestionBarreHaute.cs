/*
 * Drives the top bar: it shows the login name and the timer state, and opens or closes the message
 * and option windows. It reads LoginV6, Prefab_ref_V6 and preferences from the "Login" object and
 * the canvas manager from "Canvas". In the question, result and stat scenes, the bar shows the
 * stored elapsed time when the timer is on; in other scenes it shows an on or off timer icon.
 * Opening a window turns the canvas elements off, and closing it turns them back on. Opening
 * messages also closes an open option window.
 */
using Candlelight.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GestionBarreHaute : MonoBehaviour
{
    private LoginV6 loginV6;
    private Prefab_ref_V6 prefab_ref_V6;
    private static GestionBarreHaute _instance; //notation singleton
    public preferences prefs;
    public HyperText loginBarreHautre;

    public Button message_bouton;

    public Button option_bouton;
    public HyperText HT_Timer_barreHaute;
    public GameObject fenetreOption_GO;
    GameObject message_GO;
    private CanvasGestionV6 canvasGestionV6;

    void Start()
    {
        GameObject loginGestion = GameObject.Find("Login");
        canvasGestionV6 = GameObject.Find("Canvas").GetComponent<CanvasGestionV6>();
        loginV6 = loginGestion.GetComponent<LoginV6>();
        prefab_ref_V6 = loginGestion.GetComponent<Prefab_ref_V6>();
        prefs = loginGestion.GetComponent<preferences>();

        loginBarreHautre.text = loginV6.login;

        Scene scene = SceneManager.GetActiveScene();

        // Non-short-circuit | and &; every operand is a plain comparison, so evaluating them all
        // has no side effect.
        if (scene.name == "question_2" | scene.name == "question" | scene.name == "resultats" | scene.name == "stat")
        {
            if (prefs.timer_bool & prefs.temps_effectue != null)
            {
                HT_Timer_barreHaute.text = prefs.temps_effectue;
            }
        }
        else
        {
            assign_timer();
        }
         
    }

    /// <summary>
    /// A second press destroys the window that the first press created, because message_GO stays
    /// set until then.
    /// </summary>
    public void switch_affich_Message()//apele par button_barre_H
    {
        if (message_GO != null)
        {
            Destroy(message_GO);
            canvasGestionV6.swicthElement_On();
        }
        else
        {
            message_GO = instantiate_Option(prefab_ref_V6.prefab_Mess);
            //Si on ouvre message en plus a que des option, option se ferme
            if (GameObject.Find("FenetreOption(Clone)") != null)
            {
                // The option window is found by the name Unity gives an instantiated clone, and
                // fenetreOption_GO is cleared so that the next option press opens a new one.
                GameObject option= GameObject.Find("FenetreOption(Clone)");
                Destroy(option);
                fenetreOption_GO = null;

            }
            canvasGestionV6.swicthElement_Off();
        }
    }

    public void switch_affich_Option()//apele par button_barre_H
    {
        if (fenetreOption_GO != null )
        {
            Destroy(fenetreOption_GO);
            canvasGestionV6.swicthElement_On();
        }
        else
        {
            fenetreOption_GO = instantiate_Option(prefab_ref_V6.prefab_fenetreOption);
            canvasGestionV6.swicthElement_Off();

        }
       
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the prefab's local layout under the canvas
    /// rather than its world position.
    /// </summary>
    GameObject instantiate_Option(GameObject prefab)//apele par button "switch_affichage"
    {
        //place au bonne endroit pui instentie support vide
        RectTransform RT_canvas_1 = GameObject.Find("Canvas").GetComponent<RectTransform>();
        GameObject menumessage = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
        menumessage.transform.SetParent(RT_canvas_1, false);

        return menumessage;
    }

    //affiche bonne image sur timer en début de session
    void assign_timer()
    {
        if (prefs.timer_bool)
        {
            HT_Timer_barreHaute.text = "<quad class=\"timeron\">";
        }
        else
        {
            HT_Timer_barreHaute.text = "<quad class=\"timeroff\">";
        }
    }

    //bascule le timer et met à jour son image
    public void switchTimer()
    {
        // The flag lives in preferences, so the new state is shared with the other components that
        // read prefs.
        prefs.timer_bool = !prefs.timer_bool;
        if (prefs.timer_bool)
        {
            HT_Timer_barreHaute.text = "<quad class=\"timeron\"> ";
        }
        else
        {
            HT_Timer_barreHaute.text = "<quad class=\"timeroff\"> ";
        }
    }


    /// <summary>
    /// Delegates to preferences, which holds the timer state.
    /// </summary>
    public void startTimer()
    {
       prefs.startTimer_Q();
    }
}
