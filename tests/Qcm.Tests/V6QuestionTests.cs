using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Qcm.Tests
{
    // Issue 4 jobs 8 (quiz) and 9 (results) through the player, and issue 2's scoring rules of DriveQuestionAffiche.
    public class V6QuestionTests : PlayerTest, IDisposable
    {
        readonly StringWriter serveur = new StringWriter();
        readonly TextWriter console = Console.Out;

        public V6QuestionTests()
        {
            Console.SetOut(TextWriter.Synchronized(serveur));
        }

        public new void Dispose()
        {
            Console.SetOut(console);
            base.Dispose();
        }

        static void Scene(Player.Session p, string attendu)
        {
            Assert.Equal(attendu, p.Run("scene").Trim());
        }

        static string Id(string show)
        {
            return Regex.Match(show, @"Question n°: \d+ \(Id = (\d+)\)").Groups[1].Value;
        }

        static Dictionary<string, string> Reponses()
        {
            return File.ReadLines(Path.Combine(TestServer.DataDir(), "questions.txt"))
                .Where(l => !l.StartsWith("#") && l.Contains('|'))
                .Select(l => l.Split('|'))
                .ToDictionary(f => f[0], f => f[10]);
        }

        /// <summary>Logs in, builds a quiz in quizz with the given commands and opens question_2.</summary>
        Player.Session Quiz(params string[] choix)
        {
            Player.Session p = Start("Login2");
            p.Run("type InputLogin etudiant1");
            p.Run("type InputMdp pass1");
            p.Run("click Valider");
            p.Run("wait 2");
            Scene(p, "quizz");
            foreach (string c in choix)
            {
                Assert.DoesNotContain("no active", p.Run(c));
            }
            p.Run("click Valider");
            p.Run("wait 3");
            Scene(p, "question_2");
            return p;
        }

        [Fact]
        public void Job8_Quiz_ImagesLatexAnswersCorrectionReloadHistoryTimer()
        {
            Player.Session p = Quiz("click Timer", "click Version", "wait 1", "click Chapitre(Clone)#1", "click Chapitre(Clone)#3",
                "set SliderNbrQ 28", "click TypeQuizz");

            string s = p.Run("show");
            Assert.Matches(@"Timer  ""4\dmin \d+s""", s);
            Assert.Contains("Precedent  \"Précédent\"  [button off]", s);
            string premier = Id(s);
            p.Run("click Item_A");
            p.Run("click Suivant");
            Assert.Contains("Question n°: 2", p.Run("show"));
            p.Run("click Precedent");
            Assert.Contains("[x]", Line(p.Run("show"), "Item_A"));
            p.Run("click Changer_Affichage");
            s = p.Run("show");
            Assert.Contains("Question_Horizontal", s);
            Assert.Contains("[x]", Line(s, "Item_A"));
            Assert.Equal(premier, Id(s));

            p.Run("click Corriger");
            s = p.Run("show");
            Assert.Contains("Réponse(s) vraie(s): " + Reponses()[premier], s);
            Assert.Contains("[x] locked", Line(s, "Item_A"));

            p.Run("click Recharger");
            s = p.Run("show");
            Assert.Contains("MessReload(Clone)", s);
            Assert.Contains("La question a été rechargée", s);
            Assert.Equal(premier, Id(s));

            p.Run("click Bouton_Historique");
            Assert.Contains("Historique_Texte  \"vide\"", p.Run("show"));

            var vus = new HashSet<string>();
            for (int i = 0; i < 28; i++)
            {
                s = p.Run("show");
                string id = Id(s);
                vus.Add(id);
                if (id == "44") Assert.Contains("raw q1", s);
                if (id == "45") Assert.Contains("<quad class=\"http___www_qcm_test_images_q2_png\">", Line(s, "Enonce"));
                if (id == "46") Assert.Contains("Enonce_TEX  tex \"Calculer \\Delta H", s);
                if (id == "47") Assert.DoesNotContain("Item_C", s);
                if (id == "48") Assert.Contains("raw q2", s);
                p.Run(i < 27 ? "click Suivant" : "click Terminer");
            }
            Assert.Equal(28, vus.Count);
            Assert.Subset(vus, new HashSet<string> { "44", "45", "46", "47", "48" });
            Scene(p, "resultats");
            Assert.Equal(28, Regex.Matches(p.Run("show"), "Question_Resultat\\(Clone\\)").Count);
        }

        static string Line(string show, string nom)
        {
            return show.Split('\n').First(l => l.TrimStart().StartsWith(nom + " "));
        }

        [Fact]
        public void Job9_Results_ScoresSentCorrectionNewQuizStats()
        {
            Player.Session p = Quiz("click Chapitre(Clone)");
            Dictionary<string, string> reponses = Reponses();
            int[] erreurs = { 0, 1, 2, 3, 0 };
            string[] ids = new string[5];
            for (int k = 0; k < 5; k++)
            {
                ids[k] = Id(p.Run("show"));
                string rep = reponses[ids[k]];
                for (int i = 0; i < 5; i++)
                {
                    if (rep.Contains("abcde"[i]) != (i < erreurs[k]))
                    {
                        p.Run("click Item_" + "ABCDE"[i]);
                    }
                }
                p.Run(k < 4 ? "click Suivant" : "click Terminer");
            }
            Scene(p, "resultats");
            string s = p.Run("show");
            Assert.Contains("<noteBrute>2.7/5</noteBrute>", s);
            Assert.Contains("<noteSur20>10.8/20</noteSur20>", s);
            Assert.Equal(new[] { "1", "0.5", "0.2", "0", "1" },
                Regex.Matches(s, "Valeur  \"([^\"]*)\"").Select(m => m.Groups[1].Value));
            Assert.Contains("Score  img color(0.435,0.835,0.702,1)", s);
            Assert.Contains("Score  img color(0.941,0.592,0.592,1)", s);
            string log = serveur.ToString();
            Assert.Contains("result V6: etudiant1 (PACES)", log);
            Assert.Contains("mail: results of etudiant1 (PACES)", log);
            Assert.True(log.IndexOf("result V6") < log.IndexOf("mail: results"));

            p.Run("click Question_Resultat(Clone)#2");
            Scene(p, "question_2");
            s = p.Run("show");
            Assert.Equal(ids[1], Id(s));
            Assert.Contains("Réponse(s) vraie(s): " + reponses[ids[1]] + "\\nScore: 0.5", s);
            Assert.Contains("Retour_Resultats", s);
            Assert.DoesNotContain("Terminer", s);
            p.Run("click Bouton_Historique");
            Assert.Contains("1 réponse(s), score moyen 0.5", p.Run("show"));
            p.Run("click Retour_Resultats");
            Scene(p, "resultats");
            Assert.Single(Regex.Matches(serveur.ToString(), "mail: results"));

            p.Run("click Nouveau_QCM");
            Scene(p, "quizz");
            Assert.Contains("Nbr question incorrect", p.Run("show"));
            p.Run("click Chapitre(Clone)");
            p.Run("click Valider");
            p.Run("wait 3");
            Assert.Contains("Question n°: 1 ", p.Run("show"));
            for (int k = 0; k < 4; k++)
            {
                p.Run("click Suivant");
            }
            p.Run("click Terminer");
            Scene(p, "resultats");
            p.Run("click Stats");
            Scene(p, "stat");
        }

        [Fact]
        public void Scoring_RulesOfResultats()
        {
            Host.Reset();
            GameObject go = new GameObject("Question");
            go.SetActive(false);
            DriveQuestionAffiche d = go.AddComponent<DriveQuestionAffiche>();
            Func<string, string, int, float> score = (reponse, donnee, nbrItem) =>
            {
                QuestionClass q = new QuestionClass { Reponse = reponse, ReponseDonnee = donnee };
                for (int i = 0; i < 5; i++)
                {
                    q.Item[i] = i < nbrItem ? "item" : string.Empty;
                }
                d.calculScore(q);
                return q.Score;
            };
            Assert.Equal(1f, score("ace", "ace", 5));
            Assert.Equal(0.5f, score("ace", "ac", 5));
            Assert.Equal(0.2f, score("ace", "acd", 5));
            Assert.Equal(0f, score("ace", "ab", 5));
            Assert.Equal(1f, score("a", "a", 2));
            Assert.Equal(0f, score("a", "ab", 2));
            Assert.Equal(0f, score("a", "b", 2));
        }
    }
}
