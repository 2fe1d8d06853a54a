// Scene stat: only its Canvas (no script of the V6 scripts drives it).
using UnityEngine;

namespace Player.Scenes
{
    public static class Scene_stat
    {
        public static void Build()
        {
            GameObject canvas = Scene_Login2.Canvas();
            Scene_Login2.Colored("Fond", canvas, "bleu");
            Player.Build.Text("Titre", canvas, "Statistiques");
        }
    }
}
