/*
 * Builds a quiz from a remote server. At start, each UE and table pair gets its chapter list and
 * its available question counts, stored in chapTab. Each frame the selected chapters are
 * compacted, the requested question count is split across them, and the validate button is enabled
 * only when that split is possible. On validation, question ids are requested per chapter into
 * idTab. Once the last slot of idTab is filled, each question's fields are fetched into
 * tableauQuestions, and image links inside the text become hypertext quads whose sprites are
 * downloaded and registered in the style sheet. A failed request is retried by starting the same
 * coroutine again, and whichever of the two question panels is active is refreshed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;
using System.Linq;
using Candlelight;
using Candlelight.UI;

public class CreatQuestion : MonoBehaviour
{
    public CanvasGestion canvasGestion;
    LoginV4 loginV4;
    [SerializeField] private QuestionGestion questionGestion;
    [SerializeField] private QuestionGestion questionGestionHorizontale;


    /// <summary>
    /// Sixteen labels matching the order in which getQCM stores a question's fields in a row of
    /// tableauQuestions, from id at column 0 to version at column 15.
    /// </summary>
    public string[] elementQuestion = new string[] { "id", "ue", "chapitre", "question", "image", "itemA", "itemB", "itemC", "itemD", "itemE", "reponse", "justification", "auteur", "annee", "statut", "version" };

    public Button buttonValidation;
    public int nbrQuestion;
    /// <summary>
    /// Up to 30 chapter slots filled from outside and possibly holding gaps; nbreChapSelected packs
    /// the non-empty ones into chapSelectedFinal and writes the matching question count at the same
    /// index of nbrQuestionParChap.
    /// </summary>
    public string[] chapSelected = new string[30];
    public string[] chapSelectedFinal = new string[30];
    public int[] nbrQuestionParChap = new int[30];

    public string ue;
    public int nbrChapSelected;
    public int nbreMoyParQuestion;

    public bool premierQuestionChargee;

    string getChap;
    string getIdQuestion;
    string getQuestion;
    public string[] tabUE;
    public string[] table;
    public int indexUe;
    /// <summary>
    /// One row per index of table and tabUE, and one column per chapter in the server reply, so
    /// more than 21 tables or more than 30 chapters would go out of bounds.
    /// </summary>
    public string[,] chapTab = new string[21, 30];
    public string[,] chapTabNbreQuestionDispo = new string[21,30];
    /// <summary>
    /// One row per question slot (at most 20, so nbrQuestion must not exceed 20) and one column per
    /// field of the reply split in getQCM.
    /// </summary>
    public string[,] tableauQuestions = new string[20, 22];
    public Texture2D[] tableauTexture2D = new Texture2D[20];
    public string imgUrl = string.Empty;

    /// <summary>
    /// Delimiters passed to Regex.Split; they hold no regex metacharacters, so they match
    /// literally.
    /// </summary>
    private string splitChap = "<chap>";
    private string splitChapNbreQ = "<nbr>";

    /// <summary>
    /// Zero marks a free slot: Update recreates the array as zeros each frame until gettingId is
    /// set, and getId fills the first zero slots it finds.
    /// </summary>
    public int[] idTab;
    public bool gettingId;
    private string chapitre;
    private int limitte;
    private string splitId = "<id>";
    public HyperTextStyles styleSheet;
    public string splitQcm = "<qcm>";

    /// <summary>
    /// Column cursor shared by every getQCM coroutine; one row is written and c is reset to 0 with
    /// no yield in between, so rows from different coroutines never interleave.
    /// </summary>
    public int c;
    public int nombreElemen;
    /// <summary>
    /// Next free row of tableauQuestions, advanced by getId once for each getQCM it starts.
    /// </summary>
    public int ligneId;
    private int id;

    /// <summary>
    /// The URLs for chapters, ids and questions come from entries 2, 3 and 4 of loginV4.tabUrl, so
    /// they must be set before this runs.
    /// </summary>
    void Start()
    {
        loginV4 = GameObject.Find("Login").GetComponent<LoginV4>();

        tabUE = canvasGestion.tabUE;
        table = canvasGestion.table;

        getChap = loginV4.tabUrl[2];
        getIdQuestion = loginV4.tabUrl[3];
        getQuestion = loginV4.tabUrl[4];


        ue = tabUE[0];
        nbrQuestion = 5;
        
        // Clears the quad and custom text styles so that sprites registered in an earlier session
        // are not reused.
        newListQuad();
        newListCustomStyle();

        // One request per table, with its loop index used as the chapTab row; tabUE must be at
        // least as long as table.
        for (int i = 0; i < table.Length; i++)
        {
            StartCoroutine(getChapitre(table[i], tabUE[i],i));
        }
    }

 // Update is called once per frame
    void Update()
    {
        // Recomputed every frame from ue, so a change made by chapBAseSemestre takes effect on the
        // next frame; the value is -1 if ue is not in tabUE.
        indexUe = Array.IndexOf(tabUE, ue);        
        nbreChapSelected();
        afficheBoutonValide();
        // Rebuilding idTab each frame keeps it sized to the current nbrQuestion and zero-filled;
        // once buttonGetID sets gettingId, the array stops being replaced while ids arrive.
        if (gettingId == false)
        {
            idTab = new int[nbrQuestion];
        }
    }

    /// <summary>
    /// Sets the total number of questions; Update splits it across chapters on the next frame.
    /// </summary>
    public void whatNbrQ(int nbrQ)
    {
        nbrQuestion = nbrQ;
    }

    /// <summary>
    /// Posts table and ue, and expects chapters separated by "&lt;chap&gt;", each written as "name"
    /// or "name&lt;nbr&gt;count". For example, "A&lt;nbr&gt;12&lt;chap&gt;B" sets
    /// chapTab[row,0]="A", the available count at [row,0]="12" and chapTab[row,1]="B". A network
    /// error, or a "failed" or empty HTML reply, restarts the coroutine with the same arguments,
    /// with no retry count.
    /// </summary>
    IEnumerator getChapitre(string tableCibleChap, string ueChap, int chapTabNreLigne)
    {
        WWWForm form = new WWWForm();
        form.AddField("table", tableCibleChap);
        form.AddField("ue", ueChap);

        WWW www = new WWW(getChap, form);
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error.ToString());
            Debug.Log("L'ue " + ueChap + "à été rechargé");
            StartCoroutine(getChapitre(tableCibleChap, ueChap, chapTabNreLigne));
        }
        else
        {
            if (www.text != "failed" && www.text != "<HTML></HTML> ()")
            {
                string reponse = www.text.ToString();
                string[] resultatQuestionChap = Regex.Split(reponse, splitChap);

                for (int i = 0; i < resultatQuestionChap.Length; i++)
                {
                    string[] splitChapNbreQuestion = Regex.Split(resultatQuestionChap[i], splitChapNbreQ);
                    chapTab[chapTabNreLigne, i] = splitChapNbreQuestion[0];

                    if (splitChapNbreQuestion.Length > 1)
                    {
                        chapTabNbreQuestionDispo[chapTabNreLigne, i] = splitChapNbreQuestion[1];
                    }                    
                }
            }
            else
            {
                Debug.Log("La page affiche: " + www.text + "'ue " + ueChap + "à été rechargé");
                StartCoroutine(getChapitre(tableCibleChap, ueChap, chapTabNreLigne));
            };
        }

        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Picks the current UE from a button index, with index 2 redirected to the first UE of the
    /// second semester.
    /// </summary>
    public void chapBAseSemestre(int index)
    {
        {
            ue = tabUE[index];

            if (index == 2) //gere le cas particulier d'une UE qui se repartit sur les 2 semestres
            {
                ue = tabUE[canvasGestion.Length_UES1];
            }
        }
    }

    /// <summary>
    /// Nulled slots are skipped by nbreChapSelected, so this empties the selection for the next
    /// frame.
    /// </summary>
    public void NewChapSelected()
    {
        for (int i = 0; i < chapSelected.Length; i++)
        {
            chapSelected[i] = null;
        }
    }

    /// <summary>
    /// Packs the selection, counts it and splits nbrQuestion between the chosen chapters.
    /// </summary>
    private void nbreChapSelected()
    {
        int chapRange = 0;
        chapSelectedFinal = new string[30];

        for (int i = 0; i < 30; i++)
        {
            if (chapSelected[i] != string.Empty && chapSelected[i] != null)
            {
                chapSelectedFinal[chapRange] = chapSelected[i];
                chapRange++;
            }
        }

        nbrChapSelected = 0;
        for (int i = 0; i < chapSelected.Length; i++)
        {
            if (chapSelected[i] != string.Empty && chapSelected[i] != null)
            {
                nbrChapSelected++;
            }
        }


        // With more chapters than questions, the else branch leaves every count at 0 and
        // afficheBoutonValide disables the button.
        if (nbrChapSelected > 1 && nbrChapSelected <= nbrQuestion)
        {
            float halfQuestionParChap = (nbrQuestion / nbrChapSelected);
            nbreMoyParQuestion = System.Convert.ToInt32(Math.Truncate(halfQuestionParChap));

            for (int i = 0; i < nbrChapSelected; i++)
            {
                nbrQuestionParChap[i] = nbreMoyParQuestion;
            }

            nbrQuestionParChap[nbrChapSelected - 1] = nbrQuestion - (nbreMoyParQuestion * (nbrChapSelected - 1));
            
        }
        else if (nbrChapSelected == 1)
        {           
            nbrQuestionParChap[0] = nbrQuestion;
        }
        else
        {
            nbrQuestionParChap[0] = 0;
        }


        // Zeroes the counts past the selected chapters so that stale values from a larger earlier
        // selection do not remain.
        for (int i = nbrChapSelected; i < nbrQuestionParChap.Length; i++)
        {
            nbrQuestionParChap[i] = 0;
        }
    }

    /// <summary>
    /// Enabled exactly when the split above gives each selected chapter at least one question.
    /// </summary>
    private void afficheBoutonValide()
    {
        if (nbrChapSelected == 0 || nbrChapSelected > nbrQuestion)
        {
            buttonValidation.interactable = false;
        }
        else
        {
            buttonValidation.interactable = true;
        }
    }

    /// <summary>
    /// Each argument expression stores the chapter and its limit in the fields and passes false.
    /// The code before a coroutine's first yield runs inside StartCoroutine, so each request is
    /// sent before the field gettingId becomes true and stops Update from resetting idTab.
    /// </summary>
    public void buttonGetID()
    {
        for (int i = 0; i < nbrChapSelected; i++)
        {
            StartCoroutine(getId(gettingId = false,chapitre = chapSelectedFinal[i], limitte = nbrQuestionParChap[i]));
            gettingId = true;
        }
    }

    /// <summary>
    /// The parameter gettingId hides the field of the same name; only the parameter is read here.
    /// </summary>
    IEnumerator getId(bool gettingId, string chapitre, int limitte)
    {
        
        if (gettingId == false)
        {
            string tableCible = table[indexUe];
            WWWForm form = new WWWForm();
            form.AddField("table", tableCible);
            form.AddField("ue", ue);
            form.AddField("chapitre", chapitre);
            form.AddField("limitte", limitte);

            WWW www = new WWW(getIdQuestion, form);
            yield return www;

            if (www.error != null)
            {
                Debug.Log(www.error.ToString());
                Debug.Log("Les id ont été rechargé");
                gettingId = false;
                StartCoroutine(getId(gettingId, chapitre, limitte));
            }
            else
            {
                if (www.text != "failed" && www.text != "<HTML></HTML> ()")
                {
                    string reponse = www.text.ToString();
                    string[] idQuestionInteger = Regex.Split(reponse, splitId);

                    // Each chapter's ids fill successive free slots, and only that block is
                    // sorted. For example, with 5 slots and "7<id>3" for a limit of 2, idTab
                    // becomes [3,7,0,0,0], and the next chapter's three ids fill slots 2 to 4. The
                    // reply must hold at least limitte ids.
                    int indexZero = Array.IndexOf(idTab, 0);//créer une range pour les premier id au cas ou la premier fois, car on la fait la par chap
                    for (int i = 0; i < limitte; i++)
                    {
                        int i2 = Array.IndexOf(idTab, 0);

                        idTab[i2] = Convert.ToInt32(idQuestionInteger[i]);
                    }
                    Array.Sort(idTab, indexZero, limitte); //tri les nombres
                }
                else
                {
                    Debug.Log("Recharge car la page affiche: " + www.text);
                    gettingId = false;
                    StartCoroutine(getId(gettingId, chapitre, limitte));
                }

                // A non-zero last slot means every chapter's ids have arrived. Only then is one
                // getQCM started per question, each getting its own row through ligneId.
                if (idTab[idTab.Length - 1] != 0)
                {
                    for (int i=0; i< nbrQuestion; i++)
                    {
                        StartCoroutine(getQCM(tableCible, id = idTab[ligneId], ligneId, true));
                        ligneId++;
                    }                
                }
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    public IEnumerator getQCM(string tableCible,int id,int ligneId, bool quadBool)
    {
        WWWForm form = new WWWForm();
        form.AddField("table", tableCible);
        form.AddField("id", id);

        WWW www = new WWW(getQuestion, form);
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error.ToString());
            Debug.Log("La question " + id.ToString() + "à été rechargé");
            StartCoroutine(getQCM(tableCible, id, ligneId, quadBool));
        }
        else
        {
            if (www.text != "failed" && www.text != "<HTML></HTML> ()" && www.text != "<HTML></HTML>")
            {
                string reponse = www.text.ToString();
                string[] reponseQCM = Regex.Split(reponse, splitQcm);
               
                tableauQuestions[ligneId, c] = reponseQCM[0];//id
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[1];//UE
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[2];//chapitre
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[3];//question
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[4];//image
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[5];//iemA
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[6];//itemB
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[7];//itemC
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[8];//itemD
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[9];//itemE
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[10];//reponse
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[11];//justification
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[12];//auteurs
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[13];//année
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[14];//statut
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[15];//version
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[16];//id
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[17];//UE
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[18];//chapitre
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[19];//question
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[20];//image
                c++;
                tableauQuestions[ligneId, c] = reponseQCM[21];//iemA
                c = 0;

                if (quadBool == true)
                {
                    for (int i = 3; i < 12; i++)
                    {
                        if (tableauQuestions[ligneId, i].Contains("$http://www"))
                        {
                            tableauQuestions[ligneId, i] = newItemQuad(tableauQuestions[ligneId, i]);
                        }
                    }                    
                }

            }
            else
            {
                Debug.Log("La page affiche: " + www.text + ",la question " + id.ToString() + "à été rechargé");
                StartCoroutine(getQCM(tableCible, id, ligneId, quadBool));
                // The retry runs as its own coroutine, so this one stops here without refreshing
                // the display.
                yield break;
            }

            // Row 0 counts as loaded here only when it has no image; otherwise getImage sets the
            // flag after the download.
            if (tableauQuestions[ligneId, 4] != string.Empty)
            {
                StartCoroutine(getImage(imgUrl = tableauQuestions[ligneId, 4], ligneId));
            }
            else if (ligneId == 0)
            {
                premierQuestionChargee = true;
            }

            // After a short wait, the question is redisplayed on whichever panel is active:
            // element 5 is the vertical view and element 19 the horizontal one.
            yield return new WaitForSeconds(0.3f);

            if (canvasGestion.elementAffichage[5].activeSelf) 
            {
                questionGestion.afficheQuestion();
            }

           if (canvasGestion.elementAffichage[19].activeSelf)
            {
                questionGestionHorizontale.afficheQuestion();
            }

        }
    }

    /// <summary>
    /// Stores the downloaded texture at the same row index as its question.
    /// </summary>
    IEnumerator getImage(string imgUrl, int ligneId)
    {
        WWW www = new WWW(imgUrl);
        yield return www;
        tableauTexture2D[ligneId] = www.texture;
        // Only the first question's image marks it loaded.
        if (ligneId == 0)
        {
            premierQuestionChargee = true;
        }
    }

    /// <summary>
    /// Makes a sprite from the whole texture with a centred pivot at 100 pixels per unit. The name
    /// is lowercased so it matches the lowercased class written by newItemQuad.
    /// </summary>
    IEnumerator getImageItem(string imgUrl, string name)
    {
        WWW www = new WWW(imgUrl);
        yield return www;
        Sprite imageToSprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100);
        name = replaceForHypertextQuad(name);
        name = name.ToLower();
        attributSpriteToQuad(name, imageToSprite);
    }

    private string newItemQuad(string item)
    {
        string finalItem = null;
        string imgUrl;

        string[] splitItemTab = item.Split('$');

        for (int i = 0; i < splitItemTab.Length; i++)
        {
            if (splitItemTab[i].Contains("http://www"))
            {
                imgUrl = splitItemTab[i];
                string name = replaceForHypertextQuad(imgUrl);

                StartCoroutine(getImageItem(imgUrl, name));
                splitItemTab[i] = "<" + name + "> </" + name + "><quad class=\"" + name + "\"><" + name + "> </" + name + ">"; 
                splitItemTab[i] =splitItemTab[i].ToLower();
                finalItem = finalItem + splitItemTab[i];
            }
            else
            {
                finalItem = finalItem + splitItemTab[i];
            }
        }
        return finalItem;
    }

    /// <summary>
    /// The size comes from the sprite height divided by 14 and clamped to 1 to 8: a 70 px image
    /// gives 5, and a 280 px image gives 8. An existing quad of that class keeps its settings and
    /// gets the new sprite; a new quad uses that size and a vertical offset of -0.21 times it. A
    /// custom text style with the same tag and size is then added if none exists.
    /// </summary>
    public void attributSpriteToQuad(string NameQuad, Sprite newSprite)
    {
        float offset = Mathf.Clamp(newSprite.rect.height / 14, 1, 8);
        List<HyperTextStyles.Quad> quadList = new List<HyperTextStyles.Quad>();
        styleSheet.GetQuadStyles(quadList);
        int quadIndex = quadList.FindIndex(q => q.ClassName == NameQuad);

        if (quadIndex >= 0)
        {
            quadList[quadIndex] = new HyperTextStyles.Quad(newSprite, quadList[quadIndex].ClassName, quadList[quadIndex].SizeScalar, quadList[quadIndex].VerticalOffset, quadList[quadIndex].ShouldRespectColorization, quadList[quadIndex].LinkId, quadList[quadIndex].LinkClassName);
            styleSheet.SetQuadStyles(quadList);
        }
        else
        {
            quadList.Add(new HyperTextStyles.Quad(newSprite, NameQuad, offset, -offset * 0.21f, false, null, null));
            styleSheet.SetQuadStyles(quadList);
        }

        RichTextStyle styleTest = new RichTextStyle(offset, FontStyle.Normal);
        List<HyperTextStyles.Text> TextList = new List<HyperTextStyles.Text>();
        styleSheet.GetCustomTextStyles(TextList);
        int Index = TextList.FindIndex(q => q.Tag == NameQuad);

        if (Index >= 0)
        {
            TextList[Index] = new HyperTextStyles.Text(TextList[Index].Tag, TextList[Index].TextStyle, TextList[Index].VerticalOffset);
            styleSheet.SetQuadStyles(quadList);
        }

        else
        {
            TextList.Add(new HyperTextStyles.Text(NameQuad, styleTest, 0));
            styleSheet.SetCustomTextStyles(TextList);
        }
    }

    /// <summary>
    /// Reads the current list only to replace it with an empty one.
    /// </summary>
    private void newListCustomStyle()
    {
        List<HyperTextStyles.Text> TextList = new List<HyperTextStyles.Text>();
        styleSheet.GetCustomTextStyles(TextList);
        TextList.Clear();
        styleSheet.SetCustomTextStyles(TextList);
    }

    public void newListQuad()
    {
        List<HyperTextStyles.Quad> QuadList = new List<HyperTextStyles.Quad>();
        styleSheet.GetQuadStyles(QuadList);
        QuadList.Clear();
        styleSheet.SetQuadStyles(QuadList);
    }

    private string replaceForHypertextQuad(string name)
    {       //prepare le nom des quad pour hyper-text
        name = name.Replace(":", "_");       
        name = name.Replace("/", "_");
        name = name.Replace(".", "_");
        return name;
    }

    public void newQCM()
    {
    }
}
