/*
 * Page base with empty virtual Show and Hide; subclasses call OnShowed or OnHided to report to the
 * nearest parent PageManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScenePageBase : MonoBehaviour {
    public bool modal = false;
    public virtual void Show(params object[] data) {

    }

    public virtual void Hide() {

    }


    protected void OnShowed() {
        GetComponentInParent<PageManager>().OnPageShowed(this);
    }

    protected void OnHided() {
        GetComponentInParent<PageManager>().OnPageHided(this);
    }
}
