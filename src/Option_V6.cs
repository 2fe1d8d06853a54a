/*
 * Instantiates the inspector-assigned options prefab under the scene's Canvas whenever
 * affich_option is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Option_V6 : MonoBehaviour
{
    [SerializeField] private GameObject prefab_option;

    void Start()
    {   
        
    }

    public void affich_option()
    {
        instantiate_Deconnexion(prefab_option);
    }
    
    static void instantiate_Deconnexion(GameObject prefab)
    {
        RectTransform transformT = GameObject.Find("Canvas").GetComponent<RectTransform>();
        GameObject prefab_option_Instancier = GameObject.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
        // Passing false keeps the prefab's authored local layout instead of preserving its world
        // position.
        prefab_option_Instancier.transform.SetParent(transformT, false);
    }
}
