/*
 * On Android or iOS, watches the screen orientation while a question is shown (views 3 and 5). It
 * switches between the vertical and horizontal question panels when the device enters or leaves
 * LandscapeLeft.
 */
using Candlelight.UI;
using UnityEngine;
using UnityEngine.UI;

public class GestionMobile : MonoBehaviour
{
    private CanvasGestion canvasGestion;
    public GameObject questionAffiche;
    public GameObject questionAfficheHorizontal;

    ScreenOrientation orientation;
    bool mobilePlatform;
    private void Awake()
    {
        canvasGestion = GameObject.Find("Canvas").GetComponent<CanvasGestion>();

        questionAffiche = canvasGestion.elementAffichage[5];
        questionAfficheHorizontal = canvasGestion.elementAffichage[19];

        // On other platforms orientation keeps its default value, and the Update check still
        // compares it with Screen.orientation.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            mobilePlatform = true;
            orientation = Screen.orientation;
        }
    }
    
    void Start()
    {
       
    }

    void Update()
    {
        if (Screen.orientation != orientation)
        {
            // Outside those views the stored orientation is not updated, so a rotation that
            // happened meanwhile is handled as soon as a question view is shown again.
            if (canvasGestion.indiceAffichage == 3 || canvasGestion.indiceAffichage == 5) //s'assure que la partie n'est pas fini
            {
                ajusteOrientation(Screen.orientation, orientation);
                orientation = Screen.orientation;
            }
        }
    }

    /// <summary>
    /// Switches only on entering or leaving LandscapeLeft. For example, Portrait to LandscapeLeft
    /// switches, LandscapeLeft to Portrait switches back, and Portrait to LandscapeRight does
    /// nothing.
    /// </summary>
    void ajusteOrientation(ScreenOrientation newOrientation, ScreenOrientation holdOrientation)
    {
        if(holdOrientation != ScreenOrientation.LandscapeLeft && newOrientation == ScreenOrientation.LandscapeLeft)
        {
            canvasGestion.SwitchQuestion_Horital_Vertical();           
            
        }
       else if (holdOrientation == ScreenOrientation.LandscapeLeft)
        {
            canvasGestion.SwitchQuestion_Horital_Vertical();
        }
       
       
    }
}
