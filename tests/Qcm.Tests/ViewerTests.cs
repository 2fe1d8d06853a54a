/*
 * Runs the question_getOne scene, where a typed id fetches one question. Checks are made on its
 * screen dump and on the quad styles registered in the Canvas's Gestion_Quad style sheet.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Candlelight.UI;
using UnityEngine;
using Xunit;

namespace Qcm.Tests
{
    // Scene question_getOne: a typed id fetches and shows one question.
    public class ViewerTests : PlayerTest
    {
        /// <summary>
        /// Returns the same session, so a dump can follow directly.
        /// </summary>
        Player.Session Ask(Player.Session p, string id)
        {
            Do(p, "type Id " + id);
            Do(p, "click Afficher");
            return p;
        }

        static List<HyperTextStyles.Quad> Quads()
        {
            var list = new List<HyperTextStyles.Quad>();
            // The list is built anew on each call, from the style sheet's current quads.
            GameObject.Find("Canvas").GetComponent<Gestion_Quad>().styleSheet.GetQuadStyles(list);
            return list;
        }

        [Fact]
        public void TypedId_ShowsQuestionWithItsImages()
        {
            var p = Ask(Start("question_getOne"), "48");
            string screen = Do(p, "show");
            Assert.Contains("(Id = 48)", screen);
            Assert.Contains("\"Quel montage est correct ?\"", screen);
            Assert.Contains("Image_1  raw q2 8x8", screen);
            Assert.Contains("Montage <http___www_qcm_test_images_q1_png>", screen);
            // Question 48 registers exactly one quad, for the q1 image, with an 8-pixel-wide
            // sprite.
            var quad = Assert.Single(Quads());
            Assert.Equal("http___www_qcm_test_images_q1_png", quad.ClassName);
            Assert.Equal(8, quad.Sprite.texture.width);
        }

        [Fact]
        public void SecondId_ShowsTheOtherQuestion()
        {
            var p = Ask(Start("question_getOne"), "44");
            Assert.Contains("Image_1  raw q1 8x8", Do(p, "show"));
            string screen = Ask(p, "45").Run("show");
            Assert.Contains("(Id = 45)", screen);
            Assert.Contains("Item_A  \"Courbe 1\"", screen);
            // After question 45, no raw image is left from 44.
            Assert.DoesNotContain("raw ", screen);
            Assert.Contains(Quads(), q => q.ClassName == "http___www_qcm_test_images_q2_png" && q.Sprite != null);
        }
    }
}
