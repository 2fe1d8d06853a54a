/*
 * Keeps a canvas GameObject reference set in the inspector; both methods have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

public class GestionPanelTexture : MonoBehaviour {

    public GameObject canvas;
	// Use this for initialization
	void Start () {
		
	}

    private void assigneTexturePanel()
    {

    }
}
