// Scene session: the test screens (session image/login test, TestHT, CopyPaste, RefreshGpQuestion,
// GestionPanelTest and ConnexionClass) side by side under the Canvas.
using Candlelight.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static class Scene_session
    {
        public static void Build()
        {
            GameObject canvas = Player.Build.Go("Canvas");

            // session: image from a URL, fitted in one panel, native size and slider zoom in the other
            GameObject ecran = Player.Build.Go("Session", canvas);
            session s = ecran.AddComponent<session>();
            s.input = Player.Build.Input("URL", ecran);
            Player.Build.Button("ChargerImage", ecran, "Charger l'image", s.testImage);
            Player.Build.Button("TailleNative", ecran, "Taille native", s.ajustsize);
            Player.Build.Button("GetLogin", ecran, "Login enregistré", s.getlogin);
            s.text = Player.Build.Text("Login", ecran);
            s.panelImageParent = Panel("PanelImage", ecran);
            s.rawImage = Player.Build.RawImage("Image", s.panelImageParent.gameObject);
            s.panelRawImage = (RectTransform)s.rawImage.transform;
            s.panelImageParent2 = Panel("PanelImage2", ecran);
            s.rawImage2 = Player.Build.RawImage("Image2", s.panelImageParent2.gameObject);
            s.panelRawImage2 = (RectTransform)s.rawImage2.transform;
            Slider zoom = Player.Build.Slider("Zoom", ecran, 1, 4);
            zoom.onValueChanged.AddListener(v => s.zoom(zoom));
            s.slider = zoom;

            // TestHT: registers the "teststyle" quad and text style on the style asset
            TestHT testHT = Player.Build.Go("TestHT", canvas).AddComponent<TestHT>();
            testHT.styleSheet = new HyperTextStyles();
            testHT.newSprite = Player.Build.Sprite("teststyle", 28, 28);

            // CopyPaste: clipboard import/export and the TEXDraw copy
            GameObject cp = Player.Build.Go("CopyPaste", canvas);
            CopyPaste copyPaste = cp.AddComponent<CopyPaste>();
            copyPaste.input = Player.Build.Input("Texte", cp);
            copyPaste.td = Player.Build.Go("TEXDraw", cp).AddComponent<TEXDraw>();
            Player.Build.Button("Importer", cp, "Importer", copyPaste.import);
            Player.Build.Button("Exporter", cp, "Exporter", copyPaste.export);
            Player.Build.Button("AssignTD", cp, "Vers TEXDraw", copyPaste.assignTD);

            // RefreshGpQuestion: a button adds three group panels
            GameObject groupes = Player.Build.Go("Groupes", canvas);
            RefreshGpQuestion refresh = groupes.AddComponent<RefreshGpQuestion>();
            GameObject groupe = Player.Build.Prefab(Player.Build.Go("GroupeQuestion"));
            Player.Build.Text("Titre", groupe, "Groupe de questions");
            Wire.Set(refresh, "panel_Question", Player.Build.Go("PanelQuestion", groupes).transform);
            Wire.Set(refresh, "prefab_GroupeQuestion", groupe);
            Player.Build.Button("AjouterGroupes", groupes, "3 groupes", () => refresh.new_GrpQuestion(3));

            // GestionPanelTest shows a question's id and first image; ConnexionClass loads images into a question
            GameObject panelTest = Player.Build.Go("PanelTest", canvas);
            GestionPanelTest gpt = panelTest.AddComponent<GestionPanelTest>();
            gpt.textID = Player.Build.Text("ID", panelTest);
            gpt.image = Player.Build.RawImage("Image", panelTest);
            Player.Build.Go("Connexion", canvas).AddComponent<ConnexionClass>();
        }

        static RectTransform Panel(string name, GameObject parent)
        {
            RectTransform rt = (RectTransform)Player.Build.Go(name, parent).transform;
            rt.sizeDelta = new Vector2(400, 300);
            return rt;
        }
    }
}
