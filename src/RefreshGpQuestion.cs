/*
 * Adds copies of a group-question prefab under a question panel, one per requested group; earlier
 * copies are left in place.
 */
using UnityEngine;
using UnityEngine.UI;


public class RefreshGpQuestion : MonoBehaviour {

    [SerializeField]
    RectTransform panel_Question;
    [SerializeField]
    GameObject prefab_GroupeQuestion;

    string[] tab_GrpQuestion;

    public void new_GrpQuestion(int nbrOfGrp)
    {
        for (int i = 0; i < nbrOfGrp; i++)
        {
            creat_GroupeQuestion();
        }
    }

    void creat_GroupeQuestion()
    {
        GameObject prefab_Tempo = Instantiate(prefab_GroupeQuestion, new Vector3(0, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
        // Passing false keeps the prefab's local layout values rather than its world position.
        prefab_Tempo.transform.SetParent(panel_Question, false);
    }
}
