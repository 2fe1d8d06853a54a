// The V4 app's one scene "Login": LoginV4, the Canvas whose CanvasGestion switches its 25 screens, and
// "Question" (quiz building, results, timer). Screens and fields as the V4 scripts look them up.
using Candlelight.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UI = Player.Build;

namespace Player.Scenes
{
    public static class Scene_Login
    {
        public static void Build()
        {
            // Prefabs runs first because the panels, wiring and the final style pass below use the
            // prefab fields and the shared style sheet it fills.
            Prefabs();
            GameObject login = G("Login", null);
            LoginV4 lv = C<LoginV4>(login);
            GameObject question = G("Question", null);
            CreatQuestion cq = C<CreatQuestion>(question);
            Resultats res = C<Resultats>(question);
            Timer timer = C<Timer>(question);
            cq.enabled = false;
            res.enabled = false;

            GameObject canvas = G("Canvas", null);
            CanvasGestion cg = C<CanvasGestion>(canvas);
            GestionMobile gm = C<GestionMobile>(canvas);
            GestionText gt = C<GestionText>(canvas);
            // E is indexed by screen number and is handed whole to CanvasGestion as
            // elementAffichage. Each object must stay at its index. The null slots 7-10 and 20-23
            // are filled by the two QuestionScreen calls.
            GameObject[] E = new GameObject[25];
            string[] names = { "Attente", "BarreHaute", "EcranLogin", "Semestres", "Creation", "QuestionH", "EcranResultats", null, null, null, null,
                "Statistiques", "StatsPromo", "OngletsStats", "StatsParPromo", "EcranModification", "EcranRecherche", "PanelOptions", "PanelMessage", "QuestionV",
                null, null, null, null, "EcranFilieres" };
            // Every named screen is created inactive.
            for (int i = 0; i < 25; i++) if (names[i] != null) E[i] = G(names[i], canvas, false);

            // 0 wait, 1 top bar, 2 login
            Image attente = UI.Image("ImageAttente", E[0]);
            // The tag textFixe marks this as a fixed text. UI.Styles skips HyperTexts that carry
            // the same tag.
            Fixe(UI.Text("TexteAttente", E[0], "Chargement..."));
            B("Options", E[1], "Options", cg.options);
            // This HyperText on the top bar is later given to Timer as timeText.
            HyperText timeText = HT("TimerTexte", E[1]);
            Fixe(UI.Text("TitreLogin", E[2], "QCM"));
            InputField ident = UI.Input("Identifiant", E[2]);
            InputField mdp = UI.Input("MotDePasse", E[2]);
            B("Connexion", E[2], "Connexion", lv.startTestLogin);
            // Starts hidden. It is passed to LoginV4 as "incorect".
            GameObject incorrect = G("Incorrect", E[2], false);
            UI.Text("MessageIncorrect", incorrect, "Identifiant ou mot de passe incorrect");

            // 3 semesters and UE panels, 4 chapters, question count, timer, validate
            GameObject onglets = G("OngletsSemestres", E[3]);
            ToggleGroup ongletsGroup = C<ToggleGroup>(onglets);
            // One UE panel per semester. Only PanelUES1 is active at first, matching the S1 toggle
            // being on.
            AddUE ue1 = UePanel("PanelUES1", E[3], true, cg, cq), ue2 = UePanel("PanelUES2", E[3], false, cg, cq);
            GameObject chapitres = G("Chapitres", E[4]);
            AddChap addChap = C<AddChap>(chapitres);
            Set(addChap, "creatQuestion", cq, "b", chapitrePrefab, "panel", G("ListeChapitres", chapitres).transform);
            // index goes to chapBAseSemestre as given (0 or 2). Semestre maps it to 0 or 1 for
            // ToggleAcive, so S2's 2 becomes 1.
            Semestre("S1", onglets, ongletsGroup, true, 0, ue1, addChap, cq);
            Semestre("S2", onglets, ongletsGroup, false, 2, ue2, addChap, cq);
            B("ToutCocher", E[4], "Tout cocher", addChap.ToggleToTrue);
            B("ToutDecocher", E[4], "Tout décocher", addChap.ToggleToFalse);
            GameObject nbr = G("NombreQuestions", E[4]);
            ToggleGroup nbrGroup = C<ToggleGroup>(nbr);
            // Q5 starts on. Each lambda captures its own n from foreach, and the toggle state is
            // ignored. A change from Q5 to Q10 therefore fires both toggles' listeners, calling
            // whatNbrQ(5) and whatNbrQ(10).
            foreach (int n in new[] { 5, 10, 15, 20 }) UI.Toggle("Q" + n, nbr, n + " questions", n == 5, nbrGroup, on => cq.whatNbrQ(n));
            // The label is null, so the button gets no child "Text". The HyperText TexteTimer
            // below serves as its label.
            Button boutonTimer = UI.Button("BoutonTimer", E[4], null, timer.switchTimer);
            HT("TexteTimer", boutonTimer.gameObject, "Timer inactif");
            GameObject temps = G("TempsParQuestion", E[4]);
            ToggleGroup tempsGroup = C<ToggleGroup>(temps);
            string[] tempsLabels = { "1 min 30 par question", "1 min par question", "45 s par question" };
            // k copies i because every closure would share the for variable. Without the copy,
            // each toggle would call assignIntOptionTime(4), the value i has after the loop.
            for (int i = 1; i <= 3; i++) { int k = i; UI.Toggle("Temps" + k, temps, tempsLabels[k - 1], k == 1, tempsGroup, on => timer.assignIntOptionTime(k)); }
            // The listeners run in the order given: buttonGetID, then startTimer, then
            // affichageParBouton(0).
            Button valider = B("Valider", E[4], "Valider", cq.buttonGetID, timer.startTimer, () => cg.affichageParBouton(0));
            valider.GetComponent<Image>().color = new Color(0.24f, 0.67f, 0.6f, 1);
            // ValidQCM sits on the Valider button and gets the button's own Image as imageFond.
            Set(C<ValidQCM>(valider.gameObject), "imageFond", valider.GetComponent<Image>());

            // 5 and 19: the two question layouts with their parts 7-10 and 20-23
            QuestionGestion qgH, qgV;
            GestionItem giH, giV;
            // QuestionH (E[5]) gives qgH and giH and fills slots 7-10. QuestionV (E[19]) gives qgV
            // and giV and fills 20-23.
            QuestionScreen(E[5], cg, cq, res, timer, out qgH, out giH, out E[7], out E[8], out E[9], out E[10]);
            QuestionScreen(E[19], cg, cq, res, timer, out qgV, out giV, out E[20], out E[21], out E[22], out E[23]);

            // 6 results
            GestionResultat gr = C<GestionResultat>(E[6]);
            // The results screen is wired only to the horizontal layout's qgH and giH.
            Set(gr, "creatQuestion", cq, "canvasGestion", cg, "questionGestion", qgH, "gestionItem", giH, "resultats", res,
                "scoreBrut", HT("NoteBrute", E[6]), "scoreSur20", HT("NoteSur20", E[6]), "buttonPrefab", resultatPrefab, "panel", G("ListeResultats", E[6]).transform);

            // 11 and 13 personal stats
            GestionStat gs = C<GestionStat>(E[11]);
            GameObject mesStats = HT("MesStatistiques", E[11], "Mes statistiques").gameObject;
            Button retourPromo = B("RetourPromo", E[11], "Retour", gs.retourTo);
            // RetourPromo starts hidden. It and MesStatistiques go together to GestionStat as
            // switchAffichageBouton.
            retourPromo.gameObject.SetActive(false);
            GameObject panS1 = G("PanelS1", E[11]), panS2 = G("PanelS2", E[11], false);
            // These are declared before the tabs because the tab lambdas read them. The lambdas
            // run only on a click, after Fond has assigned both below.
            GameObject fondS1 = null, fondS2 = null;
            // Clicking S1 switches GestionStat to S1, then shows S1's highlight and hides S2's.
            // S2's tab does the mirror image.
            HyperText s1UI = Onglet("StatS1", E[13], () => gs.switchSemestre("S1"), () => fondS1.SetActive(true), () => fondS2.SetActive(false));
            HyperText s2UI = Onglet("StatS2", E[13], () => gs.switchSemestre("S2"), () => fondS2.SetActive(true), () => fondS1.SetActive(false));
            // Each highlight is parented to the tab button, which is the label's parent. Only S1's
            // highlight is visible at the start.
            fondS1 = Fond("FondS1", s1UI, true);
            fondS2 = Fond("FondS2", s2UI, false);
            Set(gs, "switchAffichageBouton", new[] { mesStats, retourPromo.gameObject }, "panelSat", E[11], "statPrefab", statPrefab,
                "panelS1", G("ContenuS1", panS1).transform, "panelS2", G("ContenuS2", panS2).transform, "panel_S1", panS1, "panel_S2", panS2,
                "S1UI", s1UI, "S2UI", s2UI, "moyenne", HT("MoyenneSemestre", E[11]), "nombreQuestion", HT("TotalQuestions", E[11]),
                "imageFondS1", fondS1, "imageFondS2", fondS2);
            B("RechargerStats", E[11], "Recharger", gs.reloadByBouton);
            B("FermerStats", E[11], "Retour", cg.returnTo);

            // 12 class stats
            GestionStatPromo gp = C<GestionStatPromo>(E[12]);
            GameObject ongletsPromo = G("OngletsPromo", E[12]);
            HyperText p1 = Onglet("PromoS1", ongletsPromo, () => gp.switchSemestre("S1"), () => gp.CouleurSemestre(1));
            HyperText p2 = Onglet("PromoS2", ongletsPromo, () => gp.switchSemestre("S2"), () => gp.CouleurSemestre(2));
            B("FermerPromo", E[12], "Retour", cg.returnTo);
            GameObject panelPhoto = G("PanelPhoto", E[12]);
            GameObject etudiants = G("PanelEtudiants", E[12], false);
            B("MasquerPhotos", panelPhoto, "Tableau", gp.affichPanelPhoto);
            B("Photos", etudiants, "Photos", gp.affichPanelPhoto);
            GameObject tableau = G("TableauPromo", E[12]);
            GameObject enTetes = G("EnTetes", tableau);
            GameObject titreS1 = G("TitreS1", enTetes), titreS2 = G("TitreS2", enTetes);
            GameObject liste = G("ListeEtudiants", tableau);
            GameObject valeurs = G("Valeurs", tableau);
            GameObject valeursS1 = G("ValeursS1", valeurs), valeursS2 = G("ValeursS2", valeurs);
            // This ScrollRect on the header row is not passed anywhere. The one on valeurs is the
            // one given to GestionStatPromo.
            C<ScrollRect>(enTetes);
            // The tab Images come from each label's parent, the Button that Onglet created with
            // its Image. Both semesters share enTetePrefab and lignePromoPrefab.
            Set(gp, "gestionStat", gs, "panelBoutonSemestre", ongletsPromo, "image_S1", p1.transform.parent.GetComponent<Image>(), "image_S2", p2.transform.parent.GetComponent<Image>(),
                "panelUE_S1", G("EnTetesS1", titreS1).transform, "panelUE_S2", G("EnTetesS2", titreS2).transform, "prefabUE_S1", enTetePrefab, "prefabUE_S2", enTetePrefab,
                "panelEtudiant", liste.transform, "prefabEtudiant", etudiantPrefab, "prefab_Element_Etudiant", valeurUEPrefab,
                "panelS1", G("LignesS1", valeursS1).transform, "panelS2", G("LignesS2", valeursS2).transform, "statPrefabS1", lignePromoPrefab, "statPrefabS2", lignePromoPrefab,
                "valeursS1", valeursS1, "valeursS2", valeursS2, "titreS1", titreS1, "titreS2", titreS2, "scrollRect", C<ScrollRect>(valeurs),
                "panelValeur", valeurs, "panelUE", enTetes, "panelPhoto", panelPhoto,
                "photo", G("GrillePhotos", panelPhoto).transform, "prefab_Photo", photoPrefab, "panelEtudiants", etudiants);

            // 15 edit
            GestionModif gmo = C<GestionModif>(E[15]);
            GameObject choix = G("ChoixQuestion", E[15]);
            HT("InfoModif", choix);
            InputField idModif = UI.Input("IdModif", choix);
            // The listener ignores the typed text; idToModif is called after each end of editing.
            idModif.onEndEdit.AddListener(s => gmo.idToModif());
            HT("LabelTable", choix, "Table");
            UI.Input("TableModif", choix);
            B("TablePrecedente", choix, "<", gmo.downIndexTable);
            B("TableSuivante", choix, ">", gmo.upIndexTable);
            B("Charger", choix, "Charger", gmo.getQuestionToModif);
            B("NouvelleQuestion", choix, "Nouvelle question", gmo.newQuestion);
            HT("RetourPhp", choix);
            Button retourModif = B("RetourModif", choix, "Retour", gmo.retourTo);
            GameObject champs = G("Champs", E[15]);
            // There are 16 columns, and each gets a row with a name, an input field and, except
            // for id, an Envoyer button.
            string[] colonnes = { "id", "ue", "chapitre", "question", "image", "itemA", "itemB", "itemC", "itemD", "itemE", "reponse", "justification", "auteur", "annee", "statut", "version" };
            for (int i = 0; i < colonnes.Length; i++)
            {
                GameObject ligne = G("Ligne_" + colonnes[i], champs);
                HT("Nom_" + colonnes[i], ligne);
                UI.Input("Champ_" + colonnes[i], ligne);
                if (i > 0) UI.Button("Modif_" + colonnes[i], ligne, "Envoyer");
            }
            // The image editor starts hidden, with a 400×300 frame for the RawImage.
            GameObject imageModif = G("ImageModif", E[15], false);
            GameObject cadreModif = G("CadreImageModif", imageModif);
            ((RectTransform)cadreModif.transform).sizeDelta = new Vector2(400, 300);
            // The zoom slider runs from 1 to 3 and starts at 1.
            Set(gmo, "creatQuestion", cq, "questionGestion", qgH, "choix", choix, "gestionModif", champs, "RetourRecherche", retourModif.gameObject,
                "pannelImage", imageModif, "panelRawImage", cadreModif.transform, "image", UI.RawImage("ImageEnonceModif", cadreModif),
                "sliderZoom", UI.Slider("ZoomModif", imageModif, 1, 3, 1));

            // 16 search
            GestionRecherche gre = C<GestionRecherche>(E[16]);
            GameObject choixR = G("ChoixRecherche", E[16]);
            // Only the type dropdown gets a change listener. The table dropdown is only passed as
            // criterTable.
            Dropdown table = Drop("TableRecherche", choixR), type = Drop("TypeRecherche", choixR);
            type.onValueChanged.AddListener(gre.critereType);
            Set(gre, "creatQuestion", cq, "gestionModif", gmo, "choixPanel", choixR, "criterTable", table, "criterType", type,
                "critere_Prefab", criterePrefab, "panel_critere", G("Criteres", choixR).transform, "nombreQuestion", UI.Text("NombreResultats", choixR),
                "NbreQSelected", UI.Text("QuestionsSelectionnees", choixR), "question_Prefab", lignePrefab, "panel_question", G("ResultatsRecherche", E[16]).transform);
            B("AjouterCritere", choixR, "+ critère", gre.creat_NewCritere_ByButton);
            B("Rechercher", choixR, "Rechercher", gre.getQuestion_ByButton);
            B("NouvelleRecherche", choixR, "Nouvelle recherche", gre.newRecherche);
            B("FermerRecherche", choixR, "Retour", cg.returnTo);

            // 17 options, 18 message
            GestionOption go = C<GestionOption>(E[17]);
            // Each button's calls run in the listed order. The array is passed to GestionOption as
            // boutonTab in this order.
            Button[] bt = {
                B("NouveauQCM", E[17], "Nouveau QCM", go.newQCM), B("PlusGrand", E[17], "A+", gt.FonSizeUP), B("PlusPetit", E[17], "A-", gt.FonSizeDown),
                B("Signaler", E[17], "Signaler un problème", cg.messageErreur), B("MesStats", E[17], "Statistiques", go.returnToStatPerso, () => cg.affichageParBouton(6)),
                B("StatsPromotion", E[17], "Statistiques promo", () => cg.affichageParBouton(7)), B("ModifierQuestion", E[17], "Modifier", go.switchTo_Modif),
                B("RechercherQuestions", E[17], "Rechercher", () => cg.affichageParBouton(10)), B("Deconnexion", E[17], "Déconnexion", go.deconexion),
                B("ChangerFiliere", E[17], "Changer de filière", go.boolFiliere, () => cg.affichageParBouton(11)) };
            // boutonTab receives the buttons' GameObjects, not the Button components.
            Set(go, "gestionModif", gmo, "questionGestion", qgH, "creatQuestion", cq, "gestionStat", gs, "panelOption", E[17],
                "boutonTab", System.Array.ConvertAll(bt, b => b.gameObject));
            Message msg = C<Message>(E[18]);
            // Probleme starts visible and Confirmation hidden. Both go to Message as its panel
            // array.
            GameObject probleme = G("Probleme", E[18]), confirmation = G("Confirmation", E[18], false);
            InputField texteMessage = UI.Input("TexteMessage", probleme);
            B("Envoyer", probleme, "Envoyer", msg.prepareMessage);
            B("FermerMessage", probleme, "Fermer", cg.messageErreur);
            UI.Text("MessageEnvoye", confirmation, "Message envoyé");
            B("FermerConfirmation", confirmation, "Fermer", cg.messageErreur);
            Set(msg, "creatQuestion", cq, "questionAffiche", E[5], "questionAfficheHorizontal", E[19], "canvasGestion", cg,
                "panel", new[] { probleme, confirmation }, "inputField", texteMessage);

            // 24 filières
            GestionFiliere gf = C<GestionFiliere>(E[24]);
            Set(gf, "panel_Filiere", G("ListeFilieres", E[24]).transform, "prefabFiliere", filierePrefab);

            // The TestGetQ panel hangs directly under the Canvas, outside E, and is always active.
            GameObject test = G("TestGetQ", canvas);
            TEstGetQ tq = C<TEstGetQ>(test);
            B("AfficheQCM", test, "Afficher la question chargée", tq.afficheQCM);
            Set(tq, "creatQuestion", cq, "text", UI.Text("TexteQCM", test), "rawImage", UI.RawImage("ImageQCM", test));

            // LoginV4 receives the identifier field's child Text as loginText but the password
            // InputField itself as mdpText.
            Set(lv, "gestionFiliere", gf, "canvasGestion", cg, "elementLogin", E[2], "panelAttente", E[0], "incorect", incorrect, "gestionOption", go,
                "loginText", ident.textComponent, "mdpText", mdp);
            // styles is the sheet that Prefabs built, so CreatQuestion gets the same sheet that
            // the style pass applies below.
            Set(cq, "canvasGestion", cg, "questionGestion", qgH, "questionGestionHorizontale", qgV, "buttonValidation", valider, "styleSheet", styles);
            Set(res, "questionGestion", qgH);
            Set(timer, "creatQuestion", cq, "boutonTimer", boutonTimer.gameObject, "timeText", timeText);
            // CanvasGestion gets the full 25-slot array, including the question parts filled by
            // QuestionScreen.
            Set(cg, "resultat", res, "creatQuestion", cq, "questionGestion", qgH, "gestionStat", gs, "message", msg, "questionGestionVertical", qgV,
                "elementAffichage", E, "gestionItem", giH, "gestionItemVertical", giV, "imageattenteRect", attente.transform);
            Set(gm, "questionAffiche", E[5], "questionAfficheHorizontal", E[19]);
            GameObject[] prefabs = { uePrefab, chapitrePrefab, resultatPrefab, statPrefab, enTetePrefab,
                etudiantPrefab, valeurUEPrefab, lignePromoPrefab, photoPrefab, criterePrefab, lignePrefab, filierePrefab };
            // GestionText receives all twelve prefabs along with the base style sheet.
            Set(gt, "canvas", canvas, "baseStyle", styles, "prefab_tab", prefabs);
            // GetComponentsInChildren(true) also reaches the screens that were created inactive,
            // so their HyperTexts get the sheet too.
            UI.Styles(styles, canvas);
            // Prefab roots are passed separately because they are not under the Canvas.
            UI.Styles(styles, prefabs);
        }

