/*
 * Drives the V4 app from the Login scene through the player against the in-process server, one
 * test per job, from login and quiz building through results, stats, editing, search, messages,
 * options and font size. Login connects; Quiz then picks chapters and a count and waits for the
 * first question; Answer walks every question to the results. Some tests set QCM_SERVER to a
 * failing address around one click and restore it before waiting, so a first request fails and a
 * later one reaches the server.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Candlelight.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Qcm.Tests
{
    // The V4 app (scene Login) driven through the player against the stand-in server, one test per job.
    public class V4Tests : PlayerTest
    {
        /// <summary>
        /// GameObject.Find sees only active objects, so the named object must be on screen; if it
        /// is missing, calling GetComponent on null throws.
        /// </summary>
        static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

        /// <summary>
        /// Starts a fresh app on the Login scene, optionally as a given platform, and connects;
        /// nothing is awaited after the click.
        /// </summary>
        Player.Session Login(string user, string mdp, string platform = null)
        {
            Player.Session p = Start("Login", platform: platform);
            Do(p, "type Identifiant " + user, "type MotDePasse " + mdp, "click Connexion");
            return p;
        }

        // Logs in, builds a quiz (first chapter, or every chapter) and waits for its first question.
        Player.Session Quiz(string user, string mdp, string count = "Q5", bool all = false)
        {
            Player.Session p = Login(user, mdp);
            // Chapitre(Clone) clicks the first chapter listed, while ToutCocher ticks them all;
            // count names a count button such as Q5 or Q20.
            Do(p, all ? "click ToutCocher" : "click Chapitre(Clone)", "click " + count, "click Valider", "wait 1");
            return p;
        }

        // Answers every question (the expected items when right), then moves on; the last one opens the results.
        static void Answer(Player.Session p, bool right)
        {
            CreatQuestion cq = Find<CreatQuestion>("Question");
            for (int i = 0; i < cq.nbrQuestion; i++)
            {
                // Column 10 of tableauQuestions holds the expected items as lower-case letters,
                // each turned into a button name such as ItemA. With right false, nothing is
                // ticked.
                if (right) foreach (char c in cq.tableauQuestions[i, 10]) Do(p, "click Item" + char.ToUpper(c));
                Do(p, "click Suivant");
            }
        }

        [Fact]
        public void Job01_Login_WrongPasswordThenOneOrSeveralFilieres()
        {
            Player.Session p = Start("Login");
            Assert.Contains("Identifiant  input", Do(p, "show"));
            // A wrong password must show the error text, and the right one opens the single
            // filiere with its first UE ticked. etudiant2 has two filieres; picking the second,
            // with the #2 suffix, loads Pharmacie's UEs, sets multiFiliere and still allows a
            // quiz.
            string s = Do(p, "type Identifiant etudiant1", "type MotDePasse faux", "click Connexion", "show");
            Assert.Contains("MessageIncorrect  \"Identifiant ou mot de passe incorrect\"", s);
            s = Do(p, "type MotDePasse pass1", "click Connexion", "show");
            Assert.Contains("UE(Clone)  \"UE1 Chimie\"  [x]", s);
            Assert.Equal("etudiant", Find<LoginV4>("Login").statut);

            p = Login("etudiant2", "pass2");
            s = Do(p, "show");
            Assert.Contains("Filiere(Clone)  \"PACES\"", s);
            Assert.Contains("Filiere(Clone)  \"Pharmacie\"", s);
            Assert.Contains("UE(Clone)  \"UE P1 Chimie analytique\"  [x]", Do(p, "click Filiere(Clone)#2", "show"));
            Assert.Equal("Pharmacie", Find<LoginV4>("Login").currentFiliere);
            Assert.True(Find<LoginV4>("Login").multiFiliere);
            Assert.Contains("Titre  \"Question n°: 1 (Id = ", Do(p, "click Chapitre(Clone)", "click Valider", "wait 1", "show"));
        }

        [Fact]
        public void Job02_QuizCreation_UesChaptersValidateAndLoad()
        {
            Player.Session p = Login("etudiant1", "pass1");
            // Chapter labels show the name with its question count, and Valider stays disabled
            // until chapters and a count are chosen.
            string s = Do(p, "show");
            Assert.Contains("UE(Clone)  \"UE1 Chimie\"  [x]\n        Coche  img", s);
            Assert.Contains("UE(Clone)  \"UE4 Biostatistiques\"  [ ]", s);
            Assert.Contains("Label  \"Atomistique (20)\"", s);
            Assert.Contains("Label  \"Thermochimie (8)\"", s);
            Assert.Contains("Valider  \"Valider\"  [button off]\n", s);
            s = Do(p, "click S2", "show");
            Assert.Contains("UE(Clone)  \"UE5 Anatomie\"  [x]", s);
            Assert.Contains("Label  \"Thorax (5)\"", s);
            Assert.Equal("UE5 Anatomie", Find<CreatQuestion>("Question").ue);
            s = Do(p, "click S1", "click UE(Clone)#2", "show");
            Assert.Contains("UE(Clone)  \"UE2 Biologie cellulaire\"  [x]", s);
            Assert.Contains("Label  \"Noyau (5)\"", s);
            // Clicking a chapter's Label ticks it like the row itself. Q10 over two chapters is
            // expected as 5 and 5, with the unused third slot at 0.
            s = Do(p, "click UE(Clone)", "click Chapitre(Clone)/Label", "click Chapitre(Clone)#2", "click Q10", "show");
            Assert.Contains("Chapitre(Clone)  [x]\n        Label  \"Liaisons chimiques (20)\"", s);
            Assert.Contains("Valider  \"Valider\"  [button]  img", s);
            CreatQuestion cq = Find<CreatQuestion>("Question");
            Assert.Equal(new[] { "Atomistique", "Liaisons chimiques" }, cq.chapSelectedFinal.Where(c => c != null));
            Assert.Equal(new[] { 5, 5, 0 }, cq.nbrQuestionParChap.Take(3));
            // Valider is invoked directly and only one frame is stepped before the screen is read,
            // so the loading text can still be seen.
            Find<Button>("Valider").onClick.Invoke();
            Host.Step();
            Assert.Contains("Attente/TexteAttente  \"Chargement...\"", Player.Show.Screen());
            s = Do(p, "wait 1", "show");
            Assert.Contains("Titre  \"Question n°: 1 (Id = " + cq.idTab[0] + ")\"", s);
            // Ids are expected in ascending order, with column 0 of each row holding its id as
            // text and column 2 its chapter. Row 9, the last of the second five, comes from
            // Liaisons chimiques.
            Assert.Equal(cq.idTab.OrderBy(i => i), cq.idTab);
            Assert.All(Enumerable.Range(0, 10), i => Assert.Equal(cq.idTab[i].ToString(), cq.tableauQuestions[i, 0]));
            Assert.Equal("Liaisons chimiques", cq.tableauQuestions[9, 2]);
            Assert.Contains("TexteQCM  \"" + cq.idTab[0] + "UE1 ChimieAtomistique", Do(p, "click AfficheQCM", "show"));

            // Id requests that fail (server unreachable) are asked again for their own chapter only.
            p = Login("etudiant1", "pass1");
            Do(p, "click Chapitre(Clone)", "click Chapitre(Clone)#2");
            // Port 1 on loopback has no server, so the requests sent from this click fail. The
            // address is restored before waiting so that the repeated requests reach the server.
            System.Environment.SetEnvironmentVariable("QCM_SERVER", "http://127.0.0.1:1");
            Find<Button>("Valider").onClick.Invoke();
            System.Environment.SetEnvironmentVariable("QCM_SERVER", Server.Url);
            Assert.Contains("Titre  \"Question n°: 1 (Id = ", Do(p, "wait 1", "show"));
            // The first five rows are expected as 2 from Atomistique then 3 from Liaisons
            // chimiques, so each chapter's retry filled only its own rows.
            Assert.Equal(new[] { "Atomistique", "Atomistique", "Liaisons chimiques", "Liaisons chimiques", "Liaisons chimiques" },
                Enumerable.Range(0, 5).Select(i => Find<CreatQuestion>("Question").tableauQuestions[i, 2]));
        }

        [Fact]
        public void Job03_Quiz_ItemsLatexImagesNavigationLayouts()
        {
            // Twenty questions come from every chapter. Précédent is disabled on the first, and a
            // ticked item survives going forward and back.
            Player.Session p = Quiz("etudiant1", "pass1", "Q20", true);
            Assert.Contains("Precedent  \"Précédent\"  [button off]", Do(p, "show"));
            Assert.Contains("ItemA  \"Proposition A\"  [x]", Do(p, "click ItemA", "click Suivant", "click Precedent", "show"));
            // Fifteen more Suivant clicks reach question 16, id 44, whose statement image follows
            // the zoom.
            for (int i = 1; i < 16; i++) Do(p, "click Suivant");
            string s = Do(p, "set Zoom 2", "show");
            Assert.Contains("Titre  \"Question n°: 16 (Id = 44)\"", s);
            Assert.Contains("ImageEnonce  raw q1 8x8  scale 2", s);
            // Leaving it before its image panel has opened, then coming back, still shows the image.
            Do(p, "click Precedent");
            Find<Button>("Suivant").onClick.Invoke();
            Host.Step();
            Assert.Contains("ImageEnonce  raw q1", Do(p, "click Precedent", "click Suivant", "show"));
            Assert.Contains("<quad class=\"http___www_qcm_test_images_q2_png\">", Do(p, "click Suivant", "show"));
            s = Do(p, "click Suivant", "click ItemB", "show");
            Assert.Contains("EnonceTeX  tex \"Calculer \\Delta H", s);
            Assert.Contains("ItemA  tex \"\\Delta H < 0\"", s);
            // Rotating to Portrait moves question 18 into the vertical layout QuestionV with ItemB
            // still ticked. The next question has only two items, so no ItemC is listed.
            s = Do(p, "rotate Portrait", "show");
            Assert.Contains("QuestionV/\n    Titre  \"Question n°: 18 (Id = 46)\"", s);
            Assert.Contains("ItemB  tex \"\\Delta H > 0\"  [x]", s);
            s = Do(p, "click Suivant", "show");
            Assert.Contains("ItemB  \"Faux\"  [ ]\n", s);
            Assert.DoesNotContain("ItemC", s);
            // Back on question 18, rotating to LandscapeLeft and reloading shows the horizontal
            // layout with the tick kept; Basculer switches layout by hand.
            s = Do(p, "click Precedent", "rotate LandscapeLeft", "click Recharger", "show");
            Assert.Contains("QuestionH/\n    Titre  \"Question n°: 18 (Id = 46)\"", s);
            Assert.Contains("[x]", s);
            Assert.Contains("QuestionV/", Do(p, "click Basculer", "show"));
            // From question 18, three more Suivant clicks pass the last question and open the
            // results, with one ResultatQ row per question; splitting on the name and subtracting
            // one counts its occurrences.
            s = Do(p, "click Suivant", "click Suivant", "click Suivant", "show");
            Assert.Contains("EcranResultats/", s);
            Assert.Equal(20, s.Split("ResultatQ(Clone)").Length - 1);

            // A phone starts in Portrait, the layout the app shows first.
            p = Login("etudiant1", "pass1", "Android");
            // As Android, LandscapeLeft is expected to show QuestionV and Portrait QuestionH.
            Do(p, "click Chapitre(Clone)", "click Valider", "wait 1");
            Assert.Contains("QuestionV/", Do(p, "rotate LandscapeLeft", "show"));
            Assert.Contains("QuestionH/", Do(p, "rotate Portrait", "show"));
        }

        [Fact]
        public void Job04_Results_ScoresMarkAndCorrection()
        {
            Player.Session p = Quiz("etudiant1", "pass1");
            CreatQuestion cq = Find<CreatQuestion>("Question");
            // With nothing ticked, a question is expected to score by how many items it expects:
            // none gives 1, one gives 0.5, two give 0.2, and ElementAtOrDefault gives 0 for three
            // or more. For example, expected answers ab score 0.2.
            float[] expected = Enumerable.Range(0, 5).Select(i => new[] { 1f, 0.5f, 0.2f }.ElementAtOrDefault(cq.tableauQuestions[i, 10].Length)).ToArray();
            string log = ServerLog(() => Answer(p, false));
            string s = Do(p, "show");
            float brut = 0;
            foreach (float e in expected) brut += e;
            Assert.Contains("NoteBrute  \"<noteBrute>" + brut + "/5</noteBrute>\"", s);
            // The mark out of 20 is rounded to two decimals: a raw 2.4 gives 2.4 / 5 * 20 = 9.6;
            // times 100 is 960, and adding 0.5 then flooring keeps 960, so 9.6.
            float sur20 = Mathf.Floor(brut / 5 * 20 * 100 + 0.5f) / 100;
            Assert.Contains("NoteSur20  \"<noteSur20>" + sur20 + "/20</noteSur20>\"", s);
            // ServerLog captured the server's record of the result, and of the message sent with
            // it, while the answers were given.
            Assert.Contains("result V5: etudiant1 (PACES) UE1 Chimie: " + sur20 + "/20 on 5 questions", log);
            Assert.Contains("message V5: from etudiant1 (PACES), source resultat, UE1 Chimie", log);
            Assert.Contains("Score  \"" + expected[0] + "\"", s);
            Assert.True(Find<Resultats>("Question").calculeOK);
            // Opening a result shows that question with its expected answers, its items locked,
            // and a way back to the results.
            s = Do(p, "click ResultatQ(Clone)#2", "show");
            Assert.Contains("Titre  \"Question n°: 2 (Id = " + cq.tableauQuestions[1, 0] + ")\"", s);
            Assert.Contains("ReponsesAttendues  \"Réponse(s) vraie(s): " + cq.tableauQuestions[1, 10] + "\"", s);
            Assert.Contains("ItemA  \"Proposition A\"  [ ] locked", s);
            Assert.Contains("RetourResultats", s);
            Assert.Contains("EcranResultats/", Do(p, "click RetourResultats", "show"));

            // A second evaluation scores anew: with no item expected, every unticked question is right.
            Resultats res = Find<Resultats>("Question");
            for (int i = 0; i < 5; i++) cq.tableauQuestions[i, 10] = string.Empty;
            // startRepaTester is expected to rerun the evaluation once wait 0 steps the app,
            // giving 5 out of 5.
            res.startRepaTester = true;
            Do(p, "wait 0");
            Assert.Equal(5f, res.score);
        }

        [Fact]
        public void Job05_Timer_CountdownThenFin()
        {
            Player.Session p = Login("etudiant1", "pass1");
            // The timer button toggles on. Temps3 is expected to start the countdown at 3:43,
            // which is 223 seconds, so waiting 224 passes its end and shows Fin.
            Assert.Contains("BoutonTimer  \"<quad class=\"timeron\"> Timer actif\"", Do(p, "click BoutonTimer", "show"));
            string s = Do(p, "click Temps3", "click Chapitre(Clone)", "click Valider", "show");
            Assert.Contains("TimerTexte  \"<quad class=\"timeron\"> 3:43\"", s);
            Assert.Contains("TimerTexte  \"Fin\"", Do(p, "wait 224", "show"));
        }

        [Fact]
        public void Job06_PersonalStats_AveragesCountsSemesters()
        {
            Player.Session p = Quiz("etudiant1", "pass1");
            Answer(p, true);
            // A stats request that fails is sent again until it gets through.
            Do(p, "click Options");
            // The test expects requests to this appended path to fail, so the first request from
            // MesStats fails; the address is restored before waiting.
            System.Environment.SetEnvironmentVariable("QCM_SERVER", Server.Url + "/horsligne");
            Do(p, "click MesStats");
            System.Environment.SetEnvironmentVariable("QCM_SERVER", Server.Url);
            string s = Do(p, "wait 1", "show");
            // After five right answers, UE1 shows a mean of 20 over 5 questions, while a UE with
            // no answers shows a placeholder; the semester lines hold the same 20 and 5.
            Assert.Contains("Nom  \"UE1 Chimie\"\n        Moyenne  \"20\"\n        Nombre  \"5\"", s);
            Assert.Contains("Nom  \"UE2 Biologie cellulaire\"\n        Moyenne  \"<i>Aucune question renseignée</i>\"", s);
            Assert.Contains("MoyenneSemestre  \"<noteBrute>20</noteBrute>\"", s);
            Assert.Contains("TotalQuestions  \"<noteBrute>5</noteBrute>\"", s);
            // The S2 tab lists only S2's UEs, shows its FondS2 image and has a semester mean of 0;
            // RechargerStats returns to S1.
            s = Do(p, "click StatS2", "show");
            Assert.Contains("Nom  \"UE5 Anatomie\"", s);
            Assert.DoesNotContain("UE1 Chimie", s);
            Assert.Contains("FondS2  img", s);
            Assert.Contains("MoyenneSemestre  \"<noteBrute>0</noteBrute>\"", s);
            s = Do(p, "click RechargerStats", "show");
            Assert.Contains("Moyenne  \"20\"", s);
            Assert.Contains("FondS1  img", s);
        }

        [Fact]
        public void Job07_ClassStats_PhotosRowsSortAndStudentStats()
        {
            Answer(Quiz("etudiant1", "pass1"), true);
            // Two wrong items on etudiant3's first question: 4.2/5, 16.8/20.
            Player.Session e = Quiz("etudiant3", "pass3");
            // Except drops the expected letters from abcde and Take keeps the first two that
            // remain, so two wrong items are ticked on the first question.
            foreach (char c in "abcde".Except(Find<CreatQuestion>("Question").tableauQuestions[0, 10]).Take(2)) Do(e, "click Item" + char.ToUpper(c));
            Answer(e, true);
            // The server's dot decimals are read the same on a device with comma decimals.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // fr-FR writes decimals with a comma; the culture is restored in finally so later
            // tests are unaffected.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try
            {
                Player.Session p = Login("admin", "admin");
                string s = Do(p, "click Options", "click StatsPromotion", "show");
                Assert.Contains("Photo(Clone)  \"etudiant1\"  [button]\n          ImagePhoto  img etudiant", s);
                Assert.Contains("Photo(Clone)  \"etudiant3\"", s);
                Assert.Contains("EnTeteUE(Clone)  \"UE4 Biostatistiques\"", s);
                // Class rows are expected per student, with each UE cell giving mean and count;
                // under this culture a 16.8 mark shows as 16,8.
                Assert.Contains("LignePromo(Clone)/\n          Moyenne  \"20\"\n          Nombre  \"5\"\n          ValeurUE(Clone)  \"20 (5)\"", s);
                Assert.Contains("ValeurUE(Clone)  \"16,8 (5)\"", s);
                // The first click on a UE header sorts by it, with etudiant1 above etudiant2; a
                // second click reverses that order.
                s = Do(p, "click EnTeteUE(Clone)", "show");
                Assert.True(s.IndexOf("Nom  \"etudiant1\"") < s.IndexOf("Nom  \"etudiant2\""));
                s = Do(p, "click EnTeteUE(Clone)", "show");
                Assert.True(s.IndexOf("Nom  \"etudiant1\"") > s.IndexOf("Nom  \"etudiant2\""));
                // The first student listed after sorting is expected to be the one VoirStats
                // opens, recorded in loginToTest.
                string premier = Regex.Match(s, "LigneEtudiant\\(Clone\\)/\n *Nom  \"([^\"]*)\"").Groups[1].Value;
                // A student with no answer has a semester mean of 0.
                Assert.Contains("MoyenneSemestre  \"<noteBrute>0</noteBrute>\"", Do(p, "click VoirStats", "show"));
                Assert.Equal(premier, Find<GestionStat>("Statistiques").loginToTest);
                Do(p, "click RetourPromo");
                s = Do(p, "click PromoS2", "show");
                Assert.Contains("EnTeteUE(Clone)  \"UE5 Anatomie\"", s);
                Assert.DoesNotContain("ValeurUE(Clone)  \"20 (5)\"", s);
                s = Do(p, "click PromoS1", "click Photo(Clone)", "show");
                Assert.Contains("RetourPromo  \"Retour\"  [button]", s);
                Assert.Contains("Moyenne  \"20\"", s);
                Assert.Contains("StatsPromo/", Do(p, "click RetourPromo", "show"));
                // Each photo opens the stats of the student it names, though the server's list is not sorted.
                s = Do(p, "click Photos", "show");
                // The third photo's name is taken from the screen and compared with the login that
                // the third photo opens.
                string nom = Regex.Matches(s, "Photo\\(Clone\\)  \"([^\"]*)\"")[2].Groups[1].Value;
                s = Do(p, "click Photo(Clone)#3", "show");
                Assert.Equal(nom, Find<GestionStat>("Statistiques").loginToTest);
                // The opened student's mean is expected as 16.8 with a dot, though the culture is
                // still fr-FR.
                Assert.Contains("Moyenne  \"16.8\"", s);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Job08_Edit_LoadSendAndFromQuestion()
        {
            Player.Session p = Login("admin", "admin");
            string s = Do(p, "click Options", "click ModifierQuestion", "type IdModif 3", "click Charger", "show");
            Assert.Contains("TableModif  input \"questions\"", s);
            Assert.Contains("Champ_question  input \"Atomistique 3 : quelles propositions sont exactes ?\"", s);
            Assert.Contains("Champ_reponse  input \"c\"", s);
            // Sending a new answer shows the server's return text; reloading the same id
            // afterwards shows ab, so the change was stored.
            s = Do(p, "type Champ_reponse ab", "click Modif_reponse", "show");
            Assert.Contains("RetourPhp  \"Retour Php: \\n", s);
            Assert.Contains("Champ_reponse  input \"ab\"", Do(p, "click NouvelleQuestion", "click Charger", "show"));
            Assert.Contains("Semestres/", Do(p, "click RetourModif", "show"));

            p = Quiz("admin", "admin");
            // Opening the editor from a quiz fills both id fields with the current question's id,
            // here the second after Suivant, and RetourModif goes back to that question.
            string id = Find<CreatQuestion>("Question").tableauQuestions[1, 0];
            s = Do(p, "click Suivant", "click Options", "click ModifierQuestion", "show");
            Assert.Contains("IdModif  input \"" + id + "\"", s);
            Assert.Contains("Champ_id  input \"" + id + "\"", s);
            Assert.Contains("Titre  \"Question n°: 2", Do(p, "click RetourModif", "show"));
        }

        [Fact]
        public void Job09_Search_CriteriaResultsSelectionEdit()
        {
            Player.Session p = Login("admin", "admin");
            string s = Do(p, "click Options", "click RechercherQuestions", "click AjouterCritere", "click AjouterCritere", "show");
            Assert.Equal(3, s.Split("Critere(Clone)/").Length - 1);
            // Both searches reuse the same two criteria: Thermochimie in the question text and 2
            // in the justification.
            string[] criteres = { "set ChampCritere question", "type TexteCritere Thermochimie", "set ChampCritere#2 justification", "type TexteCritere#2 2" };
            // Removing the third row leaves two. The default search type is expected to return
            // more than three rows, and the count label matches the rows.
            s = Do(p, new[] { "click Supprimer#3" }.Concat(criteres).Concat(new[] { "click Rechercher", "show" }).ToArray());
            Assert.Equal(2, s.Split("Critere(Clone)/").Length - 1);
            int n = s.Split("LigneQuestion(Clone)").Length - 1;
            Assert.True(n > 3);
            Assert.Contains("NombreResultats  \"Nbr Question: " + n + "\"", s);
            s = Do(p, "click NouvelleRecherche", "show");
            Assert.Contains("NombreResultats  \"Nbr Question: \"", s);
            Assert.DoesNotContain("LigneQuestion", s);
            Assert.Equal(1, s.Split("Critere(Clone)/").Length - 1);
            // In critere_Strict mode only question 42 matches both criteria, and its row shows its
            // text fields.
            s = Do(p, new[] { "click AjouterCritere" }.Concat(criteres).Concat(new[] { "set TypeRecherche critere_Strict", "click Rechercher", "show" }).ToArray());
            Assert.Contains("NombreResultats  \"Nbr Question: 1\"", s);
            Assert.Contains("LigneQuestion(Clone)  \"42\"", s);
            Assert.Contains("question  \"Thermochimie 2 : quelles propositions sont exactes ?\"", s);
            Assert.Contains("itemA  \"-\"", s);
            Assert.Contains("justification  \"...Thermochimie 2\"", s);
            Assert.Contains("annee  \"...2025\"", s);
            Assert.Contains("QuestionsSelectionnees  \"1 q. séléctionnées\"", Do(p, "click Choisir", "show"));
            s = Do(p, "click Modifier", "show");
            Assert.Contains("Champ_id  input \"42\"", s);
            Assert.Contains("Champ_reponse  input \"de\"", s);
            Assert.Contains("EcranRecherche/", Do(p, "click RetourModif", "show"));
            // A removed row's text is no longer sent; the earlier search's rows go.
            s = Do(p, "click Supprimer#2", "click Rechercher", "show");
            Assert.Contains("NombreResultats  \"Nbr Question: 3\"", s);
            Assert.Equal(3, s.Split("LigneQuestion(Clone)").Length - 1);
        }

        [Fact]
        public void Job10_Message_GeneralAndFromQuestion()
        {
            Player.Session p = Login("etudiant1", "pass1");
            // A general message is sent and confirmed, and the component keeps the text and the
            // server's ok reply.
            string s = Do(p, "click Options", "click Signaler", "type TexteMessage Bonjour", "click Envoyer", "show");
            Assert.Contains("MessageEnvoye  \"Message envoyé\"", s);
            Message m = Find<Message>("Canvas/PanelMessage");
            Assert.Equal("Bonjour", m.message);
            Assert.Equal("ok", m.returnText);
            Do(p, "click FermerConfirmation", "click Chapitre(Clone)", "click Valider", "wait 1");
            string id = Find<CreatQuestion>("Question").tableauQuestions[0, 0];
            // The message written during a quiz starts empty and is expected in the server log,
            // followed by a bold line naming the question id, UE and chapter.
            s = Do(p, "click Options", "click Signaler", "show");
            Assert.Contains("TexteMessage  input \"\"", s);
            string log = ServerLog(() => s = Do(p, "type TexteMessage Erreur", "click Envoyer", "show"));
            Assert.Contains("Message envoyé", s);
            Assert.Contains("Erreur\n\n<b>Question " + id + " de l'UE1 Chimie chapitre: Atomistique</b>", log);
        }

        [Fact]
        public void Job11_Options_AdminButtonsNewQcmLogoutFiliere()
        {
            Player.Session p = Login("etudiant1", "pass1");
            string s = Do(p, "click Options", "show");
            Assert.Contains("NouveauQCM", s);
            Assert.DoesNotContain("StatsPromotion", s);
            Assert.DoesNotContain("ChangerFiliere", s);
            LoginV4 login = Find<LoginV4>("Login");
            CanvasGestion canvas = Find<CanvasGestion>("Canvas");
            // NouveauQCM is expected to rebuild the canvas with a new CanvasGestion, keep the same
            // LoginV4 object and show the UEs again.
            s = Do(p, "click NouveauQCM", "show");
            Assert.Same(login, Find<LoginV4>("Login"));
            Assert.NotSame(canvas, Find<CanvasGestion>("Canvas"));
            Assert.Contains("UE(Clone)  \"UE1 Chimie\"  [x]", s);
            Assert.Contains("Label  \"Atomistique (20)\"", s);
            // Logging out gives a new LoginV4 with empty fields, and exactly one root object named
            // Login remains.
            s = Do(p, "click Options", "click Deconnexion", "show");
            Assert.Contains("Identifiant  input \"\"", s);
            Assert.NotSame(login, Find<LoginV4>("Login"));
            Assert.Equal(1, Host.Roots.Count(r => r.name == "Login"));

            p = Login("admin", "admin");
            Assert.Contains("StatsPromotion", Do(p, "click Options", "show"));
            p = Login("etudiant2", "pass2");
            // For etudiant2, ChangerFiliere lists the filieres again; choosing Pharmacie loads its
            // UEs and sets changeFiliere.
            s = Do(p, "click Filiere(Clone)", "click Options", "click ChangerFiliere", "show");
            Assert.Contains("Filiere(Clone)  \"Pharmacie\"", s);
            Assert.Contains("UE(Clone)  \"UE P1 Chimie analytique\"  [x]", Do(p, "click Filiere(Clone)#2", "wait 1", "show"));
            Assert.Equal("Pharmacie", Find<LoginV4>("Login").currentFiliere);
            Assert.True(Find<LoginV4>("Login").changeFiliere);
        }

        [Fact]
        public void Job12_FontSize_UpDownExceptFixedTexts()
        {
            Player.Session p = Login("etudiant1", "pass1");
            Text fixe = Find<CanvasGestion>("Canvas").GetComponentsInChildren<Text>(true).First(t => t.tag == "textFixe");
            HyperText timer = Find<HyperText>("TimerTexte");
            // Each press is expected to change sizes by 2, so 16 becomes 18, while texts tagged
            // textFixe stay at 14.
            Assert.Equal(16, timer.fontSize);
            Do(p, "click Options", "click PlusGrand");
            Assert.Equal(18, timer.fontSize);
            Assert.Equal(14, fixe.fontSize);
            // Three more presses from 18 are expected to end at 22 rather than 24, so growth stops
            // there; one PlusPetit then gives 20.
            Do(p, "click PlusGrand", "click PlusGrand", "click PlusGrand");
            Assert.Equal(22, timer.fontSize);
            Do(p, "click PlusPetit");
            Assert.Equal(20, timer.fontSize);
            Assert.Equal(14, fixe.fontSize);
            // Texts made after the change follow the shared style sheet.
            Do(p, "click Options", "click Chapitre(Clone)", "click Valider", "wait 1");
            Answer(p, false);
            Assert.Equal(20, Player.Show.Find("ResultatQ(Clone)/Texte").GetComponent<HyperText>().fontSize);
        }
    }
}
