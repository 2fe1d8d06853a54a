/*
 * Checks quiz rules that run without the server: assignQ_Chap's share of questions per chapter,
 * seconde_to_minSec's format, and how AnimationHelper coroutines update, complete and cancel. Each
 * test calls Host.Reset first so it starts from a reset engine state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Qcm.Tests
{
    // Own-code rules that need no server.
    public class RulesTests
    {
        /// <summary>
        /// Builds semester S1 with one UE1 that holds a chapter c0, c1, ... for each dispo entry,
        /// each offering that many questions. It selects them all, asks for nbreQ, and returns each
        /// chapter's NbrQ_Selected_Chap in selection order.
        /// </summary>
        static int[] assign(int nbreQ, params int[] dispo)
        {
            Host.Reset();
            var quiz = new GameObject("quiz").AddComponent<QuizClass>();
            var ue = new UeClass();
            quiz.semestre_Dico["S1"] = new SemestreClass();
            quiz.semestre_Dico["S1"].ue_Dico["UE1"] = ue;
            quiz.Sem_Selected = "S1";
            quiz.Ue_Selected = "UE1";
            quiz.NbreQuestion_Quiz = nbreQ;
            for (int i = 0; i < dispo.Length; i++)
            {
                ue.chap_Dico["c" + i] = new ChapitreClass { NbrQuestionTotal_Chap = dispo[i] };
                quiz.chap_Selected_List.Add("c" + i);
            }
            quiz.assignQ_Chap();
            return quiz.chap_Selected_List.Select(c => ue.chap_Dico[c].NbrQ_Selected_Chap).ToArray();
        }

        [Fact]
        public void AssignQChap_SplitsEvenly() => Assert.Equal(new[] { 3, 3, 3 }, assign(9, 10, 10, 10));

        /// <summary>
        /// Chapters offering 10, 2 and 10 share 10 questions: the small one gives all 2 it has, and
        /// the other 8 split 4 and 4.
        /// </summary>
        [Fact]
        public void AssignQChap_SmallChapterGivesItsShortfallToOthers() => Assert.Equal(new[] { 4, 2, 4 }, assign(10, 10, 2, 10));

        [Theory]
        [InlineData(0, "0s")]
        [InlineData(60, "1min 0s")]
        public void SecondeToMinSec(int sec, string attendu)
        {
            Host.Reset();
            var go = new GameObject("pref");
            // An inactive object does not run Awake when the component is added, so only the
            // formatting method is exercised.
            go.SetActive(false);
            Assert.Equal(attendu, go.AddComponent<preferences>().seconde_to_minSec(sec));
        }

        [Fact]
        public void Animate_UpdatesUpToOneThenCompletesOnce_AcrossSceneLoad()
        {
            Host.Reset();
            Host.RegisterScene("autre", () => { });
            var ts = new List<float>();
            int fin = 0;
            // Expected: one completion despite the scene load, a last update of exactly 1, the
            // value 1 passed only once, and updates strictly rising.
            AnimationHelper.Animate(Time.time, 0.1f, t => ts.Add(t), () => fin++);
            Host.Step();
            SceneManager.LoadScene("autre");
            Host.RunSeconds(0.5f);
            Assert.Equal(1, fin);
            Assert.Equal(1f, ts.Last());
            Assert.Equal(1, ts.Count(t => t == 1f));
            for (int i = 1; i < ts.Count; i++)
            {
                Assert.True(ts[i] > ts[i - 1]);
            }
        }

        [Fact]
        public void Cancel_StopsWithoutCompleteAndSetsNull()
        {
            Host.Reset();
            int updates = 0, fin = 0;
            Coroutine c = AnimationHelper.Animate(Time.time, 0.2f, t => updates++, () => fin++);
            Host.RunSeconds(0.06f);
            // Cancelling 0.06 s into a 0.2 s animation must null the handle through ref and stop
            // both the updates and the completion.
            AnimationHelper.Cancel(ref c);
            Assert.Null(c);
            int avant = updates;
            Host.RunSeconds(0.5f);
            Assert.Equal(avant, updates);
            Assert.Equal(0, fin);
        }

        [Fact]
        public void Cancel_FromInsideCompleteIsSafe()
        {
            Host.Reset();
            var log = new List<string>();
            var ancien = Host.Log;
            // Any engine log message during the self-cancel is captured, and none is expected; the
            // old logger is put back in finally.
            Host.Log = s => log.Add(s);
            try
            {
                int fin = 0;
                Coroutine c = null;
                c = AnimationHelper.Animate(Time.time, 0.05f, t => { }, () =>
                {
                    AnimationHelper.Cancel(ref c);
                    fin++;
                });
                Host.RunSeconds(0.3f);
                Assert.Equal(1, fin);
                Assert.Null(c);
                Assert.Empty(log);
                AnimationHelper.Animate(Time.time, 0.05f, t => { }, () => fin++);
                Host.RunSeconds(0.3f);
                Assert.Equal(2, fin);
            }
            finally
            {
                Host.Log = ancien;
            }
        }
    }
}
