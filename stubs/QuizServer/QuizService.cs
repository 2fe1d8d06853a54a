// Stand-in quiz server: the pages of the quiz's web server, served by path, with the reply formats
// that the scripts' parsers read (LoginV6/LoginV4, QuizClass, UeClass, driveResultats, GestionStat…).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace QuizServer
{
    internal sealed class QuizService
    {
        private const string V6 = "/qcmV6/php/";
        private const string V5 = "/qcm_V5/php/";
        private const double SessionSeconds = 300;

        // URL lists handed out at login: index i is the script's tabUrl[i] (U0 is the login page).
        private static readonly string[] V6Pages = { null, "elementUI_V6.php", "groupeQuestion_V6.php", "getId_V6.php", "getquestion_V6.php", "resultats_V6.php", "historique_V6.php", "message_V6.php", "mailResultats_V6.php", "xyttapplm22xt_V6.php", "preferences.php", "session_V6.php", "reinitSession_V6.php" };
        private static readonly string[] V5Pages = { "loginV5.php", "elementUI_v5.php", "getChapitre_v5.php", "getId_v5.php", "getQuestion_v5.php", "resultat_v5.php", "message_v5.php", "stats_v5.php", "xyttapplm22xt_v5.php", "recherche_v5.php", "statPromo_v5.php", "modif_v5.php" };
        // V5 search fields (GestionRecherche) → question column.
        private static readonly (string, string)[] SearchFields = { ("textquestion", "question"), ("textimage", "image"), ("textitemA", "itemA"), ("textitemB", "itemB"), ("textitemC", "itemC"), ("textitemD", "itemD"), ("textitemE", "itemE"), ("textjustification", "justification") };

        private sealed class Session { public string UserId, Login, Reply; public DateTime Opened, LastSeen; }
        private sealed class ScoreV6 { public string Login, Filiere, Quiz, QuestionId; public double Score; public DateTime Time; }
        private sealed class NoteV5 { public string Login, Ue, Filiere; public double Note; public int Count; }

        private readonly Data data;
        private readonly object gate = new object();
        private readonly Random random = new Random();
        private readonly Dictionary<string, Func<Dictionary<string, string>, string, string>> routes;
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, string> preferences = new Dictionary<string, string>();
        private readonly List<ScoreV6> scoresV6 = new List<ScoreV6>();
        private readonly List<NoteV5> notesV5 = new List<NoteV5>();
        private readonly List<string> messages = new List<string>();
        private readonly List<string> mails = new List<string>();
        private readonly List<string> demoLogins = new List<string>();

        public QuizService(Data data)
        {
            this.data = data;
            routes = new Dictionary<string, Func<Dictionary<string, string>, string, string>>
            {
                [V6 + "xyttapplm22xt_V6.php"] = (f, b) => UrlService("V6", f, b),
                [V6 + "loginV6.php"] = (f, b) => LoginV6(f, b, false),
                [V6 + "loginDemo_V6.php"] = (f, b) => LoginV6(f, b, true),
                [V6 + "elementUI_V6.php"] = (f, b) => ElementUI(f),
                [V6 + "groupeQuestion_V6.php"] = (f, b) => Groups(f, "<grp>"),
                [V6 + "getId_V6.php"] = (f, b) => Ids(f),
                [V6 + "getquestion_V6.php"] = (f, b) => QuestionReply(f),
                [V6 + "resultats_V6.php"] = (f, b) => ResultsV6(f),
                [V6 + "historique_V6.php"] = (f, b) => History(f),
                [V6 + "message_V6.php"] = (f, b) => MessageV6(f),
                [V6 + "mailResultats_V6.php"] = (f, b) => MailV6(f),
                [V6 + "session_V6.php"] = (f, b) => SessionPage(f),
                [V6 + "reinitSession_V6.php"] = (f, b) => Reinit(f),
                [V6 + "preferences.php"] = (f, b) => Preferences(f),
                [V5 + "xyttapplm22xt_v5.php"] = (f, b) => UrlService("V5", f, b),
                [V5 + "loginV5.php"] = (f, b) => LoginV5(f, b),
                [V5 + "elementUI_v5.php"] = (f, b) => ElementUI(f),
                [V5 + "getChapitre_v5.php"] = (f, b) => Groups(f, "<chap>"),
                [V5 + "getId_v5.php"] = (f, b) => Ids(f),
                [V5 + "getQuestion_v5.php"] = (f, b) => QuestionReply(f),
                [V5 + "resultat_v5.php"] = (f, b) => ResultV5(f),
                [V5 + "message_v5.php"] = (f, b) => MessageV5(f),
                [V5 + "stats_v5.php"] = (f, b) => StatsV5(f),
                [V5 + "recherche_v5.php"] = (f, b) => Search(f),
                [V5 + "statPromo_v5.php"] = (f, b) => ClassStats(f),
                [V5 + "modif_v5.php"] = (f, b) => Edit(f),
            };
        }

        /// <summary>The reply text of a page, or null when the path is no page.</summary>
        public string Handle(string path, Dictionary<string, string> form, string baseUrl)
        {
            Func<Dictionary<string, string>, string, string> page;
            if (!routes.TryGetValue(path, out page)) return null;
            lock (gate)
            {
                return page(form, baseUrl);
            }
        }

        /// <summary>Bytes of an image under the data folder (e.g. /images/q1.png), or null.</summary>
        public byte[] StaticFile(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (path.Contains("..") || (ext != ".png" && ext != ".jpg")) return null;
            string file = Path.Combine(data.Dir, path.TrimStart('/'));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        private static string Get(Dictionary<string, string> f, string key)
        {
            string v;
            return f.TryGetValue(key, out v) ? v : string.Empty;
        }

        private static void Print(string line)
        {
            Console.WriteLine("QuizServer: " + line);
        }

        private static string Fmt(double v)
        {
            return Math.Round(v, 2).ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static double Num(string s)
        {
            double v;
            return double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        // ---- URL service and logins ----

        private string UrlService(string generation, Dictionary<string, string> f, string b)
        {
            if (generation == "V5") return b + V5 + "loginV5.php";
            if (Get(f, "what") == "reinit") return b + V6 + "reinitSession_V6.php";
            return b + V6 + (Get(f, "numberSerie") == "demo" ? "loginDemo_V6.php" : "loginV6.php");
        }

        private User FindUser(string login, string mdp)
        {
            return data.Users.FirstOrDefault(u => u.Login == login && u.Mdp == mdp);
        }

        private bool Alive(Session s)
        {
            if ((DateTime.UtcNow - s.LastSeen).TotalSeconds <= SessionSeconds) return true;
            sessions.Remove(s.UserId);
            Print("session of " + s.Login + " expired (" + SessionSeconds + " s without keep-alive)");
            return false;
        }

        /// <summary>login&lt;url&gt;statut&lt;url&gt;filiere&lt;url&gt;f1$f2&lt;url&gt;true|false&lt;url&gt;id&lt;info&gt;U0&lt;url&gt;…U12&lt;url&gt;</summary>
        private static string LoginReplyV6(string login, string statut, string[] filieres, string id, string b, string loginPage)
        {
            bool one = filieres.Length == 1;
            string urls = string.Concat(V6Pages.Select(p => b + V6 + (p ?? loginPage) + "<url>"));
            return login + "<url>" + statut + "<url>" + (one ? filieres[0] : "MULTI") + "<url>" + string.Join("$", filieres) + "<url>" + (one ? "true" : "false") + "<url>" + id + "<info>" + urls;
        }

        private string LoginV6(Dictionary<string, string> f, string b, bool demo)
        {
            if (!f.ContainsKey("login"))
            {
                // WebGL start (platform, no login): the reply of the open session, if any.
                var open = sessions.Values.ToList().Where(Alive).OrderByDescending(s => s.Opened).FirstOrDefault();
                return f.ContainsKey("platform") && open != null ? open.Reply : "Erreur";
            }
            string login = Get(f, "login");
            if (demo)
            {
                // Demo: any e-mail is the login, mdp carries the "informations" checkbox (True/False).
                if (!login.Contains("@") || !login.Contains(".")) return "Erreur";
                if (!demoLogins.Contains(login))
                {
                    demoLogins.Add(login);
                    mails.Add("demo " + login);
                    Print("mail: demo registration of " + login + " (informations: " + Get(f, "mdp") + ")");
                }
                string filiere = data.Ues.Count > 0 ? data.Ues[0].Filiere : string.Empty;
                return LoginReplyV6(login, "demo", new[] { filiere }, "demo" + (demoLogins.IndexOf(login) + 1), b, "loginDemo_V6.php");
            }
            User u = FindUser(login, Get(f, "mdp"));
            if (u == null) return "Erreur";
            Session old;
            if (sessions.TryGetValue(u.Id, out old) && Alive(old)) return "Deja connecte";
            string reply = LoginReplyV6(u.Login, u.Statut, u.Filieres, u.Id, b, "loginV6.php");
            sessions[u.Id] = new Session { UserId = u.Id, Login = u.Login, Reply = reply, Opened = DateTime.UtcNow, LastSeen = DateTime.UtcNow };
            Print("session opened for " + u.Login + " (id " + u.Id + ")");
            return reply;
        }

        /// <summary>statut&lt;url&gt;filiere&lt;url&gt;f1$f2&lt;url&gt;true|false&lt;info&gt;U0&lt;url&gt;…U11&lt;url&gt;</summary>
        private string LoginV5(Dictionary<string, string> f, string b)
        {
            User u = FindUser(Get(f, "login"), Get(f, "mdp"));
            if (u == null) return "Erreur";
            bool one = u.Filieres.Length == 1;
            return u.Statut + "<url>" + (one ? u.Filieres[0] : "MULTI") + "<url>" + string.Join("$", u.Filieres) + "<url>" + (one ? "true" : "false") + "<info>" + string.Concat(V5Pages.Select(p => b + V5 + p + "<url>"));
        }

        // ---- V6 sessions and preferences ----

        private string SessionPage(Dictionary<string, string> f)
        {
            string id = Get(f, "id_login");
            Session s;
            bool found = sessions.TryGetValue(id, out s) && Alive(s);
            if (Get(f, "deconnexion") == "true")
            {
                if (found)
                {
                    sessions.Remove(id);
                    Print("session of " + s.Login + " closed (deconnexion)");
                }
                return "Deconnexion ok";
            }
            if (!found) return "Session expiree";
            s.LastSeen = DateTime.UtcNow;
            Print("session of " + s.Login + " kept alive");
            return "Session ok";
        }

        private string Reinit(Dictionary<string, string> f)
        {
            User u = data.Users.FirstOrDefault(x => x.Login == Get(f, "login"));
            if (u == null) return "Erreur";
            if (sessions.Remove(u.Id)) Print("session of " + u.Login + " closed (reinit)");
            mails.Add("reinit " + u.Login);
            Print("mail: session reset notice sent to " + u.Login);
            return "mail ok";
        }

        private string Preferences(Dictionary<string, string> f)
        {
            string id = Get(f, "id_etudiant");
            string what = Get(f, "what");
            if (what == "get")
            {
                string p;
                return preferences.TryGetValue(id, out p) ? p : "Aucune preference";
            }
            int size;
            if (what != "insert" || !int.TryParse(Get(f, "size_font"), out size)) return "Erreur";
            string value = Get(f, "mail_resultat") + "<pref>" + size + "<pref>" + Get(f, "correction_type") + "<pref>" + Get(f, "affichage_image");
            preferences[id] = value;
            Print("preferences of " + id + ": " + value);
            return "MAJ preferences";
        }

        // ---- semesters, UEs, groups, ids, questions ----

        /// <summary>S1&lt;intraText&gt;S2&lt;semUeTab&gt;UEs of S1&lt;ttt&gt;UEs of S2&lt;semUeTab&gt;tables likewise.</summary>
        private string ElementUI(Dictionary<string, string> f)
        {
            var ues = data.UesOf(Get(f, "filiere")).ToList();
            if (ues.Count == 0) return "failed";
            var sems = ues.Select(u => u.Semestre).Distinct().ToList();
            Func<Func<Ue, string>, string> perSem = pick => string.Join("<ttt>", sems.Select(s => string.Join("<intraText>", ues.Where(u => u.Semestre == s).Select(pick))));
            return string.Join("<intraText>", sems) + "<semUeTab>" + perSem(u => u.Name) + "<semUeTab>" + perSem(u => u.Table);
        }

        private IEnumerable<Question> QuestionsOf(Dictionary<string, string> f)
        {
            return data.Questions.Where(q => q.Table == Get(f, "table") && q.Ue == Get(f, "ue"));
        }

        private static string GroupOf(Question q, string critere)
        {
            return q.Get(critere == "version" ? "version" : "chapitre");
        }

        /// <summary>name&lt;nbr&gt;count then sep, for each chapter (or version) group, in data order.</summary>
        private string Groups(Dictionary<string, string> f, string sep)
        {
            string critere = Get(f, "critere");
            var groups = QuestionsOf(f).GroupBy(q => GroupOf(q, critere)).Where(g => g.Key.Length > 0);
            return string.Concat(groups.Select(g => g.Key + "<nbr>" + g.Count() + sep));
        }

        /// <summary>Up to limitte ids of the group, in random order, each followed by &lt;id&gt;.</summary>
        private string Ids(Dictionary<string, string> f)
        {
            int limit;
            if (!int.TryParse(Get(f, "limitte"), out limit)) limit = int.MaxValue;
            string critere = Get(f, "critere");
            var ids = QuestionsOf(f).Where(q => GroupOf(q, critere) == Get(f, "chapitre")).Select(q => q.Id).OrderBy(x => random.Next()).Take(Math.Max(0, limit));
            return string.Concat(ids.Select(id => id + "<id>"));
        }

        private Question FindQuestion(Dictionary<string, string> f)
        {
            return data.Questions.FirstOrDefault(q => q.Table == Get(f, "table") && q.Id == Get(f, "id"));
        }

        /// <summary>The 22 columns joined by &lt;qcm&gt;; empty for an unknown (table, id).</summary>
        private string QuestionReply(Dictionary<string, string> f)
        {
            Question q = FindQuestion(f);
            return q == null ? string.Empty : string.Join("<qcm>", q.Fields);
        }

        // ---- V6 results, history, messages, mails ----

        private string ResultsV6(Dictionary<string, string> f)
        {
            var now = DateTime.Now;
            var added = new List<string>();
            scoresV6.RemoveAll(s => s.Quiz == Get(f, "id_quizz"));
            foreach (string entry in Get(f, "questions").Split("<q>", StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = entry.Split("<score_q>");
                if (p.Length != 2) continue;
                scoresV6.Add(new ScoreV6 { Login = Get(f, "login"), Filiere = Get(f, "filiere"), Quiz = Get(f, "id_quizz"), QuestionId = p[0], Score = Num(p[1]), Time = now });
                added.Add(p[0] + "=" + Fmt(Num(p[1])));
            }
            Print("result V6: " + Get(f, "login") + " (" + Get(f, "filiere") + ") quiz " + Get(f, "id_quizz") + ": " + string.Join(", ", added));
            return "Enregistrement ok";
        }

        /// <summary>The recorded answers to a question (summary line, then one line each), or empty.</summary>
        private string History(Dictionary<string, string> f)
        {
            var list = scoresV6.Where(s => s.QuestionId == Get(f, "id_question")).ToList();
            if (list.Count == 0) return string.Empty;
            string head = list.Count + " réponse(s), score moyen " + Fmt(list.Average(s => s.Score));
            return head + "\n" + string.Join("\n", list.Select(s => s.Time.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture) + " - " + s.Login + " : " + Fmt(s.Score)));
        }

        private string MessageV6(Dictionary<string, string> f)
        {
            string m = "student " + Get(f, "id_etudiant") + ", question " + Get(f, "id_question") + ": " + Get(f, "message");
            messages.Add(m);
            Print("message V6: " + m);
            return "Message ok";
        }

        private string MailV6(Dictionary<string, string> f)
        {
            string m = "results of " + Get(f, "login") + " (" + Get(f, "filiere") + ") quiz " + Get(f, "id_quizz") + ", " + Get(f, "ue") + ", " + Get(f, "nbrQ") + " questions, score " + Get(f, "scoreBrut") + ", mark " + Get(f, "scoreFinale") + "/20";
            mails.Add(m);
            Print("mail: " + m);
            return "Mail ok";
        }

        // ---- V5 results, messages, stats ----

        private string ResultV5(Dictionary<string, string> f)
        {
            int count;
            int.TryParse(Get(f, "nombreQuestion"), out count);
            var n = new NoteV5 { Login = Get(f, "login"), Ue = Get(f, "ue"), Filiere = Get(f, "filiere"), Note = Num(Get(f, "note")), Count = count };
            notesV5.Add(n);
            Print("result V5: " + n.Login + " (" + n.Filiere + ") " + n.Ue + ": " + Fmt(n.Note) + "/20 on " + count + " questions");
            return "Enregistrement ok";
        }

        private string MessageV5(Dictionary<string, string> f)
        {
            string m = "from " + Get(f, "loginUser") + " (" + Get(f, "filiere") + "), source " + Get(f, "source") + ", " + Get(f, "ue") + ", question " + Get(f, "id") + (Get(f, "imageEnonce").Length > 0 ? ", image " + Get(f, "imageEnonce") : string.Empty) + ":\n" + Get(f, "message");
            messages.Add(m);
            Print("message V5: " + m);
            return "ok";
        }

        /// <summary>(average mark /20 weighted by question count, question count) of a student in a UE.</summary>
        private (string, int) StatOf(string login, string ue)
        {
            var list = notesV5.Where(n => n.Login == login && n.Ue == ue).ToList();
            int count = list.Sum(n => n.Count);
            return (count == 0 ? "0" : Fmt(list.Sum(n => n.Note * n.Count) / count), count);
        }

        /// <summary>ue&lt;in_ue&gt;average&lt;in_ue&gt;count&lt;ue&gt; for each UE of the filière, in order.</summary>
        private string StatsV5(Dictionary<string, string> f)
        {
            return string.Concat(data.UesOf(Get(f, "filiere")).Select(u =>
            {
                var s = StatOf(Get(f, "login"), u.Name);
                return u.Name + "<in_ue>" + s.Item1 + "<in_ue>" + s.Item2 + "<ue>";
            }));
        }

        /// <summary>what=etudiant: login&lt;photo&gt;url&lt;etud&gt; per student of the filière;
        /// what=moyenne: average£count&amp; per UE of the filière for loginEtudiant. Admin only.</summary>
        private string ClassStats(Dictionary<string, string> f)
        {
            if (Get(f, "who") != "admin") return string.Empty;
            string filiere = Get(f, "filiere");
            if (Get(f, "what") == "etudiant")
            {
                var students = data.Users.Where(u => u.Statut != "admin" && u.Filieres.Contains(filiere));
                return string.Concat(students.Select(u => u.Login + "<photo>" + u.Photo + "<etud>"));
            }
            if (Get(f, "what") == "moyenne")
            {
                return string.Concat(data.UesOf(filiere).Select(u =>
                {
                    var s = StatOf(Get(f, "loginEtudiant"), u.Name);
                    return s.Item1 + "£" + s.Item2 + "&";
                }));
            }
            return string.Empty;
        }

        // ---- V5 search and edit ----

        /// <summary>Rows of 22 &lt;qcm&gt;-joined columns, each followed by &lt;quest&gt;. Strict: every
        /// filled criterion matches; otherwise any. textCommun looks in every column.</summary>
        private string Search(Dictionary<string, string> f)
        {
            var criteria = new List<Func<Question, bool>>();
            string common = Get(f, "textCommun");
            if (common.Length > 0) criteria.Add(q => q.Fields.Any(x => Has(x, common)));
            foreach (var (field, column) in SearchFields)
            {
                string text = Get(f, field);
                if (text.Length > 0) criteria.Add(q => Has(q.Get(column), text));
            }
            if (criteria.Count == 0) return string.Empty;
            bool strict = Get(f, "what") == "critere_Strict";
            var found = data.Questions.Where(q => q.Table == Get(f, "table") && (strict ? criteria.All(c => c(q)) : criteria.Any(c => c(q))));
            return string.Concat(found.Select(q => string.Join("<qcm>", q.Fields) + "<quest>"));
        }

        private static bool Has(string field, string text)
        {
            return field.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private string Edit(Dictionary<string, string> f)
        {
            Question q = FindQuestion(f);
            string column = Get(f, "colonne");
            int index = Array.IndexOf(Question.Columns, column);
            if (q == null) return "Erreur: question " + Get(f, "id") + " introuvable dans " + Get(f, "table");
            if (index <= 0) return "Erreur: colonne inconnue " + column;
            q.Fields[index] = Get(f, "newText");
            if (column == "ue") q.Table = data.Ues.Where(u => u.Name == q.Ue).Select(u => u.Table).FirstOrDefault() ?? q.Table;
            Print("edit: question " + q.Id + " (" + q.Table + ") " + column + " = " + q.Fields[index]);
            return "Question " + q.Id + " : " + column + " modifiee";
        }
    }
}
