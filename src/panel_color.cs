using UnityEngine;

/// <summary>
/// Marks a panel tagged "panel_color" with the colour name Color_gestion applies to it.
/// </summary>
public class panel_color : MonoBehaviour
{
    public string tag_color;
}
