// Stand-in quiz server: the data files (filières and UEs, users, questions) it loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuizServer
{
    internal sealed class Ue
    {
        public string Filiere, Semestre, Name, Table;
    }

    internal sealed class User
    {
        public string Login, Mdp, Statut, Id, Photo;
        public string[] Filieres;
    }

    internal sealed class Question
    {
        /// <summary>Column names in reply order; V5 edit (U11) names a column by these.</summary>
        public static readonly string[] Columns = { "id", "ue", "chapitre", "question", "image", "itemA", "itemB", "itemC", "itemD", "itemE", "reponse", "justification", "auteur", "annee", "statut", "version", "type", "groupe", "groupeID", "source", "niveau", "dateAjout" };
        public string[] Fields;
        public string Table;
        public string Id { get { return Fields[0]; } }
        public string Ue { get { return Fields[1]; } }
        public string Get(string column) { return Fields[Array.IndexOf(Columns, column)]; }
    }

    internal sealed class Data
    {
        public string Dir;
        public List<Ue> Ues = new List<Ue>();
        public List<User> Users = new List<User>();
        public List<Question> Questions = new List<Question>();

        public static Data Load(string dir)
        {
            var d = new Data { Dir = dir };
            foreach (var f in Rows(dir, "filieres.txt", 4))
            {
                d.Ues.Add(new Ue { Filiere = f[0], Semestre = f[1], Name = f[2], Table = f[3] });
            }
            foreach (var f in Rows(dir, "users.txt", 6))
            {
                d.Users.Add(new User { Login = f[0], Mdp = f[1], Statut = f[2], Filieres = f[3].Split('$'), Id = f[4], Photo = f[5] });
            }
            foreach (var f in Rows(dir, "questions.txt", Question.Columns.Length))
            {
                var ue = d.Ues.FirstOrDefault(u => u.Name == f[1]);
                if (ue == null) throw new InvalidDataException("questions.txt: question " + f[0] + " names an unknown UE: " + f[1]);
                d.Questions.Add(new Question { Fields = f, Table = ue.Table });
            }
            return d;
        }

        /// <summary>Lines of a '|'-separated file, '#' comments and blank lines skipped.</summary>
        private static IEnumerable<string[]> Rows(string dir, string file, int count)
        {
            int n = 0;
            foreach (string line in File.ReadAllLines(Path.Combine(dir, file)))
            {
                n++;
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                string[] f = line.Split('|');
                if (f.Length != count) throw new InvalidDataException(file + ":" + n + ": " + f.Length + " fields, " + count + " expected");
                yield return f;
            }
        }

        public IEnumerable<Ue> UesOf(string filiere)
        {
            return Ues.Where(u => u.Filiere == filiere);
        }
    }
}
