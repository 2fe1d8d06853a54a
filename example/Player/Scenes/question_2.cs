// Scene question_2: the Canvas with gameQCM, the vertical and horizontal question layouts (DriveQuestionAffiche)
// and the reload message prefab. BuildLayout is also used by question_getOne.
using Candlelight.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// Besides building this scene, BuildLayout is called by question_getOne with a null game, so
    /// layout changes reach both viewers.
    /// </summary>
    public static class Scene_question_2
    {
        /// <summary>
        /// Both layouts get the same gameQCM. The vertical one stays visible, becomes the starting
        /// driveQuestionAffiche and is the only entry in tabElement; the horizontal one starts
        /// hidden.
        /// </summary>
        public static void Build()
        {
            GameObject canvas = Scene_Login2.Canvas();
            CanvasGestionV6 canvasGestion = canvas.AddComponent<CanvasGestionV6>();
            gameQCM game = canvas.AddComponent<gameQCM>();

            GameObject vertical = BuildLayout("Question_Vertical", canvas, game);
            GameObject horizontal = BuildLayout("Question_Horizontal", canvas, game);
            horizontal.SetActive(false);

            GameObject mess = Player.Build.Prefab(new GameObject("MessReload"));
            Ht("Texte", mess, "La question a été rechargée");
            // The lambda captures mess, the template object itself, and passes it to
            // destroy_MessReload on click.
            Player.Build.Button("Fermer", mess, "OK", () => game.destroy_MessReload(mess));

            Wire.Set(game, "question_Vertical", vertical);
            Wire.Set(game, "question_Horizontal", horizontal);
            Wire.Set(game, "canvasGestionV6", canvasGestion);
            Wire.Set(game, "mess_reload_GO", mess);
            game.driveQuestionAffiche = vertical.GetComponent<DriveQuestionAffiche>();
            canvasGestion.tabElement = new GameObject[] { vertical };
            // Styles acts only when the Login object from the login scene is present; opened
            // alone, this scene keeps unstyled texts.
            Scene_Login2.Styles(canvas, mess);
        }

        /// <summary>One question layout holding DriveQuestionAffiche; game is null where there is no quiz (question_getOne).</summary>
        public static GameObject BuildLayout(string name, GameObject parent, gameQCM game)
        {
            GameObject layout = Player.Build.Go(name, parent);
            DriveQuestionAffiche d = layout.AddComponent<DriveQuestionAffiche>();
            // Five letters for five answer rows. Every per-item array below has length five and
            // shares the same index, so item 2 is lettres[2] "C", toggles[2], textes[2] and
            // tex[2].
            string[] lettres = { "A", "B", "C", "D", "E" };

            Wire.Set(d, "numero_HT", Ht("Numero", layout));
            Wire.Set(d, "enonce_HT", Ht("Enonce", layout));
            Wire.Set(d, "enonce_TEX", Tex("Enonce_TEX", layout));

            GameObject images = Player.Build.Go("Images", layout);
            RawImage[] raw = new RawImage[5];
            for (int i = 0; i < 5; i++)
            {
                // Names run Image_1 to Image_5 through i + 1, and all five start hidden.
                raw[i] = Player.Build.RawImage("Image_" + (i + 1), images);
                raw[i].gameObject.SetActive(false);
            }
            Wire.Set(d, "image_Question", raw);

            GameObject items = Player.Build.Go("Items", layout);
            GameObject[] lignes = new GameObject[5];
            Toggle[] toggles = new Toggle[5];
            HyperText[] textes = new HyperText[5];
            TEXDraw[] tex = new TEXDraw[5];
            for (int i = 0; i < 5; i++)
            {
                // The toggle's own object is the row, so hiding ligneItem[i] hides the toggle and
                // both of its texts.
                toggles[i] = Player.Build.Toggle("Item_" + lettres[i], items);
                lignes[i] = toggles[i].gameObject;
                textes[i] = Ht("Texte_" + lettres[i], lignes[i]);
                tex[i] = Tex("TEX_" + lettres[i], lignes[i]);
            }
            Wire.Set(d, "ligneItem", lignes);
            Wire.Set(d, "toggleItem", toggles);
            Wire.Set(d, "item_HT", textes);
            Wire.Set(d, "item_TEX", tex);

            // The correction panel starts hidden, along with its answer and justification texts.
            GameObject correction = Player.Build.Go("Correction", layout, false);
            Wire.Set(d, "panelCorrection", correction);
            Wire.Set(d, "reponse_HT", Ht("Reponses", correction));
            Wire.Set(d, "justification_HT", Ht("Justification", correction));
            Wire.Set(d, "justification_TEX", Tex("Justification_TEX", correction));

            GameObject historique = Player.Build.Go("Historique", layout);
            d.animatorHistorique = historique.AddComponent<Animator>();
            GameObject panelHistorique = Player.Build.Go("PanelHistorique", historique, false);
            Wire.Set(d, "panelHistorique", panelHistorique);
            Wire.Set(d, "historique_HT", Ht("Historique_Texte", panelHistorique));

            GameObject boutons = Player.Build.Go("Boutons", layout);
            Wire.Set(d, "panelBoutons", boutons);
            Wire.Set(d, "bouton_Precedent", Player.Build.Button("Precedent", boutons, "Précédent", d.precedent));
            Wire.Set(d, "bouton_Suivant", Player.Build.Button("Suivant", boutons, "Suivant", d.suivant));
            Wire.Set(d, "bouton_Corriger", Player.Build.Button("Corriger", boutons, "Corriger", d.corriger));
            Wire.Set(d, "bouton_Terminer", Player.Build.Button("Terminer", boutons, "Terminer", d.terminer));
            Wire.Set(d, "bouton_Resultats", Player.Build.Button("Retour_Resultats", boutons, "Retour aux résultats", d.retourResultats));
            Player.Build.Button("Bouton_Historique", boutons, "Historique", d.bouton_Historique);
            // With game null, as from question_getOne, the layout has no display-switch or reload
            // buttons, since those call gameQCM methods.
            if (game != null)
            {
                Player.Build.Button("Changer_Affichage", boutons, "Changer l'affichage", game.switchAffichage_Question);
                Player.Build.Button("Recharger", boutons, "Recharger la question", game.reload);
            }
            return layout;
        }

        static HyperText Ht(string name, GameObject parent, string text = "")
        {
            HyperText t = Player.Build.Go(name, parent).AddComponent<HyperText>();
            // Text defaults to empty, so among the texts built through Ht only the reload
            // message's Texte gets words at build time.
            t.text = text;
            return t;
        }

        static TEXDraw Tex(string name, GameObject parent)
        {
            // TEXDraw objects start inactive, unlike the HyperText ones, so each formula view is
            // hidden until switched on.
            GameObject go = Player.Build.Go(name, parent, false);
            return go.AddComponent<TEXDraw>();
        }
    }
}
