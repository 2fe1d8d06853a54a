// Scene deconnected: the disconnected script (drops Login) and its reload button.
using UnityEngine;

namespace Player.Scenes
{
    public static class Scene_deconnected
    {
        public static void Build()
        {
            GameObject canvas = Scene_Login2.Canvas();
            disconnected script = canvas.AddComponent<disconnected>();
            Scene_Login2.Colored("Fond", canvas, "bleu");
            Player.Build.Text("Text", canvas, "Vous avez été déconnecté");
            Player.Build.Button("Recharger", canvas, "Se reconnecter", script.reloadLogin);
        }
    }
}
