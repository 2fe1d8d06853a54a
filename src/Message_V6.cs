/*
 * Drives a message panel that posts a user's problem report to a server URL taken from
 * quizz.url[7]. Start gets the id and preferences from the persistent Login object. On the
 * question_2 scene it tags the message with the current question's Id; elsewhere it uses "0". In
 * demo mode the send button is disabled. Opening the panel also sends a session keep-alive, and
 * closing it gives the canvas elements back to CanvasGestionV6.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Message_V6 : MonoBehaviour 
{
	
	GameObject probleme;
	
	public GameObject[] panel;

	GameObject login;
	LoginV6 loginV6;
    preferences pref;
	Scene scene;
	GameObject message_GO;
	CanvasGestionV6 canvasGestionV6;

	//pour éent ouvert avec la question
	[SerializeField]private Text text_haut;

	//pour afficher l'ID
	public InputField inputField;

	//string message
	public string sendMess;
	bool sendingMessage;
	public string message;
	string id_question;

	// Use this for initialization
	void Start () 
	{
		login =GameObject.Find("Login");
		loginV6 = login.GetComponent<LoginV6>();
        pref=login.GetComponent<preferences>();

		scene = SceneManager.GetActiveScene();

		message_GO=this.gameObject;

		canvasGestionV6=GameObject.Find("Canvas").GetComponent<CanvasGestionV6>();
		// Assumes the quiz URL list has at least eight entries.
		sendMess = loginV6.quizz.url[7];


        ajustText_Font_Size();

        if(loginV6.demo)
        {
            message_GO.GetComponentInChildren<Button>().interactable=false;
            inputField.text="L'envoie de message aux référents est désactivé en version démo";
        }

        //instant scene

		if(scene.name=="question_2")
		{
			gameQCM  gameQCM = GameObject.Find("Canvas").GetComponent<gameQCM>();
			// Reads tabQuestion at the shared static index, so the Id matches the question gameQCM
			// is showing.
			id_question = gameQCM.tabQuestion[gameQCM.indexQ].Id;
			
			text_haut.text ="Problème concernant cette question ("+id_question+")";
		}
		else
		{
			text_haut.text ="Problème/Question concernant l'application";
			id_question="0";
		}
        // Opening the panel counts as activity and renews the session.
        loginV6.start_updateSession();
		//fin instant scene


	}	

	public void destroy_message()
	{
		Destroy(message_GO);
		canvasGestionV6.swicthElement_On();

	}

    private void ajustText_Font_Size()
    {
		Text[] txtCompo =message_GO.GetComponentsInChildren<Text>(true);
		
		foreach(Text txtCompoInst in txtCompo)
		{
			// Texts tagged textFixe keep their size and font; all others take the player's
			// preferences.
			if(txtCompoInst.gameObject.tag!="textFixe")
            {
                txtCompoInst.fontSize=pref.fontSize;
                txtCompoInst.font=pref.font;
            }
		}
    }

	public void prepareMessage()
	{
		// An empty field sends nothing.
		if(inputField.text!=string.Empty)
		{
			message=inputField.text;
            StartCoroutine("sendMessage");
		}
		else
		{
			Debug.Log("Message vide!");
		}

	}

	public IEnumerator sendMessage()
	{

		// Blocks overlapping sends. The flag is cleared 0.3 s after any outcome, so a failed send
		// can be repeated.
		if(!sendingMessage)
		{
			sendingMessage = true;

			WWWForm form = new WWWForm();
			form.AddField("id_etudiant",loginV6.id_login );
			form.AddField("id_question", id_question);
			form.AddField("message", message);

			WWW www =new WWW(sendMess, form);
			yield return www;

			if(www.error != null)
			{
				Debug.Log(www.error.ToString());
			}
			else if(www.text != "failed")
			{
				string returnedString = www.text.ToString();

				// Only the exact reply "Message ok" swaps panel[0] for panel[1].
				if(returnedString == "Message ok")
				{
					panel[0].SetActive(false);
					panel[1].SetActive(true);
				}
			}
			else
			{
				Debug.Log("failed");
			}

			yield return new WaitForSeconds(0.3f);
			sendingMessage = false;
		}
	}
}
