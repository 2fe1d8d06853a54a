/*
 * Drives the Login2, quizz, stat and deconnected scenes through a player session by typing,
 * clicking, waiting and reading a "show" text dump of the screen. A session comes from Start, with
 * an optional demo flag or platform, and Do runs commands on it and returns their output.
 * Assertions then read the active scene, the "Login" object's components or the server's files and
 * log. The Login helper fills and submits the form but asserts nothing, so each test checks the
 * scene it expects.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Qcm.Tests
{
    // V6 jobs of the Login2, quizz, stat and deconnected scenes, typed as a user would.
    public class V6LoginTests : PlayerTest
    {
        /// <summary>
        /// The active scene is read at each access, so an assertion sees the scene reached by the
        /// commands run just before it.
        /// </summary>
        static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Opens a fresh Login2 session and submits the given credentials. The default
        /// etudiant1/pass1 pair is the account most tests log in with.
        /// </summary>
        Player.Session Login(string user = "etudiant1", string mdp = "pass1", bool remember = false)
        {
            Player.Session p = Start("Login2");
            Do(p, "type InputLogin " + user);
            Do(p, "type InputMdp " + mdp);
            // RememberMe is ticked before Valider, so the choice is in place when the form is
            // submitted.
            if (remember) Do(p, "click RememberMe");
            Do(p, "click Valider");
            return p;
        }

        /// <summary>
        /// Finds a scene object by its name or path through Player.Show and returns its component
        /// of type T. There is no null check on the result.
        /// </summary>
        static T Get<T>(string name) where T : Component => Player.Show.Find(name).GetComponent<T>();

        [Fact]
        public void Job1_LoginWithPassword()
        {
            Player.Session p = Login("etudiant1", "faux");
            // A wrong password keeps the form open with its error text. Only the password is
            // retyped next, so the login typed before is still in its field.
            Assert.Contains("Incorrect/Text  \"Login ou mot de passe incorrect\"", Do(p, "show"));
            Do(p, "type InputMdp pass1");
            Do(p, "click Valider");
            Assert.Equal("quizz", Scene);
            // The preferences component sits on the "Login" object, which is still found after the
            // move to quizz, and it reports that the preferences have been loaded.
            Assert.True(GameObject.Find("Login").GetComponent<preferences>().pref_loaded);

            p = Login("etudiant2", "pass2");
            // etudiant2 is offered one Filiere button per filière. Clicking the second one,
            // "Pharmacie", both opens quizz and sets currentFiliere.
            Assert.Contains("Filiere(Clone)  \"Pharmacie\"  [button]", Do(p, "show"));
            Do(p, "click Filiere(Clone)#2");
            Assert.Equal("quizz", Scene);
            Assert.Equal("Pharmacie", GameObject.Find("Login").GetComponent<LoginV6>().currentFiliere);
        }

        [Fact]
        public void Job2_AlreadyConnected()
        {
            // The first login leaves etudiant1's session open, so the second login with the same
            // credentials meets the already-connected message.
            Login();
            Player.Session p = Login();
            Assert.Contains("Vous êtes déjà connecté", Do(p, "show"));
            // The click's output and the screen dump are joined, so the closing message passes
            // whichever of the two carries it.
            Assert.Contains("\"Session fermée : un mail vous a été envoyé\"", Do(p, "click DeconnexionForce") + Do(p, "show"));
            // Retour goes back to a form that still holds the credentials, so Valider alone is
            // enough to log in now that the old session is closed.
            Do(p, "click Retour");
            Do(p, "click Valider");
            Assert.Equal("quizz", Scene);
        }

        [Fact]
        public void Job3_RememberMe()
        {
            Login(remember: true);
            Assert.Equal("quizz", Scene);
            // The prefs file does not hold the password in plain text, yet the next Start puts
            // "pass1" back in InputMdp with RememberMe ticked.
            Assert.DoesNotContain("pass1", File.ReadAllText(Server.PrefsFile));
            Player.Session p = Start("Login2");
            string show = Do(p, "show");
            Assert.Contains("InputMdp  input \"pass1\"", show);
            Assert.Contains("RememberMe  \"Se souvenir de moi\"  [x]", show);
            // Unticking RememberMe on the restored form clears the remembered login, so a later
            // Start shows an empty InputLogin.
            Do(p, "click RememberMe");
            Assert.Contains("InputLogin  input \"\"", Start("Login2").Run("show"));
        }

        [Fact]
        public void Job4_Demo()
        {
            Player.Session p = Start("Login2", demo: true);
            Do(p, "type InputEmail pas-un-mail");
            Do(p, "click ValiderDemo");
            // An input that is not an address is not accepted: the field's text is replaced by a
            // placeholder and the scene stays on Login2.
            Assert.Contains("InputEmail  input \"ENTREZ_UNE_ADRESSE_EMAIL_!\"", Do(p, "show"));
            Do(p, "type InputEmail eleve@exemple.fr");
            Do(p, "click ValiderDemo");
            Assert.Equal("quizz", Scene);
            // A semester switch logs the first commit's KeyNotFoundException (CreatQuestion_Gestion.cs:230) and goes on.
            Assert.Contains("KeyNotFoundException", p.Run("click Semestre(Clone)#2"));
            Do(p, "click PanelChap/Chapitre(Clone)");
            Do(p, "click PanelChap/Chapitre(Clone)#2");
            Do(p, "click Valider");
            // The chapters were picked in the second semester, and in demo mode only semester 1
            // can be validated.
            Assert.Contains("En version démo seul le Semestre 1 est disponible", Do(p, "show"));
            Assert.Contains("KeyNotFoundException", p.Run("click Semestre(Clone)"));
            Do(p, "click PanelChap/Chapitre(Clone)");
            Do(p, "click Valider");
            Assert.Equal("question_2", Scene);
            Do(p, "click BoutonMessage");
            string show = Do(p, "show");
            Assert.Contains("TextHaut  \"Problème concernant cette question (", show);
            // In the question's message window, the Envoyer button starts disabled.
            Assert.Contains("Envoyer  \"Envoyer\"  [button off]", show);
            Do(p, "click Fermer");
            // Console output is captured only around the steps that end the quiz, so the count
            // below sees the mail lines those steps print. The previous writer is put back in
            // finally, so a failing step does not leave Console redirected.
            var console = new StringWriter();
            TextWriter avant = Console.Out;
            Console.SetOut(TextWriter.Synchronized(console));
            try
            {
                // Four Suivant clicks and one Terminer go through the five questions of the single
                // chapter picked.
                for (int i = 0; i < 4; i++) Do(p, "click Suivant");
                Do(p, "click Terminer");
                Do(p, "click Question_Resultat(Clone)");
                Do(p, "click Retour_Resultats");
            }
            finally { Console.SetOut(avant); }
            Assert.Equal("resultats", Scene);
            // Exactly one captured line may announce the results mail for the demo address.
            Assert.Single(console.ToString().Split('\n'), l => l.Contains("mail: results of eleve@exemple.fr"));
        }

        [Fact]
        public void Job5_WebGLRestoresSession()
        {
            // No open session: the login form is shown instead.
            Player.Session p = Start("Login2", platform: "WebGLPlayer");
            // Do accepts several commands and runs them in order on the same session.
            Do(p, "type InputLogin etudiant3", "type InputMdp pass3", "click Valider");
            Assert.Equal("quizz", Scene);

            // A non-WebGL login for etudiant1 leaves a session open, which the next WebGL start
            // picks up without showing the form.
            Login();
            p = Start("Login2", platform: "WebGLPlayer");
            Assert.Equal("quizz", Scene);
            Assert.Contains("LoginBarreHaute  \"etudiant1\"", Do(p, "show"));
        }

        [Fact]
        public void Job6_SessionTimer()
        {
            Player.Session p = Login();
            // Opening and closing the message window comes between two 200 waits. No warning shows
            // after the second 200, but one shows 68 later.
            Do(p, "wait 200");
            Do(p, "click BoutonMessage");
            Do(p, "click Fermer");
            Do(p, "wait 200");
            Assert.DoesNotContain("Vous allez être déconnecté", Do(p, "show"));
            Do(p, "wait 68");
            Assert.Contains("Vous allez être déconnecté", Do(p, "show"));
            // ServerLog captures the server output written during the click, where the keep-alive
            // for etudiant1 must appear.
            Assert.Contains("session of etudiant1 kept alive", ServerLog(() => Do(p, "click ResterConnecte")));
            Do(p, "wait 100");
            Assert.Equal("quizz", Scene);
            Assert.DoesNotContain("Deconnexion(Clone)", Do(p, "show"));
            // 100 plus 170 makes 270 after the keep-alive, which brings the warning back, just as
            // 200 plus 68 did before.
            Do(p, "wait 170");
            Assert.Contains("Vous allez être déconnecté", Do(p, "show"));
            // A keep-alive sent on focus restarts the countdown and takes the warning down.
            Assert.DoesNotContain("Deconnexion(Clone)", Do(p, "focus off", "focus on", "show"));
            // With the warning left unanswered, 300 more ends in the deconnected scene, and the
            // "Login" object is no longer found there.
            Do(p, "wait 300");
            Assert.Equal("deconnected", Scene);
            Assert.Null(GameObject.Find("Login"));
            Do(p, "click Recharger");
            Assert.Equal("Login2", Scene);

            p = Login("etudiant3", "pass3");
            Do(p, "focus off");
            // While focus is off, the stored "now" is set to 302 seconds before LoginV6.getTime(),
            // so regaining focus sees that much time gone and disconnects without any wait.
            PreviewLabs.PlayerPrefs.SetLong("now", LoginV6.getTime() - 302);
            Do(p, "focus on");
            Assert.Equal("deconnected", Scene);

            // A demo sends no keep-alive: the button itself starts the countdown again.
            p = Start("Login2", demo: true);
            // 272 brings up the warning, and ResterConnecte is clicked before the session ends.
            // The quiz is still open 60 later.
            Do(p, "type InputEmail eleve@exemple.fr", "click ValiderDemo", "wait 272", "click ResterConnecte", "wait 60");
            Assert.Equal("quizz", Scene);
        }

        [Fact]
        public void Job7_QuizBuilder()
        {
            Player.Session p = Login();
            string show = Do(p, "show");
            // Nothing is ticked on arrival, and Valider stays disabled under its count-error
            // label.
            Assert.Contains("\"Semestre 2\"  [ ]", show);
            Assert.Contains("\"UE4 Biostatistiques\"  [ ]", show);
            Assert.Contains("\"Thermochimie (8)\"  [ ]", show);
            Assert.Contains("ImageExamen/Text  \"Examen\"", show);
            Assert.Contains("Valider  \"Nbr question incorrect\"  [button off]", show);
            Do(p, "click Chapitre(Clone)#3");
            Assert.Contains("Valider  \"Validation\"  [button]", Do(p, "show"));
            // Asking for 10 questions puts Valider back in its count-error state for the chapter
            // picked.
            Do(p, "click Q10");
            Assert.Contains("Valider  \"Nbr question incorrect\"", Do(p, "show"));
            // The second UE replaces the chapter list with its own, which holds "Membrane (5)" and
            // no longer holds Thermochimie.
            Do(p, "click UE(Clone)#2");
            show = Do(p, "show");
            Assert.Contains("\"Membrane (5)\"", show);
            Assert.DoesNotContain("Thermochimie", show);
            Do(p, "click UE(Clone)");
            // Version switches to the Colles/Concours list, where a slider replaces the Q buttons.
            Do(p, "click Version");
            show = Do(p, "show");
            Assert.Contains("TextChapitre  \"Colles/Concours\"", show);
            Assert.Contains("SliderNbrQ  slider", show);
            Assert.DoesNotContain("Q10", show);
            // The slider's 5, not the 10 picked before, is checked against "Colle 2 (6)".
            Assert.Contains("Valider  \"Validation\"  [button]", Do(p, "click Chapitre(Clone)#3", "show"));
            // The third chapter is unticked and the first one is picked, then the slider asks for
            // 7 questions.
            Do(p, "click Chapitre(Clone)#3");
            Do(p, "click Chapitre(Clone)");
            Do(p, "set SliderNbrQ 7");
            Assert.Contains("QSelected  \"7\"", Do(p, "show"));
            Do(p, "click Valider");
            Assert.Equal("question_2", Scene);
            // The quiz built on the "Login" object holds exactly the slider's 7 questions.
            Assert.Equal(7, GameObject.Find("Login").GetComponent<LoginV6>().quizz.questionTab.Length);
        }

        [Fact]
        public void Job10_TopBar()
        {
            Player.Session p = Login();
            // The click output and the dump are joined, so the timer icon is found in either.
            Assert.Contains("Timer  \"<quad class=\"timeron\"> \"", Do(p, "click Timer") + Do(p, "show"));
            Do(p, "click BoutonOption");
            Assert.Contains("FenetreOption(Clone)", Do(p, "show"));
            // Opening the message window closes the options window and hides PanelQuizz. Fermer
            // brings PanelQuizz back.
            Do(p, "click BoutonMessage");
            string show = Do(p, "show");
            Assert.DoesNotContain("FenetreOption(Clone)", show);
            Assert.DoesNotContain("PanelQuizz", show);
            Assert.Contains("TextHaut  \"Problème/Question concernant l'application\"", show);
            // An empty message is refused, and the refusal comes back in the click's own output.
            Assert.Contains("Message vide!", Do(p, "click Envoyer"));
            Do(p, "type InputMessage Une question");
            Do(p, "click Envoyer");
            Assert.Contains("Message envoyé aux référents", Do(p, "show"));
            Do(p, "click Fermer");
            Assert.Contains("PanelQuizz", Do(p, "show"));
        }

        [Fact]
        public void Job11_Options()
        {
            Player.Session p = Login();
            // Both Text components are taken before the options window opens, so their font sizes
            // can be compared after PlusGrand.
            Text chap = Get<Text>("TextChapitre"), fixe = Get<Text>("PanelQuizz/Titre");
            Do(p, "click BoutonOption");
            Assert.Contains("ToggleMail  \"Recevoir les résultats par mail\"  [x]", Do(p, "show"));
            Do(p, "click PlusGrand");
            // PlusGrand sets the chapter text to 18 and leaves the panel title at another size.
            Assert.Equal(18, chap.fontSize);
            Assert.NotEqual(18, fixe.fontSize);
            Do(p, "click ToggleCorrection");
            Do(p, "click ToggleMail");
            Do(p, "click Enregistrer");
            Assert.Contains("PrefOK/Text  \"Préférences enregistrées\"", Do(p, "show"));
            // After SeDeconnecter, the session reaches Login2 within the 300 wait.
            Do(p, "click SeDeconnecter");
            Do(p, "wait 300");
            Assert.Equal("Login2", Scene);
            Do(p, "type InputLogin etudiant1");
            Do(p, "type InputMdp pass1");
            Do(p, "click Valider");
            Assert.Equal("quizz", Scene);
            preferences pref = GameObject.Find("Login").GetComponent<preferences>();
            // A new login reloads the saved preferences: font size 18, and the mail option off.
            Assert.Equal(18, pref.fontSize);
            Assert.False(pref.mail_bool);
            Assert.Contains("ImageEntrainement/Text  \"Entraînement\"", Do(p, "show"));
        }

        [Fact]
        public void Job12_Colours()
        {
            Login();
            Color_gestion c = GameObject.Find("Login").GetComponent<Color_gestion>();
            // Each Image colour must equal one entry of the option1 array, chosen by index: 2 for
            // Fond, 1 for PanelChapitres, 4 for Valider.
            Assert.Equal(c.option1[2], Get<Image>("Fond").color);
            Assert.Equal(c.option1[1], Get<Image>("PanelChapitres").color);
            Assert.Equal(c.option1[4], Get<Image>("Valider").color);
        }
    }
}