        // ---- assets: built once per engine session (kept through scene loads like the engine's assets) ----
        static GameObject uePrefab, chapitrePrefab, resultatPrefab, statPrefab, enTetePrefab, etudiantPrefab, valeurUEPrefab,
            lignePromoPrefab, photoPrefab, criterePrefab, lignePrefab, filierePrefab;
        /// <summary>
        /// Shared style sheet, created together with the prefabs and kept with them.
        /// </summary>
        static HyperTextStyles styles;

        static void Prefabs()
        {
            // uePrefab is assigned right after styles. If it is already set, the prefabs and sheet
            // from an earlier Build are reused rather than rebuilt.
            if (uePrefab != null) return;
            styles = new HyperTextStyles();

            // P creates a parentless object and passes it through Host.Prefab so it is marked as
            // an asset.
            uePrefab = P("UE");
            uePrefab.AddComponent<Image>();
            Toggle ueToggle = uePrefab.AddComponent<Toggle>();
            ClickUE click = C<ClickUE>(uePrefab);
            UI.Text("Label", uePrefab);
            Image coche = UI.Image("Coche", uePrefab);
            coche.color = new Color(0.24f, 0.67f, 0.6f, 1);
            // The check mark starts hidden.
            coche.enabled = false;
            // The toggle state is ignored; any change, on or off, calls OnClickUE.
            ueToggle.onValueChanged.AddListener(on => click.OnClickUE());

            chapitrePrefab = P("Chapitre");
            Toggle chapToggle = chapitrePrefab.AddComponent<Toggle>();
            IdToggle idToggle = C<IdToggle>(chapitrePrefab);
            chapToggle.onValueChanged.AddListener(on => idToggle.chapitreSelected());
            GameObject label = HT("Label", chapitrePrefab).gameObject;
            ToggleHypertext th = C<ToggleHypertext>(label);
            // The toggle is assigned directly, not through Set. Clicking the label's Button then
            // flips the chapter toggle via switchToggle.
            th.toggle = chapToggle;
            label.AddComponent<Button>().onClick.AddListener(th.switchToggle);

            resultatPrefab = P("ResultatQ");
            resultatPrefab.AddComponent<Image>();
            resultatPrefab.AddComponent<Button>();
            HT("Texte", resultatPrefab);
            UI.Image("Cadre", resultatPrefab);
            // The Score HyperText is a child of the Pastille image, not of the prefab root.
            HT("Score", UI.Image("Pastille", resultatPrefab).gameObject);

            statPrefab = P("StatUE");
            statPrefab.AddComponent<Image>();
            C<LayoutElement>(statPrefab);
            C<LayoutElement>(HT("Nom", statPrefab).gameObject);
            HT("Moyenne", statPrefab);
            HT("Nombre", statPrefab);
            Image jauge = UI.Image("Jauge", statPrefab);
            C<LayoutElement>(jauge.gameObject);
            C<LayoutElement>(UI.Image("Plein", jauge.gameObject).gameObject);
            // Vide is a plain object with only a LayoutElement, with no Image.
            C<LayoutElement>(G("Vide", jauge.gameObject));

            enTetePrefab = P("EnTeteUE");
            enTetePrefab.AddComponent<Image>();
            enTetePrefab.AddComponent<Button>();
            HT("Texte", enTetePrefab);

            etudiantPrefab = P("LigneEtudiant");
            HT("Nom", etudiantPrefab);
            UI.Button("VoirStats", etudiantPrefab, "Voir");

            valeurUEPrefab = P("ValeurUE");
            // The HyperText sits on the prefab root itself, with no child object.
            C<HyperText>(valeurUEPrefab);

            lignePromoPrefab = P("LignePromo");
            HT("Moyenne", lignePromoPrefab);
            HT("Nombre", lignePromoPrefab);

            photoPrefab = P("Photo");
            photoPrefab.AddComponent<Image>();
            photoPrefab.AddComponent<Button>();
            UI.Image("ImagePhoto", photoPrefab);
            UI.Text("Nom", photoPrefab);

            criterePrefab = P("Critere");
            Drop("ChampCritere", criterePrefab);
            UI.Input("TexteCritere", criterePrefab);
            UI.Button("Supprimer", criterePrefab, "x");

            lignePrefab = P("LigneQuestion");
            lignePrefab.AddComponent<Image>();
            lignePrefab.AddComponent<Button>();
            // There are 17 text columns: the edit screen's 16 plus "type".
            foreach (string c in new[] { "id", "ue", "chapitre", "question", "image", "itemA", "itemB", "itemC", "itemD", "itemE", "reponse", "justification", "auteur", "annee", "statut", "version", "type" })
                UI.Text(c, lignePrefab);
            UI.Toggle("Choisir", lignePrefab);
            UI.Button("Modifier", lignePrefab, "Modifier");

            filierePrefab = P("Filiere");
            filierePrefab.AddComponent<Image>();
            filierePrefab.AddComponent<Button>();
            UI.Text("Text", filierePrefab);
        }

