using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// PlayerScene专用准星，包含GazeAction
/// </summary>
[RequireComponent(typeof(Image))]
public class PlayerReticleGaze : MonoBehaviour
{
    private Image image;
    private bool triggering = false;
    /// <summary>
    /// t is the elapsed dwell time and actionTime is the required dwell time, both in seconds.
    /// </summary>
    private float t = 0, actionTime;
    private GazeActionUI currentAction;
    private bool continuous = false;
	public bool enableCountdown = true;
    void Awake()
    {
        image = GetComponent<Image>();
        image.fillAmount = 0;
    }

    void Update()
	{
		if (enableCountdown && triggering)
		{
			if (t < actionTime)
			{
				// The fill eases from 0 to 1. For example, t/actionTime = 0.25 gives about 0.16.
				image.fillAmount = Mathf.SmoothStep(0f, 1f, t / actionTime);
				t += Time.deltaTime;
			}
			else
			{
				if (currentAction != null)
				{
					currentAction.Action();
					// Continuous gaze restarts the countdown after each action; otherwise the
					// action fires once per entry. Either way it stops if the action disables
					// itself.
					if (!this.continuous)
					{
						triggering = false;
					}
					t = 0;
					image.fillAmount = 0;
					if (!currentAction.isEnabled())
					{
						triggering = false;
					}
				}
			}
		}
    }
    public void OnGazeEnter(float actionTime, GazeActionUI action,bool continuous = false)
    {

        // A null action or a non-positive time is ignored, and the previous countdown state is
        // kept.
        if (action != null && actionTime > 0)
        {
            currentAction = action;
            this.actionTime = actionTime;
            triggering = true;
            this.continuous = continuous;

        }
    }

    public void OnGazeLeave()
    {
        triggering = false;
        currentAction = null;
        t = 0;
        image.fillAmount = 0;
    }
}
