// Scene quizz (V6 quiz builder): Canvas with CanvasGestionV6, the top bar placed in it, the semester, UE and
// chapter panels, count buttons, criterion buttons, slider, exam/training toggle, validation and loading bar;
// CreatQuestion_Gestion with Gestion_Quad on its object.
using Candlelight.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// Reuses Canvas, Colored, BarreHaute and Styles from Scene_Login2, so colour tags and the top
    /// bar match the login scene.
    /// </summary>
    public static class Scene_quizz
    {
        /// <summary>
        /// Objects are built first and handed to CreatQuestion_Gestion at the end; the count
        /// buttons, criterion buttons, slider, toggle and Valider already call its methods.
        /// </summary>
        public static void Build()
        {
            GameObject canvas = Scene_Login2.Canvas();
            CanvasGestionV6 canvasGestion = canvas.AddComponent<CanvasGestionV6>();
            Scene_Login2.Colored("Fond", canvas, "bleu");
            // Unlike Login2's template, this bar is a live child of the Canvas, and it is the one
            // given to gestion.BarreHaute.
            GameObject barre = Scene_Login2.BarreHaute(canvas);

            // A separate root object, outside the Canvas, that carries the quiz logic and
            // Gestion_Quad.
            GameObject gestionGO = new GameObject("QuizzGestion");
            CreatQuestion_Gestion gestion = gestionGO.AddComponent<CreatQuestion_Gestion>();
            Gestion_Quad quad = gestionGO.AddComponent<Gestion_Quad>();

            GameObject panel = Player.Build.Go("PanelQuizz", canvas);
            Player.Build.Text("Titre", panel, "Nouveau QCM").tag = "textFixe";

            GameObject semestres = Scene_Login2.Colored("PanelSemestres", panel, "vert").gameObject;
            GameObject panelSem = Player.Build.Go("PanelSemestre", semestres);
            // The semester and UE holders get a ToggleGroup for the toggles placed in them; the
            // chapter holder below gets none.
            panelSem.AddComponent<ToggleGroup>();
            GameObject ues = Scene_Login2.Colored("PanelUEs", panel, "vert").gameObject;
            GameObject panelUE = Player.Build.Go("PanelUE", ues);
            panelUE.AddComponent<ToggleGroup>();
            GameObject chapitres = Scene_Login2.Colored("PanelChapitres", panel, "vert_fonce").gameObject;
            Text textChap = Player.Build.Text("TextChapitre", chapitres, "Chapitres:");
            GameObject panelChap = Player.Build.Go("PanelChap", chapitres);
            GameObject loadingChap = Player.Build.Go("LoadingChap", chapitres, false);
            Player.Build.Text("Text", loadingChap, "Chargement...");

            GameObject criteres = Player.Build.Go("PanelCritere", panel);
            // Two criterion buttons, each passing its own key string, chapitre or version, to
            // boutonVersion.
            Critere(criteres, "Chapitre", "Chapitres", "chapitre", gestion);
            Critere(criteres, "Version", "Colles/Concours", "version", gestion);

            GameObject nbreQ = Player.Build.Go("PanelNbreQ", panel);
            foreach (int n in new[] { 5, 10, 15, 20 })
            {
                // Copying the loop value gives each lambda its own number, so the Q15 button calls
                // modif_NbrQ_Quizz(15).
                int nbre = n;
                Player.Build.Button("Q" + n, nbreQ, n + " questions", () => gestion.modif_NbrQ_Quizz(nbre));
            }
            // The slider panel starts hidden while the count buttons show. The labels start at 5
            // and 20, the same numbers passed to the slider.
            GameObject panelSlider = Player.Build.Go("PanelSlider", panel, false);
            Slider slider = Player.Build.Slider("SliderNbrQ", panelSlider, 0, 20, 5);
            slider.onValueChanged.AddListener(gestion.Gestion_slider);
            Text qSelected = Player.Build.Text("QSelected", panelSlider, "5");
            Text qMax = Player.Build.Text("QMax", panelSlider, "20");

            // The toggle has no label. Its two child images stand for the two quiz types, and with
            // Entraînement hidden it first shows Examen.
            Toggle type = Player.Build.Toggle("TypeQuizz", panel, null, false, null, gestion.type_Quizz);
            GameObject examen = Player.Build.Image("ImageExamen", type.gameObject).gameObject;
            Player.Build.Text("Text", examen, "Examen");
            GameObject entrainement = Player.Build.Image("ImageEntrainement", type.gameObject).gameObject;
            Player.Build.Text("Text", entrainement, "Entraînement");
            entrainement.SetActive(false);

            // Colored returns the Image, so the Button shares its object and the orange panel is
            // the clickable area.
            Button valider = Scene_Login2.Colored("Valider", panel, "orange").gameObject.AddComponent<Button>();
            Player.Build.Text("Text", valider.gameObject, "Validation");
            valider.onClick.AddListener(gestion.validation);

            GameObject loadingQ = Player.Build.Go("LoadingQ", panel);
            Scrollbar barreChargement = Player.Build.Go("BarreChargement", loadingQ).AddComponent<Scrollbar>();
            // Scrollbar.size runs from 0 to 1, so 0 starts the bar empty.
            barreChargement.size = 0;
            GameObject erreurQ = Player.Build.Go("ErreurLoadingQ", loadingQ, false);
            Player.Build.Text("Text", erreurQ, "Erreur de chargement des questions");

            Button nouveau = Scene_Login2.Colored("NouveauQuiz", panel, "rouge").gameObject.AddComponent<Button>();
            Player.Build.Text("Text", nouveau.gameObject, "Nouveau QCM");
            nouveau.onClick.AddListener(gestion.new_QCM);

            GameObject demo = Player.Build.Go("DemoPanel", canvas, false);
            Player.Build.Text("Text", demo, "Version démo");
            GameObject demoErreur = Player.Build.Go("DemoErreurSemestre", demo, false);
            Player.Build.Text("Text", demoErreur, "En version démo seul le Semestre 1 est disponible");
            Player.Build.Button("Inscription", demo, "Inscription", gestion.inscription_url);

            // Three toggle templates with no parent and empty labels, handed to gestion together
            // with their holders' RectTransforms.
            GameObject prefabSem = Player.Build.Prefab(Player.Build.Toggle("Semestre", null, "").gameObject);
            GameObject prefabUE = Player.Build.Prefab(Player.Build.Toggle("UE", null, "").gameObject);
            GameObject prefabChap = Player.Build.Prefab(Player.Build.Toggle("Chapitre", null, "").gameObject);

            canvasGestion.tabElement = new[] { panel };

            // Reads the sheet straight from the Login object's preferences, the same instance the
            // login scene built. Without a Login object, both this and the Styles call leave the
            // texts and quad with no sheet.
            GameObject login = GameObject.Find("Login");
            if (login != null) quad.styleSheet = login.GetComponent<preferences>().baseStyle;
            Scene_Login2.Styles(canvas);
            gestion.BarreHaute = barre;
            gestion.prefabSemestre = prefabSem;
            gestion.panelSemestre = panelSem.GetComponent<RectTransform>();
            gestion.prefabUE = prefabUE;
            gestion.panelUE = panelUE.GetComponent<RectTransform>();
            gestion.prefabChap = prefabChap;
            gestion.panelChap = panelChap.GetComponent<RectTransform>();
            gestion.demo_panel = demo;
            gestion.demo_mess_erreurSemestre = demoErreur;
            gestion.text_bouton_chap = textChap;
            gestion.valid = valider;
            gestion.slider_nbr_Q = slider;
            gestion.Q_Selected = qSelected;
            gestion.Q_Max = qMax;
            gestion.panel_bouton_NbreQ = nbreQ;
            gestion.panel_Slider = panelSlider;
            // These targets are given as string names, which the compiler cannot tie to
            // CreatQuestion_Gestion's members.
            Wire.Set(gestion, "gestion_Quad", quad);
            Wire.Set(gestion, "loading_GO", loadingChap);
            Wire.Set(gestion, "image_button_examen", examen);
            Wire.Set(gestion, "image_button_entrainement", entrainement);
            Wire.Set(gestion, "loading_Q", loadingQ);
            Wire.Set(gestion, "Erreur_loading_Q", erreurQ);
        }

        /// <summary>A criterion button: sets the criterion, reloads the chapters, relabels the chapter panel.</summary>
        static void Critere(GameObject parent, string name, string label, string critere, CreatQuestion_Gestion gestion)
        {
            // Button gets the boutonVersion callback with this button's key. switchVersion and
            // text_bouton_Chap are added after it, so one click runs all three.
            Button b = Player.Build.Button(name, parent, label, () => gestion.boutonVersion(critere));
            b.onClick.AddListener(gestion.switchVersion);
            b.onClick.AddListener(gestion.text_bouton_Chap);
        }
    }
}