        // ---- parts ----
        static void QuestionScreen(GameObject root, CanvasGestion cg, CreatQuestion cq, Resultats res, Timer timer, out QuestionGestion qg, out GestionItem gi,
            out GameObject reponses, out GameObject justification, out GameObject navigation, out GameObject correction)
        {
            // ht slots: 0 title, 1 statement, 2-6 items A-E, 7 expected answers, 8 justification.
            // td fills only 1, 2-6 and 8, leaving td[0] and td[7] null.
            qg = C<QuestionGestion>(root);
            gi = C<GestionItem>(root);
            HyperText[] ht = new HyperText[9];
            TEXDraw[] td = new TEXDraw[9];
            ht[0] = HT("Titre", root);
            ht[1] = HT("Enonce", root);
            // TD creates its object inactive, so the TeX variants start hidden next to their
            // HyperTexts.
            td[1] = TD("EnonceTeX", root);
            GameObject haut = G("EspaceHaut", root);
            GameObject panelImage = G("PanelImage", root, false);
            GameObject cadre = G("CadreImage", panelImage);
            ((RectTransform)cadre.transform).sizeDelta = new Vector2(400, 300);
            RawImage image = UI.RawImage("ImageEnonce", cadre);
            QuestionGestion q = qg;
            // The zoom slider runs from 1 to 3, starts at 1, and feeds zoomBySlider.
            UI.Slider("Zoom", panelImage, 1, 3, 1).onValueChanged.AddListener(q.zoomBySlider);
            GameObject bas = G("EspaceBas", root);
            Toggle[] items = new Toggle[5];
            for (int i = 0; i < 5; i++)
            {
                // Picks one letter per item: i = 2 gives "C", building ItemC, TexteC and
                // TexteCTeX.
                string l = "ABCDE".Substring(i, 1);
                items[i] = UI.Toggle("Item" + l, root);
                ht[2 + i] = HT("Texte" + l, items[i].gameObject);
                td[2 + i] = TD("Texte" + l + "TeX", items[i].gameObject);
            }
            reponses = G("Reponses", root);
            ht[7] = HT("ReponsesAttendues", reponses);
            justification = G("Justification", root);
            ht[8] = HT("TexteJustification", justification);
            td[8] = TD("TexteJustificationTeX", justification);
            navigation = G("Navigation", root);
            // Precedent both calls getReponsesItem and is handed to QuestionGestion as
            // boutonRetour.
            Button precedent = B("Precedent", navigation, "Précédent", gi.getReponsesItem);
            B("Suivant", navigation, "Suivant", gi.giveReponseItem);
            correction = G("Correction", root);
            B("RetourResultats", correction, "Retour aux résultats", () => cg.affichageParBouton(4));
            B("Recharger", root, "Recharger la question", q.reloadQuestion);
            B("Basculer", root, "Changer d'affichage", cg.SwitchQuestion_Horital_Vertical);
            // QuestionGestion gets the text arrays, the image parts and both spacer
            // LayoutElements, which are added to the spacers here.
            Set(qg, "elementQuestion", ht, "creatQuestion", cq, "gestionItem", gi, "elementQuestionTexDraw", td, "boutonRetour", precedent, "image", image,
                "panelImage", panelImage, "spaceHaut", haut, "spaceHeigthHaut", C<LayoutElement>(haut), "spaceBas", bas, "spaceHeigthBas", C<LayoutElement>(bas),
                "panelRawImage", cadre.transform);
            // The five item toggles go to GestionItem together with the shared Timer and
            // Resultats.
            Set(gi, "resultats", res, "creatQuestion", cq, "questionGestion", qg, "canvasGestion", cg, "toggle", items, "timer", timer);
        }

