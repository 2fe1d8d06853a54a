// Scene question_getOne: the single-question viewer (question_getOne with its id input and show button,
// Gestion_Quad with the style asset, one DriveQuestionAffiche layout as in question_2).
using Candlelight.UI;
using UnityEngine;

namespace Player.Scenes
{
    public static class Scene_question_getOne
    {
        public static void Build()
        {
            GameObject canvas = Player.Build.Go("Canvas");
            Gestion_Quad quad = canvas.AddComponent<Gestion_Quad>();
            quad.styleSheet = new HyperTextStyles();

            question_getOne viewer = canvas.AddComponent<question_getOne>();
            viewer.gestion_Quad = quad;
            GameObject recherche = Player.Build.Go("Recherche", canvas);
            viewer.input = Player.Build.Input("Id", recherche);
            Player.Build.Button("Afficher", recherche, "Afficher", viewer.go_QID);

            GameObject layout = Scene_question_2.BuildLayout("Question", canvas, null);
            viewer.driveQuestionAffiche = layout.GetComponent<DriveQuestionAffiche>();
            Player.Build.Styles(quad.styleSheet, canvas);
        }
    }
}
