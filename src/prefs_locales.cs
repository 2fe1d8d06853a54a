using UnityEngine;
using UnityEngine.Events;
using Candlelight;
using Candlelight.UI;

/// <summary>
/// This class has no behaviour; its Start and Update bodies are empty.
/// </summary>
public class prefs_locales : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update () {
		
	}
}
