/*
 * Holds four inspector-assigned prefab references that other components can read.
 */
using UnityEngine;

public class Prefab_ref_V6 : MonoBehaviour
{
    public GameObject prefab_barreHaute;
    public GameObject prefab_fenetreOption;
    public GameObject prefab_Mess;
    public GameObject prefab_Stat;
}
