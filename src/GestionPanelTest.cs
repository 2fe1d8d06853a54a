/*
 * Shows a question's Id in a text field and the first texture in its Texture2DImage list in a raw
 * image.
 */
using UnityEngine;
using UnityEngine.UI;

public class GestionPanelTest : MonoBehaviour {

	public  Text textID ;
	public RawImage image;

    private QuestionClass qAffiche=new QuestionClass();
	// Use this for initialization
	void Start ()
	{
	}
	
	public void assigneElement(QuestionClass qAffiche)
	{
		textID.text = qAffiche.Id;
		image.texture = qAffiche.Texture2DImage[0];
	}
}
