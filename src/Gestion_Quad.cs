using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Candlelight;
using Candlelight.UI;

/// <summary>
/// Turns downloaded images into HyperText quad styles in the shared style sheet, keyed by a name
/// derived from each image URL.
/// </summary>
public class Gestion_Quad : MonoBehaviour
{
    public HyperTextStyles styleSheet;

    // Use this for initialization
    void Start()
    {
        // Empties both style lists on the sheet, so only images registered after this point
        // remain.
        newListQuad();
        newListCustomStyle();
    }

    public IEnumerator getImageItem(string imgUrl, string name, QuestionClass question_cible)
    {
        WWW www = new WWW(imgUrl);

        yield return www;

        // The sprite covers the whole texture, with the pivot at its centre and 100 pixels per
        // unit.
        Texture2D textureImage = www.texture;
        Sprite imageToSprite = Sprite.Create(textureImage, new Rect(0, 0, textureImage.width, textureImage.height), new Vector2(0.5f, 0.5f), 100);
        // The key must match the markup written by newItemQuad: the same character replacement,
        // then lower-cased.
        name = replaceForHypertextQuad(name);
        name = name.ToLower();
        attributSpriteToQuad(name, imageToSprite);
        question_cible.ImageLoaded++;
    }

    public string newItemQuad(string item, QuestionClass question_cible)
    {
        string value = null;
        string[] values = item.Split("$"[0]);
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i].Contains("http://www") || values[i].Contains("https://www"))
            {
                string nameQuad = replaceForHypertextQuad(values[i]);
                StartCoroutine(getImageItem(values[i], nameQuad, question_cible));
                // The tags around the quad use the custom text style of the same name from
                // attributSpriteToQuad. Everything is lower-cased so it matches the key used in
                // getImageItem.
                values[i] = "<" + nameQuad + "> </" + nameQuad + "><quad class=\"" + nameQuad + "\"><" + nameQuad + "> </" + nameQuad + ">";
                values[i] = values[i].ToLower();
                value +=  values[i];
            }
            else
            {
                value += values[i];
            }
        }

        return value;
    }

    public void attributSpriteToQuad(string NameQuad, Sprite newSprite)
    {
        //dans quad
        float scalar = Mathf.Clamp(newSprite.rect.height / 14, 1, 8);
        List<HyperTextStyles.Quad> listQuad = new List<HyperTextStyles.Quad>(); //créer la liste d'objet quad
        styleSheet.GetQuadStyles(listQuad);//met dans la liste les valeurs des images ajoutés à la liste d'objet quad
        int indexExist = listQuad.FindIndex(q => q.ClassName == NameQuad);// obtient l'index(int) de la correspondance avec NameQuad
        if (indexExist >= 0)//Si on en trouve un, on modifie l'objet quad
        {
            // An existing quad keeps its class, size, offset and link; only its sprite is
            // replaced.
            listQuad[indexExist] = new HyperTextStyles.Quad(newSprite, listQuad[indexExist].ClassName, listQuad[indexExist].SizeScalar, listQuad[indexExist].VerticalOffset, listQuad[indexExist].ShouldRespectColorization, listQuad[indexExist].LinkId, listQuad[indexExist].LinkClassName);

            styleSheet.SetQuadStyles(listQuad);//met les valeurs dans la liste
        }
        else//Sinon on le créer
        {
            listQuad.Add(new HyperTextStyles.Quad(newSprite, NameQuad, scalar, -scalar * .21f, false, null, null));
            styleSheet.SetQuadStyles(listQuad);
        }

        //dans customTextStyles
        RichTextStyle newRichTStyle = new RichTextStyle(scalar, FontStyle.Normal); //créer un nouveau style pour le texte
        List<HyperTextStyles.Text> listText = new List<HyperTextStyles.Text>(); //créer la liste de texte
        styleSheet.GetCustomTextStyles(listText);//met dans la liste les styles de texte existants
        int indexExist2 = listText.FindIndex(q => q.Tag == NameQuad);// obtient l'index(int) de la correspondance avec NameQuad
        if (indexExist2 >= 0)//Si on en trouve un, on modifie valeur
        {
            listText[indexExist2] = new HyperTextStyles.Text(listText[indexExist2].Tag, listText[indexExist2].TextStyle, listText[indexExist2].VerticalOffset);

            styleSheet.SetQuadStyles(listQuad);//met les valeurs dans la liste
        }
        else//Sinon on le créer
        {
            listText.Add(new HyperTextStyles.Text(NameQuad, newRichTStyle, 0f));
            styleSheet.SetCustomTextStyles(listText);
        }   
    }

    void newListCustomStyle()
    {
        List<HyperTextStyles.Text> listText = new List<HyperTextStyles.Text>(); //créer la liste de texte
        styleSheet.GetCustomTextStyles(listText);//met dans la liste les styles de texte existants
        listText.Clear();
        styleSheet.SetCustomTextStyles(listText);
    }

    public void newListQuad()
    {
        List<HyperTextStyles.Quad> listQuad = new List<HyperTextStyles.Quad>(); //créer la liste d'objet quad
        styleSheet.GetQuadStyles(listQuad);//met dans la liste les valeurs des images ajoutés à la liste d'objet quad
        listQuad.Clear();
        styleSheet.SetQuadStyles(listQuad);
    }

    /// <summary>
    /// Characters not usable in a class name become '_', e.g. "a.b/c:d" gives "a_b_c_d".
    /// </summary>
    string replaceForHypertextQuad(string name)
    {
        name = name.Replace(":", "_");
        name = name.Replace("/", "_");
        name = name.Replace(".", "_");
        return name;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
