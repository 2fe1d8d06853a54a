// Stand-in for the BeautifulTransitions package's TransitionFade: the fade is instant.
namespace BeautifulTransitions.Scripts.Transitions.Components.GameObject
{
    public class TransitionFade : UnityEngine.MonoBehaviour
    {
        public void TransitionIn() { gameObject.SetActive(true); }
        public void TransitionOut() { gameObject.SetActive(false); }
    }
}
