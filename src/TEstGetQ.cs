/*
 * afficheQCM appends columns 0 to 20 of row ligne of tableauQuestions to text without clearing it,
 * and shows that row's texture only when column 4 is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TEstGetQ : MonoBehaviour
{
    public CreatQuestion creatQuestion;
    public Text text;
    public RawImage rawImage;
    public int ligne;

    // Update is called once per frame
    void Update()
    {

    }
    public void afficheQCM()
    {
        for (int i = 0; i < 21; i++)
        {
            text.text = text.text + creatQuestion.tableauQuestions[ligne, i];
        }
        if (creatQuestion.tableauQuestions[ligne, 4] != string.Empty)
        {
            rawImage.texture = creatQuestion.tableauTexture2D[ligne];
        }
    }

}
