using UnityEngine;

/// <summary>
/// The loading indicator under the Canvas, shown by LoginV6 while the session is fetched.
/// </summary>
public class DotRunningLoading_z1 : MonoBehaviour
{
}
