/*
 * Fills a panel with one button per entry of loginV4.filiereTab, labelled with that entry.
 * Clicking a button calls loginV4.filiereButton with the entry's label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Candlelight.UI;
using UnityEngine.Events;

public class GestionFiliere : MonoBehaviour
{
	private LoginV4 loginV4;
	[SerializeField] private Transform panel_Filiere;
	 [SerializeField] private GameObject prefabFiliere;

    void Start()
    {
        loginV4 = GameObject.Find("Login").GetComponent<LoginV4>();

        for (int i=0; i< loginV4.filiereTab.Length;i++)
        {
            CreatePrefabFiliere(loginV4.filiereTab[i]);
        }

    }

    void Update()
    {
        
    }

    public void CreatePrefabFiliere(string filiere)
    {       
        GameObject generationFiliere = Instantiate(prefabFiliere);
        generationFiliere.transform.SetParent(panel_Filiere, false);

        Text text = generationFiliere.GetComponentInChildren<Text>();
        text.text = filiere;

        Button button = generationFiliere.GetComponent<Button>();
        // The lambda captures this call's filiere parameter, so each button passes its own value.
        button.onClick.AddListener(() => { loginV4.filiereButton(filiere); });
    }
}
