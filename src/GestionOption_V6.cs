/*
 * Options window bound to the "Login" object. Start takes its LoginV6 and preferences and sets the
 * toggles from them, and each toggle or font button writes straight into preferences.
 * enregistrer_pref hides the confirmation, copies the current font size into fontSize_pref and
 * runs set_pref with this window, which lets setPref_OK show the confirmation again. Logout and
 * reload also go through the Login object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Options window opened by the top bar: preferences (mail, correction type, images, font size),
/// their saving, and the logout.
/// </summary>
public class GestionOption_V6 : MonoBehaviour
{
    private LoginV6 loginV6;
    private preferences pref;

    [SerializeField]private Toggle toggle_mail;
    [SerializeField]private Toggle toggle_correction;
    [SerializeField]private Toggle toggle_image;
    [SerializeField]private GameObject pref_OK;

    void Start()
    {
        // GameObject.Find returns only active objects, so an active "Login" must exist when the
        // window starts.
        GameObject login = GameObject.Find("Login");
        loginV6 = login.GetComponent<LoginV6>();
        pref = login.GetComponent<preferences>();

        toggle_mail.isOn = pref.mail_bool;
        toggle_correction.isOn = pref.correction_type == "entrainement";
        toggle_image.isOn = pref.affichage_image;
    }

    public void switch_mail(bool value)
    {
        pref.mail_bool = value;
    }

    // Ticked means training: the correction is shown after each question.
    public void switch_correction(bool value)
    {
        if (value)
        {
            pref.correction_type = "entrainement";
        }
        else
        {
            pref.correction_type = "examen";
        }
    }

    public void switch_image(bool value)
    {
        pref.affichage_image = value;
    }

    public void FonSizeUP()
    {
        pref.FonSizeUP();
    }

    public void FonSizeDown()
    {
        pref.FonSizeDown();
    }

    public void enregistrer_pref()
    {
        pref_OK.SetActive(false);
        // The size shown now becomes the saved preference.
        pref.fontSize_pref = pref.fontSize;
        StartCoroutine(pref.set_pref(this));
    }

    public void setPref_OK()
    {
        pref_OK.SetActive(true);
    }

    public void deconnexion()
    {
        StartCoroutine(loginV6.deconnexion(this));
    }

    public void relaodGame()
    {
        // The Login object is destroyed before Login2 loads, so the next scene starts without it.
        Destroy(loginV6.gameObject);
        SceneManager.LoadScene("Login2");
    }
}
