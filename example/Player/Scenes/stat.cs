// Scene stat: its Canvas with CanvasGestionV6, the top bar placed in it, and its content.
using UnityEngine;

namespace Player.Scenes
{
    public static class Scene_stat
    {
        public static void Build()
        {
            GameObject canvas = Scene_Login2.Canvas();
            CanvasGestionV6 canvasGestion = canvas.AddComponent<CanvasGestionV6>();
            Scene_Login2.Colored("Fond", canvas, "bleu");
            Scene_Login2.BarreHaute(canvas);
            GameObject contenu = Player.Build.Go("Contenu", canvas);
            Player.Build.Text("Titre", contenu, "Statistiques");
            canvasGestion.tabElement = new[] { contenu };
            Scene_Login2.Styles(canvas);
        }
    }
}
