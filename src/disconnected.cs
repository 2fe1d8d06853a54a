/*
 * Destroys the persistent Login object on Start. reloadLogin then loads the Login2 scene, or on
 * WebGL opens the site in the browser instead.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class disconnected : MonoBehaviour
{
    public GameObject loginGO;
    [SerializeField]
    private LoginV6 login;

    // Start is called before the first frame update
    void Start()
    {
        loginGO = GameObject.Find("Login");
        Destroy(loginGO);
    }

    public void reloadLogin(){
        if(Application.platform != RuntimePlatform.WebGLPlayer){
            SceneManager.LoadScene("Login2");
        }else{
            Application.OpenURL("https://www.quiz-site.example");
        }
            
    }
}
