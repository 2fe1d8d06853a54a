/*
 * Plays whole quizzes from login to results and checks the question screen, scoring, the results
 * sent, the review of a question and starting a new quiz. Each test redirects Console into the
 * serveur writer from construction to Dispose, so the server's log lines can be searched
 * afterwards. Quiz logs in, runs the given quizz commands and opens question_2. Id reads the
 * question id from a screen dump, and Reponses gives the expected answer letters for each id, read
 * from questions.txt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Qcm.Tests
{
    // Issue 4 jobs 8 (quiz) and 9 (results) through the player.
    public class V6QuestionTests : PlayerTest, IDisposable
    {
        /// <summary>
        /// Collects everything written to Console during one test, server log lines included.
        /// </summary>
        readonly StringWriter serveur = new StringWriter();
        readonly TextWriter console = Console.Out;

        public V6QuestionTests()
        {
            // Because the redirect is set in the constructor, it covers the whole test. The writer
            // is synchronized, so concurrent writes are not interleaved inside the StringWriter.
            Console.SetOut(TextWriter.Synchronized(serveur));
        }

        /// <summary>
        /// Re-listing IDisposable makes this new Dispose the interface method. It puts the saved
        /// Console writer back before the base cleanup runs.
        /// </summary>
        public new void Dispose()
        {
            Console.SetOut(console);
            base.Dispose();
        }

        static void Scene(Player.Session p, string attendu)
        {
            // The scene name is read through the player's own "scene" command, with surrounding
            // whitespace trimmed.
            Assert.Equal(attendu, Do(p, "scene").Trim());
        }

        static string Id(string show)
        {
            // For "Question n°: 3 (Id = 47)" this returns "47". With no match, Groups[1].Value is
            // an empty string.
            return Regex.Match(show, @"Question n°: \d+ \(Id = (\d+)\)").Groups[1].Value;
        }

        static Dictionary<string, string> Reponses()
        {
            // Every line that does not start with "#" and contains '|' is split on '|', and field
            // 0 maps to field 10. A repeated id makes ToDictionary throw, and a line with fewer
            // than eleven fields throws too.
            return File.ReadLines(Path.Combine(TestServer.DataDir(), "questions.txt"))
                .Where(l => !l.StartsWith("#") && l.Contains('|'))
                .Select(l => l.Split('|'))
                .ToDictionary(f => f[0], f => f[10]);
        }

        /// <summary>Logs in, builds a quiz in quizz with the given commands and opens question_2.</summary>
        Player.Session Quiz(params string[] choix)
        {
            Player.Session p = Start("Login2");
            Do(p, "type InputLogin etudiant1");
            Do(p, "type InputMdp pass1");
            Do(p, "click Valider");
            Do(p, "wait 2");
            Scene(p, "quizz");
            foreach (string c in choix)
            {
                // The test stops at the first command whose output contains "no active".
                Assert.DoesNotContain("no active", Do(p, c));
            }
            Do(p, "click Valider");
            Do(p, "wait 3");
            Scene(p, "question_2");
            return p;
        }

        [Fact]
        public void Job8_Quiz_ImagesLatexAnswersCorrectionReloadHistoryTimer()
        {
            Player.Session p = Quiz("click Timer", "click Version", "wait 1", "click Chapitre(Clone)#1", "click Chapitre(Clone)#3",
                "set SliderNbrQ 28", "click TypeQuizz");

            string s = Do(p, "show");
            // The timer starts between 40 and 49 minutes. Précédent is disabled on the first
            // question.
            Assert.Matches(@"Timer  ""4\dmin \d+s""", s);
            Assert.Contains("Precedent  \"Précédent\"  [button off]", s);
            // The first question's id serves later to check that back navigation, the layout
            // change and Recharger all stay on the same question.
            string premier = Id(s);
            Do(p, "click Item_A");
            Do(p, "click Suivant");
            Assert.Contains("Question n°: 2", Do(p, "show"));
            Do(p, "click Precedent");
            Assert.Contains("[x]", Line(Do(p, "show"), "Item_A"));
            Do(p, "click Changer_Affichage");
            s = Do(p, "show");
            Assert.Contains("Question_Horizontal", s);
            Assert.Contains("[x]", Line(s, "Item_A"));
            Assert.Equal(premier, Id(s));

            // After Corriger, the expected letters from questions.txt are shown and the ticked
            // item is locked.
            Do(p, "click Corriger");
            s = Do(p, "show");
            Assert.Contains("Réponse(s) vraie(s): " + Reponses()[premier], s);
            Assert.Contains("[x] locked", Line(s, "Item_A"));

            Do(p, "click Recharger");
            s = Do(p, "show");
            Assert.Contains("MessReload(Clone)", s);
            Assert.Contains("La question a été rechargée", s);
            Assert.Equal(premier, Id(s));

            Do(p, "click Bouton_Historique");
            Assert.Contains("Historique_Texte  \"vide\"", Do(p, "show"));

            // Each of the 28 questions is visited once. Its id goes into a set, and a check runs
            // only for the five ids that carry images, TeX or two items.
            var vus = new HashSet<string>();
            int deuxItems = -1;
            for (int i = 0; i < 28; i++)
            {
                s = Do(p, "show");
                string id = Id(s);
                vus.Add(id);
                if (id == "44") Assert.Contains("raw q1", s);
                if (id == "45") Assert.Contains("<quad class=\"http___www_qcm_test_images_q2_png\">", Line(s, "Enonce"));
                if (id == "46") Assert.Contains("Enonce_TEX  tex \"Calculer \\Delta H", s);
                if (id == "47")
                {
                    // Two items, B ticked where A is expected: 0 (the five-item rule would give 0.2).
                    Assert.DoesNotContain("Item_C", s);
                    Do(p, "click Item_B");
                    deuxItems = i;
                }
                if (id == "48") Assert.Contains("raw q2", s);
                // Suivant moves on from the first 27 questions, and Terminer closes the quiz on
                // the last one.
                Do(p, i < 27 ? "click Suivant" : "click Terminer");
            }
            // 28 distinct ids mean no question appeared twice.
            Assert.Equal(28, vus.Count);
            Assert.Subset(vus, new HashSet<string> { "44", "45", "46", "47", "48" });
            Scene(p, "resultats");
            s = Do(p, "show");
            Assert.Equal(28, Regex.Matches(s, "Question_Resultat\\(Clone\\)").Count);
            // Result rows come in question order, so deuxItems picks the row of the two-item
            // question.
            Assert.Equal("0", Regex.Matches(s, "Valeur  \"([^\"]*)\"")[deuxItems].Groups[1].Value);
        }

        static string Line(string show, string nom)
        {
            // Returns the first dump line whose trimmed start is the name followed by a space.
            // First throws when no line matches.
            return show.Split('\n').First(l => l.TrimStart().StartsWith(nom + " "));
        }

        [Fact]
        public void Job9_Results_ScoresSentCorrectionNewQuizStats()
        {
            Player.Session p = Quiz("click Chapitre(Clone)");
            Dictionary<string, string> reponses = Reponses();
            // erreurs[k] is the number of wrong items wanted on question k.
            int[] erreurs = { 0, 1, 2, 3, 0 };
            string[] ids = new string[5];
            for (int k = 0; k < 5; k++)
            {
                ids[k] = Id(Do(p, "show"));
                string rep = reponses[ids[k]];
                for (int i = 0; i < 5; i++)
                {
                    // An item is clicked when its being correct differs from i < erreurs[k]. For
                    // answer "ac" with 2 errors, A stays unticked, B is ticked and C is ticked,
                    // which makes two errors.
                    if (rep.Contains("abcde"[i]) != (i < erreurs[k]))
                    {
                        Do(p, "click Item_" + "ABCDE"[i]);
                    }
                }
                if (k == 4)
                {
                    // The first results post meets a network error; its retry must store them.
                    Environment.SetEnvironmentVariable("QCM_SERVER", "http://127.0.0.1:1");
                }
                Do(p, k < 4 ? "click Suivant" : "click Terminer");
            }
            // The server address is restored right after Terminer, so the retry during the next
            // wait reaches the server.
            Environment.SetEnvironmentVariable("QCM_SERVER", Server.Url);
            Do(p, "wait 1");
            Scene(p, "resultats");
            string s = Do(p, "show");
            // Zero to three errors score 1, 0.5, 0.2 and 0. The five scores add up to 2.7 out of
            // 5, and 2.7 × 4 gives 10.8 out of 20.
            Assert.Contains("<noteBrute>2.7/5</noteBrute>", s);
            Assert.Contains("<noteSur20>10.8/20</noteSur20>", s);
            Assert.Equal(new[] { "1", "0.5", "0.2", "0", "1" },
                Regex.Matches(s, "Valeur  \"([^\"]*)\"").Select(m => m.Groups[1].Value));
            Assert.Contains("Score  img color(0.435,0.835,0.702,1)", s);
            Assert.Contains("Score  img color(0.941,0.592,0.592,1)", s);
            string log = serveur.ToString();
            Assert.Contains("result V6: etudiant1 (PACES)", log);
            Assert.Contains("mail: results of etudiant1 (PACES)", log);
            // The results are logged before the mail about them.
            Assert.True(log.IndexOf("result V6") < log.IndexOf("mail: results"));

            // The second result row reopens its question in review mode, with Retour_Resultats in
            // place of Terminer.
            Do(p, "click Question_Resultat(Clone)#2");
            Scene(p, "question_2");
            s = Do(p, "show");
            Assert.Equal(ids[1], Id(s));
            Assert.Contains("Réponse(s) vraie(s): " + reponses[ids[1]] + "\\nScore: 0.5", s);
            Assert.Contains("Retour_Resultats", s);
            Assert.DoesNotContain("Terminer", s);
            Do(p, "click Bouton_Historique");
            Assert.Contains("1 réponse(s), score moyen 0.5", Do(p, "show"));
            Do(p, "click Retour_Resultats");
            Scene(p, "resultats");
            // Returning to the results does not send a second mail.
            Assert.Single(Regex.Matches(serveur.ToString(), "mail: results"));
            // The results sent again on return replace the quiz's record.
            Do(p, "click Question_Resultat(Clone)#2", "click Bouton_Historique");
            Assert.Contains("1 réponse(s), score moyen 0.5", Do(p, "show"));
            Do(p, "click Retour_Resultats");

            Do(p, "click Nouveau_QCM");
            Scene(p, "quizz");
            // A new quiz starts with nothing picked, so Valider shows the count error again.
            Assert.Contains("Nbr question incorrect", Do(p, "show"));
            Do(p, "click Chapitre(Clone)");
            Do(p, "click Valider");
            Do(p, "wait 3");
            Assert.Contains("Question n°: 1 ", Do(p, "show"));
            for (int k = 0; k < 4; k++)
            {
                Do(p, "click Suivant");
            }
            Do(p, "click Terminer");
            Scene(p, "resultats");
            Do(p, "click Stats");
            Scene(p, "stat");
            Assert.Contains("LoginBarreHaute  \"etudiant1\"", Do(p, "show"));
            Do(p, "click BoutonOption", "click SeDeconnecter", "wait 2");
            Scene(p, "Login2");
        }

        [Fact]
        public void IndexReset_QuizLeftByLogout_NextQuizOpensAtFirstQuestion()
        {
            // Leaving on the third question by logging out must not carry that position into the
            // next quiz.
            Player.Session p = Quiz("click Chapitre(Clone)");
            Do(p, "click Suivant", "click Suivant", "click BoutonOption", "click SeDeconnecter", "wait 2");
            Scene(p, "Login2");
            Do(p, "type InputLogin etudiant1", "type InputMdp pass1", "click Valider", "wait 2", "click Chapitre(Clone)", "click Valider", "wait 3");
            Scene(p, "question_2");
            Assert.Contains("Question n°: 1 ", Do(p, "show"));
        }
    }
}
