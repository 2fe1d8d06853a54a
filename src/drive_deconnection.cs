using UnityEngine;

public class drive_deconnection : MonoBehaviour
{
    [SerializeField]
    LoginV6 login;

    // Start is called before the first frame update


    void Start()
    {
        // Overrides the serialized reference. Throws if no object named "Login" exists.
        login = GameObject.Find("Login").GetComponent<LoginV6>();
        
    }

    
}
