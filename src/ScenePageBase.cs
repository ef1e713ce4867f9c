using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for screen pages; modal and the show/hide hooks are for subclasses to use.
/// </summary>
public class ScenePageBase : MonoBehaviour {
    public bool modal = false;
    public virtual void Show(params object[] data) {

    }

    public virtual void Hide() {

    }


    protected void OnShowed() {

    }

    protected void OnHided() {

    }
}
