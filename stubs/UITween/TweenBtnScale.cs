// Stand-in for the UI tween library: the button-scale interaction component (the scripts use no members of it).
namespace UnityEngine.UI
{
    public class TweenBtnScale : MonoBehaviour
    {
    }
}
