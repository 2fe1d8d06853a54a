/*
 * Shows one row of CreatQuestion.tableauQuestions, chosen by indexNumeroQuestion. Update publishes
 * the index to CanvasGestion and redraws only when it changes, so other code moves between
 * questions just by setting the index. Each text goes to a HyperText or a TEXDraw, chosen by the
 * "<LaTex>" marker, and the unused one is turned off. When the question has a texture, the image
 * panel is sized to fit and revealed by animating two spacer heights frame by frame; otherwise the
 * spacers grow back to hide it.
 */
using Candlelight.UI;
using UnityEngine;
using UnityEngine.UI;

public class QuestionGestion : MonoBehaviour
{
    /// <summary>
    /// Slot 0 is the header, 1 the statement, 2 to 6 the answers, 7 the expected answers and 8 the
    /// justification; elementQuestionTexDraw uses the same indices.
    /// </summary>
    public HyperText[] elementQuestion = new HyperText[16];
	public CreatQuestion creatQuestion;
    private CanvasGestion canvasGestion;
    public GestionItem gestionItem;
    public TEXDraw[] elementQuestionTexDraw;
    public Button boutonRetour;
    public RawImage image;
    public int indexNumeroQuestion;
    public int numeroQuestion;
    /// <summary>
    /// Starts at 0 while numeroQuestion is at least 1 for a non-negative index, so the first Update
    /// always draws.
    /// </summary>
    private int hold_numeroQuestion;
    public bool fenetreImage;
    public GameObject panelImage;
    public GameObject spaceHaut;
    public LayoutElement spaceHeigthHaut;
    public GameObject spaceBas;
    public LayoutElement spaceHeigthBas;
    private bool afficheFenetreUpdate;
    private bool closeFenetreUpdate;
    public Vector2 taillePanelDebut = new Vector2(0, 0);
    public Vector2 tailleImage = new Vector2(0, 0);
    public Vector2 taillePanel = new Vector2(0, 0);

    public RectTransform panelRawImage;
    // Use this for initialization
    void Start()
    {
        canvasGestion = GameObject.Find("Canvas").GetComponent<CanvasGestion>();
        spaceHeigthHaut.flexibleHeight = 0;
        spaceHeigthBas.flexibleHeight = 0;
        fenetreImage = true;
        // The starting panel size is the bounding box for every later resize, so sizing does not
        // shrink step by step from earlier results.
        taillePanelDebut = panelRawImage.sizeDelta;
    }

    // Update is called once per frame
    void Update()
    {
        numeroQuestion = indexNumeroQuestion + 1;
        canvasGestion.indexCurentQuestion = indexNumeroQuestion;
        if (numeroQuestion != hold_numeroQuestion)
        {
            afficheQuestion();
            hold_numeroQuestion = numeroQuestion;
        }
        // afficheQuestion sets one of these two flags and clears the other; each animation clears
        // its own flag when it ends.
        if (afficheFenetreUpdate)
        {
            aggrandissementFenetre();
        }
        if (closeFenetreUpdate)
        {
            reductionFenetre();
        }

    }

