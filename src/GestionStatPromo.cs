/*
 * Builds a class-wide statistics table for the current track. It loads the student list with photo
 * links from the server, then requests each student's per-unit averages and answer counts and
 * stores them as one row of valeurs. Start makes the unit header buttons and starts getEtudiant,
 * which sizes the shared arrays and calls switchSemestre("S1"). That call launches one ToGetStat
 * per student and builds the S1 rows and name rows; S2 rows are built on the first switch to S2.
 * FixedUpdate copies the current order of valeurs into the row texts, so sorting by a header only
 * reorders valeurs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GestionStatPromo : MonoBehaviour
{
    LoginV4 loginV4;
    CanvasGestion canvasGestion;
    public GestionStat gestionStat;
    [SerializeField]
    GameObject panelBoutonSemestre;
    /// <summary>
    /// HyperText labels of the semester buttons, filled in Start from canvasGestion.tabSemestre in
    /// child order.
    /// </summary>
    Candlelight.UI.HyperText[] textSemestre;
    /// <summary>
    /// Set at the start of getEtudiant so the student list and its rows are built only once.
    /// </summary>
    bool loadEtudiants;
    /// <summary>
    /// Server URL read from loginV4.tabUrl[10]; getEtudiant and ToGetStat post their forms to it.
    /// </summary>
    string getLogin;
    bool etudiantOK;
    bool gettingStat;
    bool moyOK;
    [SerializeField]
    string[] etudiants;
    /// <summary>
    /// Column valeurs was last sorted by; it starts at 0, which no header uses, so a header's first
    /// click always sorts rather than reverses.
    /// </summary>
    int colonneTri;
    int nbrUE;
    /// <summary>
    /// Number of S1 units, which is also the offset of the first S2 unit in tabUE and in valeurs.
    /// </summary>
    int limitteUE_S1_S2;
    /// <summary>
    /// Column of the first S2 unit average; S1 unit columns run from 1 up to it, exclusive.
    /// </summary>
    int limitteMoy_S1_S2;
    int limitteNbrQ_S1_S2;
    /// <summary>
    /// One row per student, of length nbrUE*2+5: column 0 is the student's index in etudiants,
    /// 1..nbrUE are unit averages, nbrUE+1 and nbrUE+2 the S1 and S2 means, then one answer count
    /// per unit, then the S1 and S2 count totals. With 3 S1 and 2 S2 units: averages 1–5, means 6
    /// and 7, counts 8–12, totals 13 and 14.
    /// </summary>
    float[][] valeurs;
    /// <summary>
    /// 0 while S1 is shown, 1 for S2; FixedUpdate refreshes only the rows of that semester.
    /// </summary>
    int semestreInt = 0;
    [SerializeField]
    Image image_S1;
    [SerializeField]
    Image image_S2;
    Color32 couleurSemestre = new Color32(229, 178, 131, 255);
    Color32 couleurSemestre_Base = new Color32(106, 186, 219, 255);
    [SerializeField]
    Transform panelUE_S1;
    [SerializeField]
    Transform panelUE_S2;
    [SerializeField]
    GameObject prefabUE_S1;
    [SerializeField]
    GameObject prefabUE_S2;
    [SerializeField]
    Transform panelEtudiant;
    /// <summary>
    /// Rows indexed by display position: the row objects at position i show valeurs[i], whichever
    /// student sorting has put there.
    /// </summary>
    GameObject[] stockPrefabEtudiant;
    GameObject[] stockPrefabPromoS1;
    GameObject[] stockPrefabPromoS2;
    [SerializeField]
    GameObject prefabEtudiant;
    [SerializeField]
    GameObject prefab_Element_Etudiant;
    [SerializeField]
    Transform panelS1;
    [SerializeField]
    Transform panelS2;
    [SerializeField]
    GameObject statPrefabS1;
    [SerializeField]
    GameObject statPrefabS2;
    [SerializeField]
    GameObject valeursS1;
    [SerializeField]
    GameObject valeursS2;
    [SerializeField]
    GameObject titreS1;
    [SerializeField]
    GameObject titreS2;
    [SerializeField]
    bool S1_Prefab = false;
    [SerializeField]
    bool S2_Prefab = false;
    Candlelight.UI.HyperText[] textElement;
    [SerializeField]
    Color32 couleurTri = new Color32(240, 151, 151, 255);
    Color32 couleurBase = new Color32(198, 198, 198, 255);
    [SerializeField]
    Image hold_image_active;
    bool prefabOK;
    [SerializeField]
    ScrollRect scrollRect;
    [SerializeField]
    GameObject panelValeur;
    [SerializeField]
    GameObject panelUE;

    public GameObject panelPhotoEtudiant;
    /// <summary>
    /// Downloaded photos, indexed like the sorted etudiants array; an entry stays null when no
    /// photo was fetched.
    /// </summary>
    public Sprite[] spriteEtudiant;
    [SerializeField]
    GameObject panelPhoto;
    [SerializeField]
    Transform photo;
    [SerializeField]
    GameObject prefab_Photo;
    [SerializeField]
    GameObject panelEtudiants;

    /// <summary>
    /// Separators in the student list reply: students are split on &lt;etud&gt;, and each student's
    /// name and photo URL on &lt;photo&gt;.
    /// </summary>
    string splitEtud = "<etud>";
    string splitPhoto = "<photo>";


    void Start ()
    {
        loginV4 = GameObject.Find("Login").GetComponent<LoginV4>();
        canvasGestion = GameObject.Find("Canvas").GetComponent<CanvasGestion>();
        getLogin = loginV4.tabUrl[10];

        textSemestre = new Candlelight.UI.HyperText[canvasGestion.tabSemestre.Length];
        // Label i gets tabSemestre[i], so tabSemestre needs at least as many entries as there are
        // labels under panelBoutonSemestre.
        textSemestre = panelBoutonSemestre.GetComponentsInChildren<Candlelight.UI.HyperText>();
        for (int i = 0; i < textSemestre.Length; i++)
        {
            textSemestre[i].text = canvasGestion.tabSemestre[i];
        }

        // With 3 S1 and 2 S2 units, nbrUE is 5, limitteUE_S1_S2 is 3 and limitteMoy_S1_S2 is 4.
        nbrUE = canvasGestion.Length_UES1 + canvasGestion.Length_UES2;
        limitteUE_S1_S2 = canvasGestion.Length_UES1;
        limitteMoy_S1_S2 = limitteUE_S1_S2 + 1;
        limitteNbrQ_S1_S2 = nbrUE + 3 + limitteMoy_S1_S2;

        int s1 = canvasGestion.Length_UES1;
        // S1 headers take tabUE[0..Length_UES1-1] and S2 headers the rest; passing the tabUE index
        // keeps each header's sort column aligned with valeurs.
        for (int iB = 0; iB < s1; iB++)
        {
            CreatePrefabStat_UE(panelUE_S1, prefabUE_S1, iB, canvasGestion.tabUE[iB]);
        }

        int s2 = canvasGestion.Length_UES1 +canvasGestion.Length_UES2;
        for (int iB = s1; iB < s2; iB++)
        {
            CreatePrefabStat_UE(panelUE_S2, prefabUE_S2, iB, canvasGestion.tabUE[iB]);
        }

        // The rest of the setup waits on the server: getEtudiant builds the rows only after the
        // list arrives.
        StartCoroutine(getEtudiant("etudiant"));
    }
    /// <summary>
    /// Rewrites every row of the shown semester each physics step, so stat replies that arrive
    /// later and sorts that only reorder valeurs appear without an explicit refresh.
    /// </summary>
    void FixedUpdate()
    {
        if (S1_Prefab && semestreInt == 0)
        {
            for (int i = 0; i < stockPrefabPromoS1.Length; i++)
            {
                Candlelight.UI.HyperText[] tempText = stockPrefabEtudiant[i].GetComponentsInChildren<Candlelight.UI.HyperText>();
                // The name row follows the data row: column 0 gives the index into etudiants of
                // the student now in row i.
                tempText[0].text = etudiants[(int)valeurs[i][0]];

                Candlelight.UI.HyperText[] text = stockPrefabPromoS1[i].GetComponentsInChildren<Candlelight.UI.HyperText>();
                // text[0] and text[1] get the S1 mean and the S1 answer total; from text[2] on,
                // label j shows the average of unit j-1 with its answer count in parentheses.
                text[0].text = (valeurs[i][nbrUE + 1]).ToString();
                text[1].text = (valeurs[i][nbrUE * 2 + 3]).ToString();

                for (int j = 2; j < text.Length; j++)
                {
                    text[j].text = testSiNull((valeurs[i][j - 1]).ToString() + " (" + (valeurs[i][(j - 1) + nbrUE + 2]).ToString() + ")");
                }
            }
        }

        if (S2_Prefab && semestreInt == 1)
        {
            for (int i = 0; i < stockPrefabPromoS2.Length; i++)
            {
                Candlelight.UI.HyperText[] tempText = stockPrefabEtudiant[i].GetComponentsInChildren<Candlelight.UI.HyperText>();
                tempText[0].text = etudiants[(int)valeurs[i][0]];

                Candlelight.UI.HyperText[] text = stockPrefabPromoS2[i].GetComponentsInChildren<Candlelight.UI.HyperText>();
                // Same layout for S2, using the S2 mean and total columns.
                text[0].text = (valeurs[i][nbrUE + 2]).ToString();
                text[1].text = (valeurs[i][nbrUE * 2 + 4]).ToString();

                for (int j = 2; j < text.Length; j++)
                {
                    // For S2 the units follow the Length_UES1 S1 units: j = 2 maps to column
                    // Length_UES1+1, the first S2 unit.
                    text[j].text = testSiNull((valeurs[i][j - 1 + limitteUE_S1_S2]).ToString() + " (" + (valeurs[i][(j - 1 + limitteUE_S1_S2) + nbrUE + 2]).ToString() + ")");
                }
            }
        }
    }

    // ***** creation UE
    void CreatePrefabStat_UE(Transform panel, GameObject prefab, int i, string textUE)
    {
        GameObject tempPrefab = Instantiate(prefab);
        tempPrefab.transform.SetParent(panel.transform, false);
        tempPrefab.GetComponentInChildren<Candlelight.UI.HyperText>().text = textUE;

        Button tempButton = tempPrefab.GetComponent<Button>();
        // Header i sorts on column i+1, the average of tabUE[i]; the first S1 header (i = 0) sorts
        // column 1. The second listener then highlights that header.
        tempButton.onClick.AddListener(() => { classementTab(i + 1); });
        tempButton.onClick.AddListener(() => { ColorTri(tempPrefab); });
    }
    // ******
    public void CreatePrefabStatPromo(Transform panel, GameObject prefab, int i)
    {
        // The stock arrays are written here, so getEtudiant must have allocated them first.
        GameObject tempPrefab = Instantiate(prefab);
        tempPrefab.transform.SetParent(panel.transform, false);

        if (panel == panelEtudiant)
        {
            Button tempButton = tempPrefab.GetComponentInChildren<Button>();
            // valeurs[i][0] is read at click time, so the button opens whichever student is shown
            // in row i after any sorting.
            tempButton.onClick.AddListener(() => { SwitchToStatPerso((int)valeurs[i][0]); });

            stockPrefabEtudiant[i] = tempPrefab;
        }
        else if (panel == panelS1)
        {
            stockPrefabPromoS1[i] = tempPrefab;
            Transform tempParent = tempPrefab.GetComponent<Transform>();
            // One label per S1 unit is appended; it starts with the unit name and FixedUpdate
            // replaces that with values.
            for (int j = 0; j < canvasGestion.Length_UES1; j++)
            {
                GameObject tempText = Instantiate(prefab_Element_Etudiant);
                tempText.transform.SetParent(tempParent.transform, false);
                tempText.GetComponent<Candlelight.UI.HyperText>().text = canvasGestion.tabUE[j];
            }
        }
        else if (panel == panelS2)
        {
            stockPrefabPromoS2[i] = tempPrefab;
            Transform tempParent = tempPrefab.GetComponent<Transform>();
            // S2 rows get the units from Length_UES1 up to the end of the combined count.
            for (int j = canvasGestion.Length_UES1; j < (canvasGestion.Length_UES2 + canvasGestion.Length_UES1); j++)
            {
                GameObject tempText = Instantiate(prefab_Element_Etudiant);
                tempText.transform.SetParent(tempParent.transform, false);
                tempText.GetComponent<Candlelight.UI.HyperText>().text = canvasGestion.tabUE[j];
            }
        }
    }

    void CreatePreab_Photo(Transform panel, GameObject prefab, int i, string urlPhoto)
    {
        GameObject tempPrefab = Instantiate(prefab);
        tempPrefab.transform.SetParent(panel.transform, false);
        // i is the index in the sorted etudiants, matching urlPhotos and spriteEtudiant.
        tempPrefab.GetComponentInChildren<Text>().text = etudiants[i];
        Image[] tempImage = tempPrefab.GetComponentsInChildren<Image>();
        if (urlPhoto.Contains("http://www"))
        {
            StartCoroutine(getPhoto(urlPhoto, i, tempImage[1]));
        }

        Button tempButton = tempPrefab.GetComponent<Button>();
        // Photo tiles are never re-sorted, so i names the student directly rather than through
        // valeurs column 0.
        tempButton.onClick.AddListener(() => { SwitchToStatPerso(i); });
        tempButton.onClick.AddListener(() => { affichPanelPhoto(); });
    }

    IEnumerator getEtudiant(string what)
    {

        // A second call does nothing once loading has started.
        if (!loadEtudiants)
        {
            loadEtudiants = true;

            string who = loginV4.statut;
            string filiere = loginV4.currentFiliere;
            WWWForm form = new WWWForm();
            // Posts what, the login status and the current track; a reply of exactly "failed" is
            // treated as no data.
            form.AddField("what", what);
            form.AddField("who", who);
            form.AddField("filiere", filiere);
            WWW www = new WWW(getLogin, form);
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else
            {
                if (www.text != "failed")
                {
                    string text = www.text;
                    string[] texSplit = System.Text.RegularExpressions.Regex.Split(text, splitEtud);
                    // The piece after the last <etud> is dropped, so the reply ends with a
                    // separator; e.g. "a<photo>u1<etud>b<photo>u2<etud>" gives two students.
                    etudiants = new string[texSplit.Length - 1];
                    spriteEtudiant = new Sprite[etudiants.Length];
                    string[] urlPhotos = new string[etudiants.Length];
                    for (int i = 0; i < texSplit.Length - 1; i++)
                    {
                        // Each piece must contain <photo>, since the URL is read from the second
                        // part.
                        string[] texSplitPhoto = System.Text.RegularExpressions.Regex.Split(texSplit[i], splitPhoto);
                        etudiants[i] = texSplitPhoto[0];
                        urlPhotos[i] = texSplitPhoto[1];
                    }

                    // The photo URLs are sorted with the names and the photo prefabs made after,
                    // so each photo's index is that of its name in the sorted order ToGetStat rows use.
                    System.Array.Sort(etudiants, urlPhotos);
                    for (int i = 0; i < etudiants.Length; i++)
                    {
                        CreatePreab_Photo(photo, prefab_Photo, i, urlPhotos[i]);
                    }
                }
                else
                {
                    Debug.Log("failed");
                }
            }
            // After the wait the arrays are sized from etudiants as it then stands; after an error
            // or a "failed" reply, that is its serialized value.
            yield return new WaitForSeconds(0.3f);
            etudiantOK = true;
            valeurs = new float[etudiants.Length][];
            stockPrefabPromoS1 = new GameObject[etudiants.Length];
            stockPrefabPromoS2 = new GameObject[etudiants.Length];
            stockPrefabEtudiant = new GameObject[etudiants.Length];
            for (int i = 0; i < etudiants.Length; i++)
            {
                valeurs[i] = new float[(nbrUE * 2 + 5)];
                // Column 0 starts as the row's own index, so sorted rows still point back to their
                // student name.
                valeurs[i][0] = i;
            }
            // Showing S1 builds the rows and starts one ToGetStat per student.
            switchSemestre("S1");
        }
    }

    /// <summary>
    /// ligne is the student's index in etudiants; the reply is stored in the row whose column 0
    /// holds that index.
    /// </summary>
    IEnumerator ToGetStat(string loginEtudiant, int ligne)
    {
        string who = loginV4.statut;
        string filiere = loginV4.currentFiliere;
        WWWForm form = new WWWForm();
        form.AddField("what", "moyenne");
        form.AddField("who", who);
        form.AddField("loginEtudiant", loginEtudiant);
        form.AddField("filiere", filiere);
        WWW www = new WWW(getLogin, form);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            if (www.text != "failed")
            {
                string text = (www.text).ToString();
                // Entries are separated by & with the last piece dropped, and each entry is
                // average£count; entry j fills unit j+1, the unit tabUE[j].
                string[] test = text.Split('&');
                string[,] tab = new string[test.Length - 1, 2];
                for (int j = 0; j < test.Length - 1; j++)
                {
                    string temp = test[j];
                    string[] tempTab = temp.Split('£');
                    tab[j, 0] = tempTab[0];

                    // An empty or single-space count is stored as "0", so the unit counts as
                    // unanswered.
                    if (tempTab[1] != string.Empty && tempTab[1] != null && tempTab[1] != " ")
                    {
                        tab[j, 1] = tempTab[1];
                    }
                    else
                    {
                        tab[j, 1] = "0";
                    }
                }

                // The rows may have been sorted since the request; the student's row is the one
                // holding its index in column 0.
                ligne = System.Array.FindIndex(valeurs, v => v[0] == ligne);
                for (int iA = 0; iA < tab.GetLength(0); iA++)
                {
                    // The server sends dot decimals, whatever the device's culture.
                    valeurs[ligne][iA + 1] = float.Parse(tab[iA, 0], System.Globalization.CultureInfo.InvariantCulture);
                    // Counts are parsed with the device's current culture, unlike the averages.
                    valeurs[ligne][(iA + (nbrUE + 3))] = float.Parse(tab[iA, 1]);
                }
                // Means and totals are recomputed from the freshly stored units; e.g. S1 averages
                // 12 and 8 with counts 3 and 0 give an S1 mean of 12 and an S1 total of 3.
                valeurs[ligne][nbrUE + 1] = calculeMoyS1(ligne);
                valeurs[ligne][nbrUE + 2] = calculeMoyS2(ligne);
                valeurs[ligne][(nbrUE * 2 + 3)] = sumS1(ligne);
                valeurs[ligne][(nbrUE * 2 + 4)] = sumS2(ligne);
                yield return new WaitForSeconds(0.3f);
            }
            else
            {
                Debug.Log("failed");
                yield return new WaitForSeconds(0.3f);
            }
            gettingStat = false;
            moyOK = true;
            // Each reply that is not a network error, "failed" included, resets the scroll view to
            // the top left.
            ajustScrollRect(scrollRect);
        }
    }

    IEnumerator getPhoto(string imgUrl, int i, Image imagePhoto)
    {
        WWW www = new WWW(imgUrl);
        yield return www;
        // The whole texture becomes a sprite pivoted at its center at 100 pixels per unit; it is
        // stored for later use and shown on the tile at once.
        Sprite imageToSprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(.5f, .5f), 100);
        spriteEtudiant[i] = imageToSprite;

        imagePhoto.sprite = imageToSprite;
    }

    /// <summary>
    /// Mean over S1 units that have at least one answer. If none has, the result is 0.
    /// </summary>
    float calculeMoyS1(int ligne)
    {
        float moy = 0;

        int nbrMoy = 0;
        // S1 units sit in columns 1 to Length_UES1; with 3 S1 units, i runs from 1 to 3.
        for (int i = 1; i < limitteMoy_S1_S2; i++)
        {
            // Column i+nbrUE+2 holds unit i's answer count; units with a zero count are left out
            // of the mean.
            if (valeurs[ligne][i + (nbrUE + 2)] != 0)
            {
                nbrMoy += 1;
                moy += valeurs[ligne][i];
            }
        }
        float moyRetour = nbrMoy == 0 ? 0 : moy / nbrMoy;
        return moyRetour;
    }
    /// <summary>
    /// S2 counterpart of calculeMoyS1: it takes units Length_UES1+1 to nbrUE (4 and 5 with 3 S1 and
    /// 2 S2 units) and averages those with a nonzero count, giving 0 if none has one.
    /// </summary>
    float calculeMoyS2(int ligne)
    {
        float moy = 0;

        int nbrMoy = 0;
        for (int i = limitteMoy_S1_S2; i < nbrUE + 1; i++)
        {
            if (valeurs[ligne][i + (nbrUE + 2)] != 0)
            {
                nbrMoy += 1;
                moy += valeurs[ligne][i];
            }
        }
        float moyRetour = nbrMoy == 0 ? 0 : moy / nbrMoy;
        return moyRetour;
    }

    /// <summary>
    /// Total answer count over the S1 units, shown as the row's second value.
    /// </summary>
    float sumS1(int ligne)
    {
        float sum = 0;;
        for (int i = 1; i < limitteMoy_S1_S2; i++)
        {
            sum += (valeurs[ligne][i + (nbrUE + 2)]);
        }
        // Calcul Nbr U affiche

        return sum;
    }

    /// <summary>
    /// Same total over the S2 units.
    /// </summary>
    float sumS2(int ligne)
    {
        float sum = 0;
        for (int i = limitteMoy_S1_S2; i < nbrUE + 1; i++)
        {
            sum += (valeurs[ligne][(i + (nbrUE + 2))]);
        }
        // Calcul Nbr U affiche

        return sum;
    }

    // Fonction de tri des colonnes
    public void classementTab(int colonne)
    {
        // A repeat click on the sorted column only reverses it; a new column is sorted ascending
        // and then reversed, so the highest comes first. E.g. clicking the first S1 header twice
        // shows column 1 descending, then ascending.
        if (colonneTri == colonne)
        {
            ReverseTab();
        }
        else
        {
            Sort(valeurs, colonne);
            ReverseTab();
            colonneTri = colonne;
        }
    }

    static void Sort<T>(T[][] data, int col)
    {
        // Whole rows are reordered by column col, so the index in column 0 moves with its data;
        // Array.Sort is not stable, so equal values may change places.
        System.Collections.Generic.Comparer<T> comparer = System.Collections.Generic.Comparer<T>.Default;

        System.Array.Sort<T[]>(data, delegate (T[] x, T[] y)
        {
            return comparer.Compare(x[col], y[col]);
        });
    }

    void ReverseTab()
    {
        // Reverses the row order in place; the row objects pick it up on the next FixedUpdate.
        System.Array.Reverse(valeurs);
    }
    // ****** Visuel tri et Semestre
    public void ColorTri(GameObject cible)
    {
        //Changement visuel du bouton clicker
        if (hold_image_active != null)
        {
            // Only one header is highlighted at a time: the previous one goes back to couleurBase.
            hold_image_active.color = couleurBase;
        }
        Image tempImage = cible.GetComponent<Image>();
        tempImage.color = couleurTri;
        hold_image_active = tempImage;
    }
    public void switchSemestre(string semestre)
    {
        // Any string other than "S1" or "S2" changes nothing.
        if (semestre == "S1")
        {
            valeursS1.SetActive(true);
            titreS1.SetActive(true);
            valeursS2.SetActive(false);
            titreS2.SetActive(false);

            // The scroll views are pointed at the chosen semester's value panel and unit header
            // panel.
            panelValeur.GetComponent<ScrollRect>().content = panelS1.gameObject.GetComponent<RectTransform>();

            panelUE.GetComponent<ScrollRect>().content = panelUE_S1.gameObject.GetComponent<RectTransform>();
            semestreInt = 0;

            //*** prefab
            if (!S1_Prefab)
            {
                // The first S1 call starts one stat request per student and builds both the S1 row
                // and the name row. The name rows serve S2 as well, so S1 must be shown first, as
                // getEtudiant does.
                for (int i = 0; i < etudiants.Length; i++)
                {
                    // The coroutine runs only until it waits on the download, so its reply is
                    // parsed after the rows below exist.
                    StartCoroutine(ToGetStat(etudiants[i], i));
                    CreatePrefabStatPromo(panelS1, statPrefabS1, i);
                    CreatePrefabStatPromo(panelEtudiant, prefabEtudiant, i);
                }
                S1_Prefab = true;
            }

            // ***

            ajustScrollRect(scrollRect);
        }
        else if (semestre == "S2")
        {
            valeursS1.SetActive(false);
            titreS1.SetActive(false);
            valeursS2.SetActive(true);
            titreS2.SetActive(true);

            panelValeur.GetComponent<ScrollRect>().content = panelS2.gameObject.GetComponent<RectTransform>();

            panelUE.GetComponent<ScrollRect>().content = panelUE_S2.gameObject.GetComponent<RectTransform>();
            semestreInt = 1;
            

            //*** prefab
            if (!S2_Prefab)
            {
                // S2 needs only its value rows, since valeurs already holds the units of both
                // semesters.
                for (int i = 0; i < etudiants.Length; i++)
                {
                    CreatePrefabStatPromo(panelS2, statPrefabS2, i);
                }
                S2_Prefab = true;
            }
            // ***

            ajustScrollRect(scrollRect);
        }
    }
    /// <summary>
    /// Runs the same row refresh as FixedUpdate, on demand.
    /// </summary>
    void assignValeurAffiche()
    {
        if (S1_Prefab && semestreInt == 0)
        {
            for (int i = 0; i < stockPrefabPromoS1.Length; i++)
            {
                Candlelight.UI.HyperText[] tempText = stockPrefabEtudiant[i].GetComponentsInChildren<Candlelight.UI.HyperText>();
                tempText[0].text = etudiants[(int)valeurs[i][0]];

                Candlelight.UI.HyperText[] text = stockPrefabPromoS1[i].GetComponentsInChildren<Candlelight.UI.HyperText>();
                text[0].text = (valeurs[i][nbrUE + 1]).ToString();
                text[1].text = (valeurs[i][nbrUE * 2 + 3]).ToString();

                for (int j = 2; j < text.Length; j++)
                {
                    text[j].text = testSiNull((valeurs[i][j - 1]).ToString() + " (" + (valeurs[i][(j - 1) + nbrUE + 2]).ToString() + ")");
                }
            }
        }

        if (S2_Prefab && semestreInt == 1)
        {
            for(int i = 0; i < stockPrefabPromoS2.Length; i++)
            {
                Candlelight.UI.HyperText[] tempText = stockPrefabEtudiant[i].GetComponentsInChildren<Candlelight.UI.HyperText>();
                tempText[0].text = etudiants[(int)valeurs[i][0]];

                Candlelight.UI.HyperText[] text = stockPrefabPromoS2[i].GetComponentsInChildren<Candlelight.UI.HyperText>();
                text[0].text = (valeurs[i][nbrUE + 2]).ToString();
                text[1].text = (valeurs[i][nbrUE * 2 + 4]).ToString();

                for (int j = 2; j < text.Length; j++)
                {
                    text[j].text = testSiNull((valeurs[i][j - 1 + limitteUE_S1_S2]).ToString() + " (" + (valeurs[i][(j - 1 + limitteUE_S1_S2) + nbrUE + 2]).ToString() + ")");
                }
            }
        }
    }
    //*** Fonction permettant de se rendre à la partie de StatPerso concernant l'étudiant choisi
    public void SwitchToStatPerso(int i)
    {
        // i indexes etudiants; gestionStat receives that login with loginExt and reloadBool set,
        // and canvasGestion's previous and current display indices are then set.
        gestionStat.loginToTest = etudiants[i];
        gestionStat.loginExt = true;
        gestionStat.reloadBool = true;
        canvasGestion.fenetre_precedente = 7;
        canvasGestion.indiceAffichage = 6;
    }

    string testSiNull(string text)
    {
        // Only the exact text "0 (0)", an average of 0 with no answers, becomes "-"; a 0 average
        // that has answers stays shown.
        if (text == "0 (0)")
        {
            text = "-";
        }
        return text;
    }

    public void affichPanelPhoto()
    {
        // Each panel is flipped on its own, so they swap only while one is on and the other off.
        panelPhoto.SetActive(!panelPhoto.activeSelf);
        panelEtudiants.SetActive(!panelEtudiants.activeSelf);
    }

    public void CouleurSemestre(int semestre)
    {
        // 1 highlights S1 and 2 highlights S2; any other value leaves both colors as they are.
        if (semestre == 1)
        {
            image_S1.color = couleurSemestre;
            image_S2.color = couleurSemestre_Base;
        }
        else if (semestre == 2)
        {
            image_S1.color = couleurSemestre_Base;
            image_S2.color = couleurSemestre;
        }
    }

    void ajustScrollRect(ScrollRect cible)
    {
        // Scrolls to the top (1) and the left (0).
        cible.verticalNormalizedPosition = 1;
        cible.horizontalNormalizedPosition = 0f;
    }
}
