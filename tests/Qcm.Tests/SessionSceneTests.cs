/*
 * Drives the session scene through the player and checks its test screens: image loading with zoom
 * and placement, the login read back from the encrypted PlayerPrefs file, a hypertext style sheet,
 * clipboard copy and paste, question group panels, and an image fetched by ConnexionClass. Screens
 * are read as text from the show command.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Candlelight.UI;
using UnityEngine;
using Xunit;

namespace Qcm.Tests
{
    // Scene session: the test screens.
    public class SessionSceneTests : PlayerTest
    {
        /// <summary>
        /// Escaping makes the parentheses in names such as GroupeQuestion(Clone) match literally.
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void DefaultImage_LoadsFittedAndZoomed()
        {
            var p = Start("session");
            Assert.Contains("Image affichée", p.Run("click ChargerImage"));
            p.Run("set Zoom 3");
            string screen = p.Run("show");
            Assert.Contains("PanelImage/Image  raw 1006 8x8\n", screen);
            Assert.Contains("PanelImage2/Image2  raw 1006 8x8  scale 3\n", screen);
            // Zoom 3 is expected as a scale on Image2, while its sizeDelta stays 8 by 8.
            Assert.Equal(new Vector2(8, 8), ((RectTransform)GameObject.Find("Image2").transform).sizeDelta);

            // An image taller than its panel is offset from the panel by half the overflow, the same on a reload.
            RectTransform panel = (RectTransform)GameObject.Find("PanelImage").transform;
            // With the panel 4 high and the image 8 high, the overflow is 4, so the image's y is
            // expected at the panel's 100 plus 2.
            panel.sizeDelta = new Vector2(400, 4);
            panel.position = new Vector3(0, 100, 0);
            p.Run("click ChargerImage");
            p.Run("click ChargerImage");
            Assert.Equal(102f, GameObject.Find("Image").transform.position.y);
        }

        [Fact]
        public void GetLogin_ShowsLoginReadBackFromEncryptedFile()
        {
            var p = Start("session");
            // The file must hold the key login but not the plain value Sam; GetLogin is expected
            // to print Sam, read back through decryption.
            string file = File.ReadAllText(Server.PrefsFile);
            Assert.Contains("login", file);
            Assert.DoesNotContain("Sam", file);
            Assert.Equal("Sam\n", p.Run("click GetLogin"));
            Assert.Contains("Login  \"Sam\"", p.Run("show"));
        }

        [Fact]
        public void TestHT_RegistersTeststyle()
        {
            // Exactly one quad style and one text style are expected, both named teststyle, with
            // the quad scaled by 2.
            Start("session");
            var sheet = GameObject.Find("TestHT").GetComponent<TestHT>().styleSheet;
            var quads = new List<HyperTextStyles.Quad>();
            var texts = new List<HyperTextStyles.Text>();
            sheet.GetQuadStyles(quads);
            sheet.GetCustomTextStyles(texts);
            var quad = Assert.Single(quads);
            Assert.Equal("teststyle", quad.ClassName);
            Assert.Equal(2f, quad.SizeScalar);
            Assert.Equal("teststyle", Assert.Single(texts).Tag);
        }

        [Fact]
        public void CopyPaste_ImportExportAndAssignTD()
        {
            var p = Start("session");
            // Importer puts the field's text on the system clipboard. After the field changes to
            // autre, Exporter is expected to restore x^2 and AssignTD to copy it into TEXDraw.
            p.Run("type Texte x^2");
            p.Run("click Importer");
            Assert.Equal("x^2", GUIUtility.systemCopyBuffer);
            p.Run("type Texte autre");
            p.Run("click Exporter");
            p.Run("click AssignTD");
            string screen = p.Run("show");
            Assert.Contains("Texte  input \"x^2\"", screen);
            Assert.Contains("TEXDraw  tex \"x^2\"", screen);
        }

        [Fact]
        public void RefreshGpQuestion_AddsGroupPanels()
        {
            var p = Start("session");
            Assert.Equal(0, Count(p.Run("show"), "GroupeQuestion(Clone)"));
            p.Run("click AjouterGroupes");
            string screen = p.Run("show");
            Assert.Equal(3, Count(screen, "GroupeQuestion(Clone)/Titre  \"Groupe de questions\""));
            Assert.Contains("  PanelQuestion/\n", screen);
        }

        [Fact]
        public void ConnexionClassImage_ShownByGestionPanelTest()
        {
            var p = Start("session");
            var question = new QuestionClass { Id = "55" };
            var connexion = GameObject.Find("Connexion").GetComponent<ConnexionClass>();
            // getImage runs as a coroutine on the Connexion component. wait 0 lets it finish and
            // returns its log line, after which assigneElement shows the question's id and image.
            connexion.StartCoroutine(connexion.getImage("http://www.qcm.test/images/q1.png", question, 0));
            Assert.Contains("L'image n°0 a ete chargé par la Class et son nom est:q1", p.Run("wait 0"));
            GameObject.Find("PanelTest").GetComponent<GestionPanelTest>().assigneElement(question);
            string screen = p.Run("show");
            Assert.Contains("  PanelTest/\n    ID  \"55\"\n    Image  raw q1 8x8\n", screen);
        }
    }
}
