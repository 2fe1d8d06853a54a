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
        static string Scene => SceneManager.GetActiveScene().name;

        Player.Session Login(string user = "etudiant1", string mdp = "pass1", bool remember = false)
        {
            Player.Session p = Start("Login2");
            p.Run("type InputLogin " + user);
            p.Run("type InputMdp " + mdp);
            if (remember) p.Run("click RememberMe");
            p.Run("click Valider");
            return p;
        }

        static T Get<T>(string name) where T : Component => Player.Show.Find(name).GetComponent<T>();

        [Fact]
        public void Job1_LoginWithPassword()
        {
            Player.Session p = Login("etudiant1", "faux");
            Assert.Contains("Incorrect/Text  \"Login ou mot de passe incorrect\"", p.Run("show"));
            p.Run("type InputMdp pass1");
            p.Run("click Valider");
            Assert.Equal("quizz", Scene);
            Assert.True(GameObject.Find("Login").GetComponent<preferences>().pref_loaded);

            p = Login("etudiant2", "pass2");
            Assert.Contains("Filiere(Clone)  \"Pharmacie\"  [button]", p.Run("show"));
            p.Run("click Filiere(Clone)#2");
            Assert.Equal("quizz", Scene);
            Assert.Equal("Pharmacie", GameObject.Find("Login").GetComponent<LoginV6>().currentFiliere);
        }

        [Fact]
        public void Job2_AlreadyConnected()
        {
            Login();
            Player.Session p = Login();
            Assert.Contains("Vous êtes déjà connecté", p.Run("show"));
            Assert.Contains("\"Session fermée : un mail vous a été envoyé\"", p.Run("click DeconnexionForce") + p.Run("show"));
            p.Run("click Retour");
            p.Run("click Valider");
            Assert.Equal("quizz", Scene);
        }

        [Fact]
        public void Job3_RememberMe()
        {
            Login(remember: true);
            Assert.Equal("quizz", Scene);
            Assert.DoesNotContain("pass1", File.ReadAllText(Server.PrefsFile));
            Player.Session p = Start("Login2");
            string show = p.Run("show");
            Assert.Contains("InputMdp  input \"pass1\"", show);
            Assert.Contains("RememberMe  \"Se souvenir de moi\"  [x]", show);
            p.Run("click RememberMe");
            Assert.Contains("InputLogin  input \"\"", Start("Login2").Run("show"));
        }

        [Fact]
        public void Job4_Demo()
        {
            Player.Session p = Start("Login2", demo: true);
            p.Run("type InputEmail pas-un-mail");
            p.Run("click ValiderDemo");
            Assert.Contains("InputEmail  input \"ENTREZ_UNE_ADRESSE_EMAIL_!\"", p.Run("show"));
            p.Run("type InputEmail eleve@exemple.fr");
            p.Run("click ValiderDemo");
            Assert.Equal("quizz", Scene);
            p.Run("click Semestre(Clone)#2");
            p.Run("click PanelChap/Chapitre(Clone)");
            p.Run("click PanelChap/Chapitre(Clone)#2");
            p.Run("click Valider");
            Assert.Contains("En version démo seul le Semestre 1 est disponible", p.Run("show"));
            p.Run("click Semestre(Clone)");
            p.Run("click PanelChap/Chapitre(Clone)");
            p.Run("click Valider");
            Assert.Equal("question_2", Scene);
            p.Run("click BoutonMessage");
            string show = p.Run("show");
            Assert.Contains("TextHaut  \"Problème concernant cette question (", show);
            Assert.Contains("Envoyer  \"Envoyer\"  [button off]", show);
            p.Run("click Fermer");
            var console = new StringWriter();
            TextWriter avant = Console.Out;
            Console.SetOut(TextWriter.Synchronized(console));
            try
            {
                for (int i = 0; i < 4; i++) p.Run("click Suivant");
                p.Run("click Terminer");
                p.Run("click Question_Resultat(Clone)");
                p.Run("click Retour_Resultats");
            }
            finally { Console.SetOut(avant); }
            Assert.Equal("resultats", Scene);
            Assert.Single(console.ToString().Split('\n'), l => l.Contains("mail: results of eleve@exemple.fr"));
        }

        [Fact]
        public void Job5_WebGLRestoresSession()
        {
            Login();
            Player.Session p = Start("Login2", platform: "WebGLPlayer");
            Assert.Equal("quizz", Scene);
            Assert.Contains("LoginBarreHaute  \"etudiant1\"", p.Run("show"));
        }

        [Fact]
        public void Job6_SessionTimer()
        {
            Player.Session p = Login();
            p.Run("wait 200");
            p.Run("click BoutonMessage");
            p.Run("click Fermer");
            p.Run("wait 200");
            Assert.DoesNotContain("Vous allez être déconnecté", p.Run("show"));
            p.Run("wait 68");
            Assert.Contains("Vous allez être déconnecté", p.Run("show"));
            p.Run("click ResterConnecte");
            p.Run("wait 100");
            Assert.DoesNotContain("Deconnexion(Clone)", p.Run("show"));
            p.Run("wait 200");
            Assert.Equal("deconnected", Scene);
            Assert.Null(GameObject.Find("Login"));
            p.Run("click Recharger");
            Assert.Equal("Login2", Scene);

            p = Login("etudiant3", "pass3");
            p.Run("focus off");
            PreviewLabs.PlayerPrefs.SetLong("now", LoginV6.getTime() - 302);
            p.Run("focus on");
            Assert.Equal("deconnected", Scene);
        }

        [Fact]
        public void Job7_QuizBuilder()
        {
            Player.Session p = Login();
            string show = p.Run("show");
            Assert.Contains("\"Semestre 2\"  [ ]", show);
            Assert.Contains("\"UE4 Biostatistiques\"  [ ]", show);
            Assert.Contains("\"Thermochimie (8)\"  [ ]", show);
            Assert.Contains("ImageExamen/Text  \"Examen\"", show);
            Assert.Contains("Valider  \"Nbr question incorrect\"  [button off]", show);
            p.Run("click Chapitre(Clone)#3");
            Assert.Contains("Valider  \"Validation\"  [button]", p.Run("show"));
            p.Run("click Q10");
            Assert.Contains("Valider  \"Nbr question incorrect\"", p.Run("show"));
            p.Run("click UE(Clone)#2");
            show = p.Run("show");
            Assert.Contains("\"Membrane (1)\"", show);
            Assert.DoesNotContain("Thermochimie", show);
            p.Run("click UE(Clone)");
            p.Run("click Version");
            show = p.Run("show");
            Assert.Contains("TextChapitre  \"Colles/Concours\"", show);
            Assert.Contains("SliderNbrQ  slider", show);
            Assert.DoesNotContain("Q10", show);
            p.Run("click Chapitre(Clone)");
            p.Run("set SliderNbrQ 7");
            Assert.Contains("QSelected  \"7\"", p.Run("show"));
            p.Run("click Valider");
            Assert.Equal("question_2", Scene);
            Assert.Equal(7, GameObject.Find("Login").GetComponent<LoginV6>().quizz.questionTab.Length);
        }

        [Fact]
        public void Job10_TopBar()
        {
            Player.Session p = Login();
            Assert.Contains("Timer  \"<quad class=\"timeron\"> \"", p.Run("click Timer") + p.Run("show"));
            p.Run("click BoutonOption");
            Assert.Contains("FenetreOption(Clone)", p.Run("show"));
            p.Run("click BoutonMessage");
            string show = p.Run("show");
            Assert.DoesNotContain("FenetreOption(Clone)", show);
            Assert.DoesNotContain("PanelQuizz", show);
            Assert.Contains("TextHaut  \"Problème/Question concernant l'application\"", show);
            Assert.Contains("Message vide!", p.Run("click Envoyer"));
            p.Run("type InputMessage Une question");
            p.Run("click Envoyer");
            Assert.Contains("Message envoyé aux référents", p.Run("show"));
            p.Run("click Fermer");
            Assert.Contains("PanelQuizz", p.Run("show"));
        }

        [Fact]
        public void Job11_Options()
        {
            Player.Session p = Login();
            Text chap = Get<Text>("TextChapitre"), fixe = Get<Text>("PanelQuizz/Titre");
            p.Run("click BoutonOption");
            Assert.Contains("ToggleMail  \"Recevoir les résultats par mail\"  [x]", p.Run("show"));
            p.Run("click PlusGrand");
            Assert.Equal(18, chap.fontSize);
            Assert.NotEqual(18, fixe.fontSize);
            p.Run("click ToggleCorrection");
            p.Run("click ToggleMail");
            p.Run("click Enregistrer");
            Assert.Contains("PrefOK/Text  \"Préférences enregistrées\"", p.Run("show"));
            p.Run("click SeDeconnecter");
            p.Run("wait 300");
            Assert.Equal("Login2", Scene);
            p.Run("type InputLogin etudiant1");
            p.Run("type InputMdp pass1");
            p.Run("click Valider");
            Assert.Equal("quizz", Scene);
            preferences pref = GameObject.Find("Login").GetComponent<preferences>();
            Assert.Equal(18, pref.fontSize);
            Assert.False(pref.mail_bool);
            Assert.Contains("ImageEntrainement/Text  \"Entraînement\"", p.Run("show"));
        }

        [Fact]
        public void Job12_Colours()
        {
            Login();
            Color_gestion c = GameObject.Find("Login").GetComponent<Color_gestion>();
            Assert.Equal(c.fond_bleu, Get<Image>("Fond").color);
            Assert.Equal(c.fond_vert_fonce, Get<Image>("PanelChapitres").color);
            Assert.Equal(c.boutton_orange, Get<Image>("Valider").color);
        }
    }
}
