// Stand-in for the UI tween library: the button-offset interaction component (the scripts use no members of it).
namespace UnityEngine.UI
{
    public class TweenBtnOffset : MonoBehaviour
    {
    }
}
