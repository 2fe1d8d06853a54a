// Scene Login2 (V6 login): the persistent Login object with its scripts, the login panels under Canvas,
// and the prefabs Login's fields hold (top bar, options window, message window, idle warning, track button).
using BeautifulTransitions.Scripts.Transitions.Components.GameObject;
using Candlelight.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// Builds the Login2 scene from code; its helpers Canvas, Colored, BarreHaute and Styles are
    /// also called by the deconnected, question_2, quizz and resultats builders, so a change to one
    /// of them changes those scenes too.
    /// </summary>
    public static class Scene_Login2
    {
        /// <summary>
        /// The five components go on Login first because later lines pass their methods as button
        /// and toggle callbacks. The colour arrays and the shared style are set only after every
        /// panel and prefab exists, and the style pass runs last.
        /// </summary>
        public static void Build()
        {
            // Keep this object at the root under this exact name. Styles and the quizz builder
            // find it with GameObject.Find("Login") and read its preferences, so if it is renamed
            // those scenes get no style.
            GameObject loginGO = new GameObject("Login");
            LoginV6 login = loginGO.AddComponent<LoginV6>();
            preferences pref = loginGO.AddComponent<preferences>();
            Color_gestion color = loginGO.AddComponent<Color_gestion>();
            Gestion_Quad quad = loginGO.AddComponent<Gestion_Quad>();
            Prefab_ref_V6 refs = loginGO.AddComponent<Prefab_ref_V6>();

            GameObject canvas = Canvas();
            Colored("Fond", canvas, "bleu");

            GameObject panelLogin = Colored("PanelLogin", canvas, "bleu_fonce").gameObject;
            panelLogin.AddComponent<TransitionFade>();
            Player.Build.Text("Titre", panelLogin, "QCM").tag = "textFixe";

            GameObject elements = Player.Build.Go("PanelElementLogin", panelLogin);
            InputField inputLogin = Player.Build.Input("InputLogin", elements);
            InputField inputMdp = Player.Build.Input("InputMdp", elements);
            Toggle remember = Player.Build.Toggle("RememberMe", elements, "Se souvenir de moi", false, null, login.switchToggleRememberMe);
            // Created hidden and before Valider, because Valider's second listener captures this
            // local and switches it on.
            GameObject loading = Player.Build.Go("Loading", canvas, false);
            Player.Build.Text("Text", loading, "Connexion en cours...");
            Button valider = Player.Build.Button("Valider", elements, "Valider", login.goToTestLogin);
            // These two listeners come on top of the callback handed to Button, so a click also
            // fades out the login panel and shows the Loading text.
            valider.onClick.AddListener(() => panelLogin.GetComponent<TransitionFade>().TransitionOut());
            valider.onClick.AddListener(() => loading.SetActive(true));
            // Starts disabled. This builder never enables it; it only hands the button to login as
            // valid_button further down.
            valider.interactable = false;
            Player.Build.Button("Inscription", elements, "Inscription", login.inscription_url);

            GameObject incorect = Player.Build.Go("Incorrect", panelLogin, false);
            Player.Build.Text("Text", incorect, "Login ou mot de passe incorrect");

            GameObject demo = Player.Build.Go("PanelDemo", panelLogin, false);
            Player.Build.Text("Text", demo, "Version démo : entrez votre adresse e-mail");
            InputField email = Player.Build.Input("InputEmail", demo);
            Toggle info = Player.Build.Toggle("ToggleInfo", demo, "Recevoir des informations");
            Player.Build.Button("ValiderDemo", demo, "Valider", () => login.testEmail(email));

            GameObject session = Player.Build.Go("PanelSession", panelLogin, false);
            GameObject dots = Player.Build.Go("DotRunningLoading", session, false);
            dots.AddComponent<DotRunningLoading_z1>();
            Player.Build.Text("Text", dots, "Chargement de la session...");
            Text sessionText = Player.Build.Text("SessionText", session);

            GameObject force = Player.Build.Go("PanelDeconnectionForce", panelLogin, false);
            Player.Build.Text("Text", force, "Vous êtes déjà connecté sur un autre appareil");
            // Declared as null before the button because the lambda closes over the variable, not
            // its value. MailOK is created on the next line, so by the time anyone clicks, mailOK
            // holds that object instead of null.
            GameObject mailOK = null;
            Player.Build.Button("DeconnexionForce", force, "Fermer l'autre session", () => login.deconnection_force(mailOK));
            mailOK = Player.Build.Go("MailOK", force, false);
            Player.Build.Text("Text", mailOK, "Session fermée : un mail vous a été envoyé");
            Player.Build.Button("Retour", mailOK, "Retour", () => { force.SetActive(false); elements.SetActive(true); });

            // Only its RectTransform is used, at the panelFiliere wiring. A bare GameObject has
            // just a Transform, so that lookup depends on Go having given it a RectTransform.
            GameObject panelFiliere = Player.Build.Go("PanelFiliere", canvas);

            GameObject filiere = Player.Build.Prefab(Player.Build.Button("Filiere", null, "").gameObject);
            GameObject warning = Player.Build.Prefab(Avertissement());

            // The same style instance goes to pref.baseStyle, to quad.styleSheet and to the final
            // Styles call. Other scenes reach it later through the Login object's preferences.
            HyperTextStyles style = new HyperTextStyles();
            style.Font = new Font("Arial");
            style.FontSize = 16;
            style.DefaultTextColor = Color.black;

            login.demo = Player.Options.Demo;
            login.incorect = incorect;
            login.panelLogin = panelLogin;
            login.panelDeconnectionForce = force;
            // The bar is built with a null parent, so it is a free template and not part of
            // Canvas; the same object is stored again as refs.prefab_barreHaute.
            login.BarreHaute = Player.Build.Prefab(BarreHaute(null));
            // From here the targets are given as strings, which the compiler cannot check against
            // LoginV6, so renaming a field there does not fail the build at these lines.
            Wire.Set(login, "panelElementLogin", elements);
            Wire.Set(login, "panelDemo", demo);
            Wire.Set(login, "panelSession", session);
            Wire.Set(login, "email_Info", info);
            Wire.Set(login, "sessionText", sessionText);
            Wire.Set(login, "toggle_remember", remember);
            Wire.Set(login, "loginText", inputLogin);
            Wire.Set(login, "mdpText", inputMdp);
            Wire.Set(login, "valid_button", valider);
            Wire.Set(login, "loadingPanel", loading);
            Wire.Set(login, "prefabFiliere", filiere);
            Wire.Set(login, "panelFiliere", panelFiliere.GetComponent<RectTransform>());
            Wire.Set(login, "prefab_deconnexion", warning);

            pref.baseStyle = style;
            Wire.Set(pref, "canvas", canvas);
            quad.styleSheet = style;

            // Both arrays hold eight opaque colours in the same order. Each odd entry is a darker
            // shade of the one before it, e.g. (0.18, 0.6, 0.4) then (0.1, 0.4, 0.25), and every
            // option1 entry is no darker in any channel than the matching option0 entry.
            color.option0 = new[] { C(0.18f, 0.6f, 0.4f), C(0.1f, 0.4f, 0.25f), C(0.2f, 0.45f, 0.75f), C(0.1f, 0.25f, 0.5f), C(1f, 0.6f, 0.1f), C(0.8f, 0.4f, 0f), C(0.9f, 0.2f, 0.2f), C(0.6f, 0.1f, 0.1f) };
            color.option1 = new[] { C(0.3f, 0.7f, 0.5f), C(0.15f, 0.5f, 0.3f), C(0.25f, 0.5f, 0.8f), C(0.15f, 0.3f, 0.6f), C(1f, 0.7f, 0.2f), C(0.9f, 0.5f, 0.1f), C(0.95f, 0.3f, 0.3f), C(0.7f, 0.15f, 0.15f) };

            refs.prefab_barreHaute = login.BarreHaute;
            refs.prefab_fenetreOption = Player.Build.Prefab(FenetreOption());
            refs.prefab_Mess = Player.Build.Prefab(Message());
            // This must stay last because it styles the canvas and each prefab passed; a prefab
            // built after this call would miss the shared sheet.
            Player.Build.Styles(style, canvas, login.BarreHaute, warning, refs.prefab_fenetreOption, refs.prefab_Mess);
        }

        static Color C(float r, float g, float b) { return new Color(r, g, b, 1f); }

        internal static GameObject Canvas()
        {
            return Player.Build.Go("Canvas", null);
        }

        /// <summary>Gives the scene's HyperTexts the shared sheet of the kept Login object (preferences.baseStyle).</summary>
        internal static void Styles(params GameObject[] roots)
        {
            // GameObject.Find returns null when no active object named Login exists, e.g. when
            // this scene is started on its own, and then nothing is styled. An object named Login
            // without preferences would make GetComponent return null, and the baseStyle read
            // would throw.
            GameObject login = GameObject.Find("Login");
            if (login != null) Player.Build.Styles(login.GetComponent<preferences>().baseStyle, roots);
        }

        /// <summary>A panel Color_gestion colours (tag panel_color).</summary>
        internal static Image Colored(string name, GameObject parent, string couleur, bool active = true)
        {
            GameObject go = Player.Build.Go(name, parent, active);
            // The panel_color tag has to exist in the project's tag list, since assigning an
            // undefined tag throws in Unity. tag_color holds the colour name, such as bleu.
            go.tag = "panel_color";
            go.AddComponent<panel_color>().tag_color = couleur;
            // Returns the Image so callers can take its gameObject or add a Button to the same
            // object, as quizz does for Valider and NouveauQuiz.
            return go.AddComponent<Image>();
        }

        /// <summary>The top bar (prefab BarreHaute; quizz places one in its Canvas).</summary>
        internal static GameObject BarreHaute(GameObject parent)
        {
            // The parent is null for the Login2 template and the Canvas for quizz, which keeps
            // that placed bar as its BarreHaute.
            GameObject bar = Player.Build.Go("BarreHaute", parent);
            // Added before the children so its methods can be wired as the timer, message and
            // option callbacks.
            GestionBarreHaute gestion = bar.AddComponent<GestionBarreHaute>();
            HyperText nom = Player.Build.Go("LoginBarreHaute", bar).AddComponent<HyperText>();
            nom.tag = "textFixe";
            GameObject timer = Player.Build.Go("Timer", bar);
            HyperText timerText = timer.AddComponent<HyperText>();
            // The Timer object gets a Button directly, with no label of its own, so clicking the
            // timer text calls switchTimer.
            timer.AddComponent<Button>().onClick.AddListener(gestion.switchTimer);
            Button message = Player.Build.Button("BoutonMessage", bar, "Messages", gestion.switch_affich_Message);
            Button option = Player.Build.Button("BoutonOption", bar, "Options", gestion.switch_affich_Option);
            gestion.loginBarreHautre = nom;
            gestion.HT_Timer_barreHaute = timerText;
            gestion.message_bouton = message;
            gestion.option_bouton = option;
            return bar;
        }

        static GameObject Avertissement()
        {
            GameObject go = Player.Build.Go("Deconnexion", null);
            go.AddComponent<Image>();
            Player.Build.Go("Text", go).AddComponent<HyperText>();
            Player.Build.Button("ResterConnecte", go, "Rester connecté");
            return go;
        }

        static GameObject FenetreOption()
        {
            GameObject go = Player.Build.Go("FenetreOption", null);
            go.AddComponent<Image>();
            // Added first so the size, toggle, save and logout controls can use its methods as
            // callbacks. All three toggles start off.
            GestionOption_V6 option = go.AddComponent<GestionOption_V6>();
            Player.Build.Text("Titre", go, "Options").tag = "textFixe";
            Player.Build.Text("TailleTexte", go, "Taille du texte");
            Player.Build.Button("PlusGrand", go, "A+", option.FonSizeUP);
            Player.Build.Button("PlusPetit", go, "A-", option.FonSizeDown);
            Toggle mail = Player.Build.Toggle("ToggleMail", go, "Recevoir les résultats par mail", false, null, option.switch_mail);
            Toggle correction = Player.Build.Toggle("ToggleCorrection", go, "Correction après chaque question (entraînement)", false, null, option.switch_correction);
            Toggle image = Player.Build.Toggle("ToggleImage", go, "Afficher les images", false, null, option.switch_image);
            Player.Build.Button("Enregistrer", go, "Enregistrer", option.enregistrer_pref);
            GameObject ok = Player.Build.Go("PrefOK", go, false);
            Player.Build.Text("Text", ok, "Préférences enregistrées");
            Player.Build.Button("SeDeconnecter", go, "Se déconnecter", option.deconnexion);
            Wire.Set(option, "toggle_mail", mail);
            Wire.Set(option, "toggle_correction", correction);
            Wire.Set(option, "toggle_image", image);
            Wire.Set(option, "pref_OK", ok);
            return go;
        }

        static GameObject Message()
        {
            GameObject go = Player.Build.Go("Message", null);
            go.AddComponent<Image>();
            Message_V6 message = go.AddComponent<Message_V6>();
            GameObject form = Player.Build.Go("PanelMessage", go);
            Text haut = Player.Build.Text("TextHaut", form);
            message.inputField = Player.Build.Input("InputMessage", form);
            Player.Build.Button("Envoyer", form, "Envoyer", message.prepareMessage);
            // The form and the confirmation are siblings under Message, while Fermer sits on the
            // root, so the close button stays visible whichever of the two is shown.
            GameObject ok = Player.Build.Go("PanelMessageOK", go, false);
            Player.Build.Text("Text", ok, "Message envoyé aux référents");
            Player.Build.Button("Fermer", go, "Fermer", message.destroy_message);
            // Index 0 is the form and index 1 the sent confirmation.
            message.panel = new[] { form, ok };
            Wire.Set(message, "text_haut", haut);
            return go;
        }
    }
}
