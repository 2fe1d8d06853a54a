/*
 * Loads a quiz from a web server through coroutines. getElementUI fetches semesters, their units
 * and each unit's table name, building semestre_Dico and table_Dico. getId fetches one chapter's
 * question ids and starts one getQCM per id, which builds a QuestionClass, starts its image
 * downloads and counts ready questions until lastQ_loaded. assignQ_Chap spreads the requested
 * question count over the selected chapters, and change_Version clears chapter data when the
 * criterion changes. Sem_Selected and Ue_Selected must name existing keys before getId,
 * nbr_Q_by_Chap or assignQ_Chap run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;


public class QuizClass : MonoBehaviour
{
    public string name_Quiz;
    private string filiere_Quiz;
    /// <summary>
    /// Endpoints by index: 1 gives the semester and unit list, 3 the question ids, 4 a single
    /// question.
    /// </summary>
    public string[] url;
    private int nbreSemestre_Quiz;
    public SemestreClass[] semTab;
    public int nbreQuestion_Quiz;
    public int nbrQuestionDisponible;
    public string sem_Selected;
    public string ue_Selected;

    public UeClass ue_selected_instance;

    public string critere;

    public Gestion_Quad gestion_Quad;

    /// <summary>
    /// Flags polled by callers: quizzLoaded after getElementUI ends, even on error; lastQ_loaded
    /// once nbrQ_loaded reaches NbreQuestion_Quiz.
    /// </summary>
    public bool quizzLoaded = false;
    public bool lastQ_loaded = false;
    public int nbrQ_loaded = 0;

    public bool correctionDirect;
    public bool justif;
    public QuestionClass[] questionTab;
    public static float score_brut;
    public static float score_final;
    public bool mail_sended = false;

    /// <summary>
    /// Separators inside server replies, passed to Regex.Split as patterns; these tags contain no
    /// regex metacharacters, so they match literally.
    /// </summary>
    string splitUIsemUeTab = "<semUeTab>";
    string splitIntraText = "<intraText>";
    string splitTTT = "<ttt>";
    string splitId = "<id>";
    string splitQcm = "<qcm>";
    string splitImg = "<img>";

    public Dictionary<string, SemestreClass> semestre_Dico = new Dictionary<string, SemestreClass>();
    public Dictionary<string, string> table_Dico = new Dictionary<string, string>();
    public List<string> chap_Selected_List = new List<string>();
    public List<int> id_Q = new List<int>();


    public QuizClass() { }
    public QuizClass(QuizClass source, QuizClass cible)
    {
        cible = source;
    }


    public string Name_Quiz {
        get { return name_Quiz; }
        set { name_Quiz = value; }
    }

    public string Filiere_Quiz {
        get { return filiere_Quiz; }
        set { filiere_Quiz = value; }
    }

    public int NbreQuestion_Quiz {
        get { return nbreQuestion_Quiz; }
        set { nbreQuestion_Quiz = value; }
    }

    public int NbreSemestre_Quiz {
        get { return nbreSemestre_Quiz; }
        set { nbreSemestre_Quiz = value; }
    }

    public int NbrQuestionDisponible {
        get { return nbrQuestionDisponible; }
        set { nbrQuestionDisponible = value; }
    }
    public string Sem_Selected {
        get { return sem_Selected; }
        set { sem_Selected = value; }
    }
    public string Ue_Selected {
        get { return ue_Selected; }
        set { ue_Selected = value; }
    }


    private void taille_semTab(int taille)
    {
        semTab = new SemestreClass[taille];

        for(int i=0; i<semTab.Length; i++)
        {
            semTab[i] = new SemestreClass();
        }
    }


    /// <summary>
    /// Expects three parts split by the semUeTab tag: semester names, then per semester a
    /// ttt-separated block of unit names, then a matching block of table names. Example: semesters
    /// "S1&lt;intraText&gt;S2" with units "A&lt;intraText&gt;B&lt;ttt&gt;C" gives S1 holding A and
    /// B and S2 holding C, each unit paired with the table name at the same position.
    /// </summary>
    public IEnumerator getElementUI(string filiere, QuizClass quiz)
    {

        WWWForm form = new WWWForm();
        form.AddField("filiere", filiere);
        WWW www = new WWW(url[1], form);
        yield return www;

        if (www.error != null)
        {
            Debug.Log("Mess erreur sur QuizClass.getElementUI : " + www.error.ToString());
        }
        else
        if ((www.text != "failed") && (www.text != "<HTML></HTML> ()"))
        {
            string returnedString = (www.text).ToString();
            string[] temp1 = Regex.Split(returnedString, splitUIsemUeTab);
            string[] tempSem = Regex.Split(temp1[0], splitIntraText);
            string[] tempUeTab = Regex.Split(temp1[1], splitTTT);
            string[] tempTableTab = Regex.Split(temp1[2], splitTTT);


            // Written to the quiz argument, while the dictionaries below belong to this instance.
            quiz.NbreSemestre_Quiz = tempSem.Length;

            for (int i = 0; i < tempSem.Length; i++)
            {
                // Dictionary.Add throws on a repeated key, so semester names must be unique, and
                // unit names must be unique across all semesters for table_Dico.
                semestre_Dico.Add(tempSem[i], new SemestreClass());
                semestre_Dico[tempSem[i]].Name_Sem = tempSem[i];

                string[] tempUe = Regex.Split(tempUeTab[i], splitIntraText);
                semestre_Dico[tempSem[i]].NbrUe_Sem = tempUe.Length;

                string[] tempTable = Regex.Split(tempTableTab[i], splitIntraText);

                for (int j = 0; j < tempUe.Length; j++)
                {

                    semestre_Dico[tempSem[i]].ue_Dico.Add(tempUe[j], new UeClass());
                    semestre_Dico[tempSem[i]].ue_Dico[tempUe[j]].Name_Ue = tempUe[j];
                    semestre_Dico[tempSem[i]].ue_Dico[tempUe[j]].Table_Ue = tempTable[j];

                    table_Dico.Add(tempUe[j], tempTable[j]);

                    // Only the first unit of each semester stores its own name in First_ue, and it
                    // is set on that unit object.
                    if (j == 0)
                    {
                        semestre_Dico[tempSem[i]].ue_Dico[tempUe[j]].First_ue = tempUe[j];
                    }
                }
               
            }

        }
        else
        {
            Debug.Log("Recharge car la page affiche: " + www.text);
        }
        // The wait runs after every outcome, so quizzLoaded is set even after an error.
        yield return new WaitForSeconds(0.3f);
        quizzLoaded = true;

    }

    //On recupere la liste d'id pour notre quizz
    public IEnumerator getId(bool gettingId, string chapitre, string tableCible, int limitte)
    {
        // Does nothing when gettingId is true. Expects ids each followed by the id tag; the last
        // split piece is the text after the final tag and is skipped. Questions are fetched in
        // parallel, so id_loaded turns true before they arrive.
        if (gettingId == false)
        {
            WWWForm form = new WWWForm();
            form.AddField("table", tableCible);
            form.AddField("ue", ue_Selected);
            form.AddField("chapitre", chapitre);
            form.AddField("limitte", limitte);
            form.AddField("critere", critere);
            WWW www = new WWW(url[3], form);
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error.ToString());
                Debug.Log("Les id ont été rechargé");
                gettingId = false;

            }
            else
            if ((www.text != "failed") && (www.text != "<HTML></HTML> ()"))
            {
                string returnedString = (www.text).ToString();
                string[] dataTab = Regex.Split(returnedString, splitId);

                // Throws KeyNotFoundException unless the chapter was loaded into the selected unit
                // beforehand.
                var chap_Instance = semestre_Dico[Sem_Selected].ue_Dico[Ue_Selected].chap_Dico[chapitre];


                for (int i = 0; i < dataTab.Length - 1; i++)
                {
                    // int.Parse throws on a non-numeric piece, ending this coroutine after the
                    // earlier ids were already added and their fetches started.
                    int temp_Id = int.Parse(dataTab[i]);
                    chap_Instance.id_List_Chap.Add(temp_Id);


                    StartCoroutine(getQCM(tableCible, temp_Id, chap_Instance));

                }
                chap_Instance.id_loaded = true;
            }
            else
            {
                Debug.Log("Recharge car la page affiche: " + www.text);
                gettingId = false;
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Fetches one question by id and expects at least 21 qcm-separated fields in the fixed order
    /// assigned below. On a network error or a 'failed' or empty-HTML reply, it starts a fresh copy
    /// of itself for the same id, with no retry limit.
    /// </summary>
    public IEnumerator getQCM(string tableCible, int id, ChapitreClass chap_Instance)
    {
        WWWForm form = new WWWForm();
        form.AddField("table", tableCible);
        form.AddField("id", id);
        WWW www = new WWW(url[4], form);

        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error.ToString());
            Debug.Log("La question " + id.ToString() + "à été rechargé");
            StartCoroutine(getQCM(tableCible, id, chap_Instance));
            yield break;
        }
        else
        if ((www.text != "failed") && (www.text != "<HTML></HTML> ()") && (www.text != "<HTML></HTML>"))
        {
            string returnedString = (www.text).ToString();


            string[] values = Regex.Split(returnedString, splitQcm);


            QuestionClass question = new QuestionClass();
            question.Id = values[0];
            question.Ue = values[1];
            question.Chapitre = values[2];
            question.Enonce = values[3];
            question.Image = values[4];
            question.Item[0] = values[5];
            question.Item[1] = values[6];
            question.Item[2] = values[7];
            question.Item[3] = values[8];
            question.Item[4] = values[9];
            question.Reponse = values[10];
            question.Justification = values[11];
            question.Auteur = values[12];
            question.Annee = values[13];
            question.Statut = values[14];
            question.Version = values[15];
            question.Type = values[16];
            question.Groupe = values[17];
            question.GroupeID = values[18];
            question.Source = values[19];
            question.Niveau = values[20];

            question.chap_Instance = chap_Instance;

            // A retried id overwrites the earlier entry instead of throwing on Add.
            if (chap_Instance.questionDico_inChap.ContainsKey(id))
            {
                chap_Instance.questionDico_inChap[id] = question;
            }
            else
            {
                chap_Instance.questionDico_inChap.Add(id, question);
            }

            question.text_loaded = true;


            bool isImage = false;
            // A value containing the img tag is split and each part downloaded into slots 0, 1,
            // and so on; otherwise the whole value goes to slot 0. StartCoroutine runs getImage
            // only up to its first yield, so each increment lands before that download can be
            // counted.
            if (question.Image != null && question.Image != string.Empty) {

                int temp = 1;

                if (question.Image.Contains(splitImg))
                {

                    string[] tempImgTab = Regex.Split(question.Image, splitImg);
                    temp = tempImgTab.Length;

                    for (int j = 0; j < temp; j++)
                    {
                        StartCoroutine(question.getImage(tempImgTab[j], j));
                        question.nbrImageToLoad += 1;
                    }
                }
                 else
                {
                    StartCoroutine(question.getImage(question.Image, 0));
                    question.nbrImageToLoad += 1;
                }
                isImage = true;
            }

            // The statement and each of the five items are checked for the web-address marker. A
            // match is rewritten by gestion_Quad.newItemQuad, which receives the question, and
            // adds one more image to wait for.
            if (question.Enonce.Contains("$http://www")) {
                question.Enonce = gestion_Quad.newItemQuad(question.Enonce, question);
                question.nbrImageToLoad += 1;
                isImage = true;
            }
            for (int j = 0; j < 5; j++) {
                if (question.Item[j].Contains("$http://www")) {
                    question.Item[j] = gestion_Quad.newItemQuad(question.Item[j], question);
                    question.nbrImageToLoad += 1;
                    isImage = true;
                }
            }
            // With no image the question is ready at once; otherwise this waits until the
            // finished-image count matches the expected one, so nbrQ_loaded counts only fully
            // ready questions.
            if (!isImage) {
                chap_Instance.questionDico_inChap[id].question_Ready = true;

            } else {
                yield return new WaitUntil(() => question.Question_Ready == true);
            }

            nbrQ_loaded++;
            // Equality means lastQ_loaded turns true only if the number of questions fetched
            // equals NbreQuestion_Quiz exactly, after any lowering by assignQ_Chap.
            if (nbrQ_loaded == NbreQuestion_Quiz)
            {
                lastQ_loaded = true;
            }

        }
        else
        {
            Debug.Log("La page affiche: " + www.text + ",la question " + id.ToString() + "à été rechargé");
            StartCoroutine(getQCM(tableCible, id, chap_Instance));
        }
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Searches the semTab and ueTab arrays, not the dictionaries. If several units match, the last
    /// one wins; with no match, ue_selected_instance ends as a fresh empty UeClass.
    /// </summary>
    public void elementSelected(string semestre, string ue)
    {
        for (int i = 0; i < semTab.Length; i++)
        {
            if (semTab[i].Name_Sem == semestre)
            {
                for (int j = 0; j < semTab[i].ueTab.Length; j++)
                {
                    if (semTab[i].ueTab[j].Name_Ue == ue)
                    {
                        ue_selected_instance = new UeClass();
                        ue_selected_instance = semTab[i].ueTab[j];
                        Debug.Log(ue_selected_instance.Name_Ue);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only marks the listed chapters as selected; it never clears chapters left off the list.
    /// </summary>
    public void nbr_Q_by_Chap()
    {

        foreach (var elem in chap_Selected_List)
        {
            semestre_Dico[Sem_Selected].ue_Dico[Ue_Selected].chap_Dico[elem].Selected_Chap = true;
        }
    }

    /// <summary>
    /// Splits NbreQuestion_Quiz evenly, capping each chapter at its total and pooling the shortfall
    /// and the remainder in extra_Q, which is then handed out one question per chapter per pass.
    /// Example: 10 questions over chapters holding 2, 10 and 10 gives 3 each, the first capped at
    /// 2, so extra_Q is 1 + 1 = 2; one pass raises the others to 4, for 2 + 4 + 4 = 10. An empty
    /// selection throws DivideByZeroException.
    /// </summary>
    public void assignQ_Chap()
    {
        int nbrChap = chap_Selected_List.Count;
        int newNbreQ = NbreQuestion_Quiz / nbrChap;
        int extra_Q = NbreQuestion_Quiz - (newNbreQ * nbrChap);

        foreach (var elem in chap_Selected_List)
        {
            ChapitreClass chap_tempInstance = semestre_Dico[Sem_Selected].ue_Dico[Ue_Selected].chap_Dico[elem];

            if (chap_tempInstance.NbrQuestionTotal_Chap >= newNbreQ)
            {
                chap_tempInstance.NbrQ_Selected_Chap = newNbreQ;
            }
            else
            {

                chap_tempInstance.NbrQ_Selected_Chap = chap_tempInstance.NbrQuestionTotal_Chap;
                extra_Q += newNbreQ - chap_tempInstance.NbrQ_Selected_Chap;
            }


        }

        // i keeps extra_Q from before each pass, so the loop ends after a pass that places nothing:
        // extra_Q is 0, or every chapter is full. If the selected chapters together hold fewer
        // questions than requested, the quiz is cut to what they hold.
        for (int i = -1; i != extra_Q;)
        {
            i = extra_Q;
            foreach (var elem in chap_Selected_List)
            {
                ChapitreClass chap_tempInstance = semestre_Dico[Sem_Selected].ue_Dico[Ue_Selected].chap_Dico[elem];

                if (extra_Q > 0)
                {

                    if (chap_tempInstance.NbrQuestionTotal_Chap >= chap_tempInstance.NbrQ_Selected_Chap + 1)
                    {
                        chap_tempInstance.NbrQ_Selected_Chap += 1;
                        extra_Q--;
                    }
                }
            }
        }
        NbreQuestion_Quiz -= extra_Q;
    }

    /// <summary>
    /// Stores the new criterion, drops the chapter selection and every unit's chapters, and resets
    /// chap_loaded, so chapter data must be fetched again; semesters and units stay loaded.
    /// </summary>
    public void change_Version(string new_version)
    {
        critere = new_version;
        chap_Selected_List.Clear();

        foreach (KeyValuePair<string, SemestreClass> semester in semestre_Dico)
        {
            foreach (KeyValuePair<string, UeClass> ue in semester.Value.ue_Dico)
            {
                ue.Value.chap_Dico.Clear();
                ue.Value.chap_loaded = false;
            }
        }
    }
}