        static AddUE UePanel(string name, GameObject parent, bool on, CanvasGestion cg, CreatQuestion cq)
        {
            // The panel is active only for the semester whose toggle starts on.
            GameObject panel = G(name, parent, on);
            C<ToggleGroup>(panel);
            AddUE a = C<AddUE>(panel);
            // AddUE gets uePrefab as "b" and its own panel as the parent for what it adds.
            Set(a, "canvasGestion", cg, "creatQuestion", cq, "b", uePrefab, "panel", panel.transform);
            return a;
        }

        // A semester toggle: the UE of that semester, its panel's first UE, chapter ticks cleared, its panel shown (ToggleAcive).
        static void Semestre(string name, GameObject parent, ToggleGroup group, bool on, int index, AddUE panel, AddChap addChap, CreatQuestion cq)
        {
            Toggle t = UI.Toggle(name, parent, name, on, group);
            ToggleAcive ta = C<ToggleAcive>(t.gameObject);
            // ToggleAcive gets its own toggle and the semester's UE panel. Index 0 stays 0 and any
            // other index becomes 1.
            Set(ta, "toggleCible", t, "image", panel.gameObject, "indexToggleSemestre", index == 0 ? 0 : 1);
            // These four listeners run in this order on every change, both when the toggle turns
            // on and when it turns off.
            t.onValueChanged.AddListener(v => cq.chapBAseSemestre(index));
            t.onValueChanged.AddListener(v => panel.initialiseUE());
            t.onValueChanged.AddListener(v => addChap.ToggleToFalse());
            t.onValueChanged.AddListener(v => ta.changeImage());
        }

