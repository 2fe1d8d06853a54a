/*
 * Downloads an image with the legacy WWW class and waits in a coroutine until the request
 * finishes. It then stores the texture in Image and copies it into the question's Texture2DImage
 * slot at the given index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class ConnexionClass : MonoBehaviour
{
    private Texture2D image;
    public string test;

    public Texture2D Image
    {
        get{
            return image;
        }
        set{
            image = value;
        }
    }

    
    public IEnumerator getImage(string imgUrl, QuestionClass question, int index) {
        WWW WWW_Image = new WWW(imgUrl);
        yield return WWW_Image;
        Image = WWW_Image.texture;
        Debug.Log("L'image n°"+index.ToString()+" a ete chargé par la Class et son nom est:"+Image.name);
        question.Texture2DImage[index] = Image;
    }
}
