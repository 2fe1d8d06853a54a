/*
 * Declares TestLogUI, an empty component with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using Candlelight.UI;


public class TestLogUI : MonoBehaviour
{

}