        // A tab button whose label is a HyperText.
        static HyperText Onglet(string name, GameObject parent, params UnityAction[] calls)
        {
            // Because the label is null, UI.Button adds no Text child. The calls are added in
            // order and the HyperText below becomes the label.
            Button b = B(name, parent, null, calls);
            return HT("Texte", b.gameObject);
        }

        // The highlight behind a tab's label.
        static GameObject Fond(string name, HyperText label, bool active)
        {
            // The highlight is created under the tab's Button, which is the label's parent.
            Image i = UI.Image(name, label.transform.parent.gameObject);
            i.color = new Color(0.42f, 0.73f, 0.86f, 1);
            i.gameObject.SetActive(active);
            return i.gameObject;
        }

        // ---- small builders ----
        static GameObject G(string name, GameObject parent, bool active = true) => UI.Go(name, parent, active);
        /// <summary>
        /// Builds a root-level object and marks it as a prefab through Host.Prefab.
        /// </summary>
        static GameObject P(string name) => UI.Prefab(G(name, null));
        static T C<T>(GameObject go) where T : Component => go.AddComponent<T>();
        /// <summary>
        /// The tag is the one UI.Styles checks to leave a text out of the shared sheet.
        /// </summary>
        static void Fixe(Text t) => t.gameObject.tag = "textFixe";

