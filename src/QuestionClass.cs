/*
 * Holds one multiple-choice question as loaded from the server: its text fields, five answer items
 * and five texture slots. Loading is tracked by flags: text_loaded once the fields are set, and an
 * image counter that sets question_Ready when the number of finished downloads equals
 * nbrImageToLoad. getImage downloads one texture into a slot and bumps that counter. getHistorique
 * posts the question id and stores the reply in allHistorique.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;


public class QuestionClass
{
    private string id;
    private string ue;
    private string chapitre;
    private string enonce;
    private string image;
    /// <summary>
    /// getImage writes by index, so slot indexes 0 to 4 are the valid range.
    /// </summary>
    private Texture2D[] texture2DImage = new Texture2D[5];
    private string[] item = new string[5];
    private string reponse;
    private string justification = string.Empty;
    private string auteur;
    private string annee;
    private string statut;
    private string version;
    private string type;
    private string groupe;
    private string groupeID;
    private string source;
    private string niveau;
    private string reponseDonnee;
    private float score;

    public bool text_loaded = false;
    /// <summary>
    /// Compared with image_loaded by testImageLoaded; QuizClass.getQCM raises it once per download
    /// or rewritten item it starts.
    /// </summary>
    public int nbrImageToLoad = 0; 
    public int image_loaded = 0;
    public bool question_Ready = false;

    public ChapitreClass chap_Instance;


    public string allHistorique;
    public bool historique_Laoded = false;



    public string Id
    {
        get { return id; }
        set { id = value; }
    }

    public string Ue
    {
        get { return ue; }
        set { ue = value; }
    }

    public string Chapitre
    {
        get { return chapitre; }
        set { chapitre = value; }
    }

    public string Enonce
    {
        get { return enonce; }
        set { enonce = value; }
    }

    public string Image
    {
        get { return image; }
        set { image = value; }
    }

    public Texture2D[] Texture2DImage
    {
        get { return texture2DImage; }
        set { texture2DImage = value; }
    }

    public string[] Item
    {
        get { return item; }
        set { item = value; }
    }

    public string Reponse
    {
        get { return reponse; }
        set { reponse = value; }
    }

    public string Justification
    {
        get { return justification; }
        set { justification = value; }
    }

    public string Auteur
    {
        get { return auteur; }
        set { auteur = value; }
    }

    public string Annee
    {
        get { return annee; }
        set { annee = value; }
    }

    public string Statut
    {
        get { return statut; }
        set { statut = value; }
    }

    public string Version
    {
        get { return version; }
        set { version = value; }
    }
    public string ReponseDonnee
    {
        get { return reponseDonnee; }
        set { reponseDonnee = value; }
    }
    public float Score
    {
        get { return score; }
        set { score = value; }
    }

    public string Type
    {
        get { return type; }
        set { type = value; }
    }
    public string Groupe
    {
        get { return groupe; }
        set { groupe = value; }
    }
    public string GroupeID
    {
        get { return groupeID; }
        set { groupeID = value; }
    }
    public string Source
    {
        get { return source; }
        set { source = value; }
    }
    public string Niveau
    {
        get { return niveau; }
        set { niveau = value; }
    }


    /// <summary>
    /// The assigned value is ignored: any assignment, such as ImageLoaded += 1, adds exactly one to
    /// image_loaded and then rechecks readiness.
    /// </summary>
    public int ImageLoaded
    {
        set { image_loaded++; testImageLoaded(); }
        get { return image_loaded; }
    }

    /// <summary>
    /// Uses equality, so question_Ready becomes true the moment the finished count matches the
    /// expected count; nothing here sets it back to false.
    /// </summary>
    private void testImageLoaded()
    {
        if (image_loaded == nbrImageToLoad)
        {
            Question_Ready = true;
        }
    }

    public bool Question_Ready
    {
        set { question_Ready = value; }
        get { return question_Ready; }
    }

    /// <summary>
    /// Waits for the download, stores its texture in the given slot, then counts one finished
    /// image, which may mark the question ready.
    /// </summary>
    public IEnumerator getImage(string imgUrl, int index)
    {
        WWW www = new WWW(imgUrl);
        yield return www;
        //Récupération de la texture
        texture2DImage[index] = www.texture;

        ImageLoaded += 1;
    }
    /// <summary>
    /// Clears historique_Laoded first so callers can wait on it, and sets it again at the end
    /// whatever the outcome. On a network error or a 'failed' or empty-HTML reply, allHistorique
    /// keeps its previous value; an empty successful reply is stored as "vide".
    /// </summary>
    public IEnumerator getHistorique(string tableHistorique, string url_Historique)
    {
        historique_Laoded = false;

        WWWForm form = new WWWForm();
        form.AddField("id_question", id);
        WWW www = new WWW(url_Historique, form);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error.ToString());
        }
        else
            if ((www.text != "failed") && (www.text != "<HTML></HTML> ()"))
        {
            string returnedString = (www.text).ToString();

            if ((returnedString != null) && (returnedString != string.Empty))
            {
                allHistorique = returnedString;
            }
             else
            {
                allHistorique = "vide";
            }
        }
            
        else
        {
            Debug.Log("Recharge car la page affiche: " + www.text);
        }

        historique_Laoded = true;
    }
}