    public void afficheQuestion()
    {
        // tableauTexture2D shares its indices with the question rows, and a null entry means the
        // question has no image.
        if (creatQuestion.tableauTexture2D[indexNumeroQuestion] != null)
        {
            Texture2D textureCurrent = creatQuestion.tableauTexture2D[indexNumeroQuestion];

            
            panelRawImage.sizeDelta = resizeImageInPanel(taillePanelDebut, panelRawImage, textureCurrent);

            taillePanel = panelRawImage.sizeDelta;

            tailleImage.x = textureCurrent.width ;
            tailleImage.y = textureCurrent.height ;

            
           image.texture = textureCurrent;
            afficheFenetreUpdate = true;
            closeFenetreUpdate = false;

        }
        else
        {
            closeFenetreUpdate = true;
            afficheFenetreUpdate = false;
        }

		elementQuestion [0].text = "Question n°: " + numeroQuestion + " (Id = " + creatQuestion.tableauQuestions[indexNumeroQuestion, 0] + ")";

        if (creatQuestion.tableauQuestions[indexNumeroQuestion, 3].Contains("<LaTex>"))
        {
            elementQuestion[1].gameObject.SetActive(false);
            elementQuestionTexDraw[1].gameObject.SetActive(true);
            elementQuestionTexDraw[1].text = replaceForTexDraw(creatQuestion.tableauQuestions[indexNumeroQuestion, 3]);
        }
        else
        {
            elementQuestion[1].gameObject.SetActive(true);
            elementQuestionTexDraw[1].gameObject.SetActive(false);
            elementQuestion[1].text = replaceForHypertext(creatQuestion.tableauQuestions[indexNumeroQuestion, 3]);
        }

        // Answer slot i (2 to 6) reads column i+3 (5 to 9) and toggle i-2 (0 to 4). The first two
        // answers are always shown; the later three are hidden when their column is empty.
        for (int i = 2; i < 7; i++)
        {
            if (i > 3)
            {
                if (creatQuestion.tableauQuestions[indexNumeroQuestion, i + 3] == string.Empty)
                {
                    gestionItem.toggle[i - 2].gameObject.SetActive(false);
                }
                else
                {
                    gestionItem.toggle[i - 2].gameObject.SetActive(true);
                    if (creatQuestion.tableauQuestions[indexNumeroQuestion, i + 3].Contains("<LaTex>"))
                    {
                        elementQuestion[i].gameObject.SetActive(false);
                        elementQuestionTexDraw[i].gameObject.SetActive(true);
                        elementQuestionTexDraw[i].text = replaceForTexDraw(creatQuestion.tableauQuestions[indexNumeroQuestion, i + 3]);
                    }
                    else
                    {
                        elementQuestion[i].gameObject.SetActive(true);
                        elementQuestionTexDraw[i].gameObject.SetActive(false);
                        elementQuestion[i].text = replaceForHypertext(creatQuestion.tableauQuestions[indexNumeroQuestion, i + 3]);
                    }
                }
            }
            else
            {
                gestionItem.toggle[i - 2].gameObject.SetActive(true);
                if (creatQuestion.tableauQuestions[indexNumeroQuestion, i + 3].Contains("<LaTex>"))
                {
                    elementQuestion[i].gameObject.SetActive(false);
                    elementQuestionTexDraw[i].gameObject.SetActive(true);
                    elementQuestionTexDraw[i].text = replaceForTexDraw(creatQuestion.tableauQuestions[indexNumeroQuestion, i + 3]);
                }
                else
                {
                    elementQuestion[i].gameObject.SetActive(true);
                    elementQuestionTexDraw[i].gameObject.SetActive(false);
                    elementQuestion[i].text = replaceForHypertext(creatQuestion.tableauQuestions[indexNumeroQuestion, i + 3]);
                }
            }

        }

        elementQuestion[7].text = "Réponse(s) vraie(s): " + creatQuestion.tableauQuestions[indexNumeroQuestion, 10];

        if (creatQuestion.tableauQuestions[indexNumeroQuestion, 11].Contains("<LaTex>"))
        {
            elementQuestion[8].gameObject.SetActive(false);
            elementQuestionTexDraw[8].gameObject.SetActive(true);

            // An "@@" marker means the justification spans several lines, so the header goes on
            // its own line.
            if (creatQuestion.tableauQuestions[indexNumeroQuestion, 11].Contains("@@"))
            {
                elementQuestionTexDraw[8].text = "Justifications: \r\n \t" + replaceForTexDraw(creatQuestion.tableauQuestions[indexNumeroQuestion, 11]);
            }
            else
            {
                elementQuestionTexDraw[8].text = "Justifications: \t" + replaceForTexDraw(creatQuestion.tableauQuestions[indexNumeroQuestion, 11]);
            }
        }
        else
        {
            elementQuestion[8].gameObject.SetActive(true);
            elementQuestionTexDraw[8].gameObject.SetActive(false);
            if (creatQuestion.tableauQuestions[indexNumeroQuestion, 11].Contains("@@"))
            {
                elementQuestion[8].text = "Justifications: \r\n \t" + replaceForHypertext(creatQuestion.tableauQuestions[indexNumeroQuestion, 11]);
            }
            else
            {
                elementQuestion[8].text = "Justifications: \t" + replaceForHypertext(creatQuestion.tableauQuestions[indexNumeroQuestion, 11]);
            }
        }

        // The back button is disabled on the first question.
        if (indexNumeroQuestion == 0)
        {
            boutonRetour.interactable = false;
        }
        else
        {
            boutonRetour.interactable = true;
        }

    }



    public void zoomBySlider(float sliderZoom)
    {
        image.transform.localScale = new Vector3(sliderZoom, sliderZoom, 0);
    }