        static HyperText HT(string name, GameObject parent, string text = "")
        {
            HyperText h = C<HyperText>(G(name, parent));
            h.text = text;
            return h;
        }

        /// <summary>
        /// TeX objects are created inactive.
        /// </summary>
        static TEXDraw TD(string name, GameObject parent) => C<TEXDraw>(G(name, parent, false));

        /// <summary>
        /// No callback goes to UI.Button; each call is added here in order, so that order is the
        /// click order.
        /// </summary>
        static Button B(string name, GameObject parent, string label, params UnityAction[] calls)
        {
            Button b = UI.Button(name, parent, label);
            foreach (UnityAction c in calls) b.onClick.AddListener(c);
            return b;
        }

        static Dropdown Drop(string name, GameObject parent)
        {
            GameObject go = G(name, parent);
            Dropdown d = C<Dropdown>(go);
            // The caption is a plain Text child named "Label".
            d.captionText = UI.Text("Label", go);
            return d;
        }

        /// <summary>
        /// fieldValues must alternate a name and a value, and each pair goes to Wire.Set. A name
        /// that is not a string throws InvalidCastException, and an odd count reads past the end of
        /// the array.
        /// </summary>
        static void Set(object component, params object[] fieldValues)
        {
            for (int i = 0; i < fieldValues.Length; i += 2) Wire.Set(component, (string)fieldValues[i], fieldValues[i + 1]);
        }
    }
}
