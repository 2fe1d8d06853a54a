// Scene resultats: the Canvas with driveResultats, its score texts, the question row prefab and the
// stats and new-quiz buttons.
using Candlelight.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static class Scene_resultats
    {
        /// <summary>
        /// driveResultats sits on the Canvas and gets three texts and the row template. Only the
        /// title has text at build time; both score texts start empty.
        /// </summary>
        public static void Build()
        {
            GameObject canvas = Scene_Login2.Canvas();
            CanvasGestionV6 canvasGestion = canvas.AddComponent<CanvasGestionV6>();
            driveResultats resultats = canvas.AddComponent<driveResultats>();

            GameObject contenu = Player.Build.Go("Contenu", canvas);
            Wire.Set(resultats, "text", Ht("Titre", contenu, "Résultats"));
            Wire.Set(resultats, "scoreBrut_HT", Ht("ScoreBrut", contenu));
            Wire.Set(resultats, "scoreSur20_HT", Ht("ScoreSur20", contenu));
            // This holder is handed over by its RectTransform, so Go must have given it one.
            GameObject panel = Player.Build.Go("Panel_Questions", contenu);
            Wire.Set(resultats, "panelQuestion", panel.GetComponent<RectTransform>());

            GameObject boutons = Player.Build.Go("Boutons", contenu);
            Player.Build.Button("Stats", boutons, "Statistiques", resultats.go_stats);
            Player.Build.Button("Nouveau_QCM", boutons, "Nouveau QCM", resultats.new_QCM);

            // Row: the button on the row, its texts (statement, score) and three images, the third coloured by score.
            GameObject ligne = Player.Build.Prefab(new GameObject("Question_Resultat"));
            ligne.AddComponent<Image>();
            ligne.AddComponent<Button>();
            Ht("Enonce", ligne);
            // Enonce_TEX starts inactive, like the TEXDraw views in question_2.
            Player.Build.Go("Enonce_TEX", ligne, false).AddComponent<TEXDraw>();
            Player.Build.Image("Icone", ligne);
            // Valeur is a child of the Score image's object, not of the row itself.
            Ht("Valeur", Player.Build.Image("Score", ligne).gameObject);
            resultats.prefabQ = ligne;

            canvasGestion.tabElement = new GameObject[] { contenu };
            // ligne is passed next to canvas because it was created with no parent, so styling the
            // Canvas alone would not reach it.
            Scene_Login2.Styles(canvas, ligne);
        }

        static HyperText Ht(string name, GameObject parent, string text = "")
        {
            HyperText t = Player.Build.Go(name, parent).AddComponent<HyperText>();
            t.text = text;
            return t;
        }
    }
}