    /// <summary>
    /// Each frame this hides the image panel and grows both spacers by 0.015 until they reach 0.2.
    /// Starting from 0 that takes 14 steps (0.015 × 13 = 0.195 is still below 0.2), and then the
    /// close flag is cleared.
    /// </summary>
    private void reductionFenetre()
    {
        panelImage.SetActive(false);
        spaceHaut.SetActive(true);
        spaceBas.SetActive(true);

        if (spaceHeigthHaut.flexibleHeight < 0.2f)
        {
            spaceHeigthHaut.flexibleHeight += 0.015f;
            spaceHeigthBas.flexibleHeight += 0.015f;
        }
        else
        {
            fenetreImage = false;
            closeFenetreUpdate = false;
        }
    }

    /// <summary>
    /// The spacers shrink by 0.015 per frame until they are no longer positive, then they are
    /// hidden and the open flag is cleared.
    /// </summary>
    private void aggrandissementFenetre()
    {
        panelImage.SetActive(true);
        if (spaceHeigthHaut.flexibleHeight > 0)
        {
            spaceHeigthHaut.flexibleHeight -= 0.015f;
            spaceHeigthBas.flexibleHeight -= 0.015f;
        }
        else
        {
            spaceHaut.SetActive(false);
            spaceBas.SetActive(false);
            fenetreImage = true;
            afficheFenetreUpdate = false;
        }
    }

    /// <summary>
    /// Requests this question again through CreatQuestion.getQCM, using the current UE table entry
    /// and the id in column 0; int.Parse throws if that id is not numeric.
    /// </summary>
    public void reloadQuestion()
    {
        StartCoroutine(creatQuestion.getQCM(creatQuestion.table[creatQuestion.indexUe], int.Parse(creatQuestion.tableauQuestions[indexNumeroQuestion, 0]), indexNumeroQuestion, true));
    }

    /// <summary>
    /// An image that fits keeps its own size. If it is taller relative to the panel, the height is
    /// held and the width scaled: a 200×600 image in a 400×300 panel gives 100×300. Otherwise the
    /// width is held: 800×200 gives 400×100. The result is written into panel.sizeDelta and also
    /// returned.
    /// </summary>
    public Vector2 resizeImageInPanel(Vector2 taillePanelInitial, RectTransform panel, Texture2D texture)
    {
        Vector2 tailleImageBis = taillePanelInitial;

        if (texture.width <= taillePanelInitial.x && texture.height <= taillePanelInitial.y)
        {
            tailleImageBis.x = texture.width;
            tailleImageBis.y = texture.height;
        }
        else if (texture.height * taillePanelInitial.x > texture.width * taillePanelInitial.y)
        {
            if (texture.height >= taillePanelInitial.y)
            {
                tailleImageBis.x = texture.width * (tailleImageBis.y / (float)texture.height);
            }
        }
        else if (texture.width <= taillePanelInitial.x && texture.height >= taillePanelInitial.y)
        {
            tailleImageBis.x = texture.width * (tailleImageBis.y / (float)texture.height);
        }
        else
        {
            tailleImageBis.y = texture.height * (tailleImageBis.x / (float)texture.width);
        }
        panel.sizeDelta = tailleImageBis;
        return panel.sizeDelta;
    }



    /// <summary>
    /// Turns "@@" into line breaks, removes the "&lt;LaTex&gt;" marker and rewrites the listed
    /// lowercase accented letters as TEXDraw accent commands, so "é" becomes "{e\acute}". All other
    /// characters pass through unchanged.
    /// </summary>
    public static string replaceForTexDraw(string text)
    {
        text = text.Replace("@@", "\r\n");
        text = text.Replace("<LaTex>", string.Empty);
        text = text.Replace("é", "{e\\acute}");
        text = text.Replace("è", "{e\\grave}");
        text = text.Replace("à", "{a\\grave}");
        text = text.Replace("ù", "{u\\grave}");
        text = text.Replace("ê", "{e\\hat}");
        text = text.Replace("â", "{a\\hat}");
        text = text.Replace("û", "{u\\hat}");
        text = text.Replace("ô", "{o\\hat}");
        return text;
    }

    /// <summary>
    /// Only the "@@" line-break marker is converted; HyperText gets the rest unchanged.
    /// </summary>
    public static string replaceForHypertext(string text)
    {
        text = text.Replace("@@", "\r\n");

        return text;
    }
}
