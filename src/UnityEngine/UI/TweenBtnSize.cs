using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>
	/// Tween Button's RectSizeDelta
	/// </summary>
	[AddComponentMenu("UI/Tweening/Interaction/Button Size")]
	public class TweenBtnSize : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
	{
		/// <summary>
		/// the target RectTransform
		/// </summary>
		public Transform target;
		/// <summary>
		/// the offset of the RectSizeDelta when the mouse hover
		/// </summary>
		public Vector2 hover = Vector2.zero;
		/// <summary>
		/// the offset of the RectSizeDelta  when the button is down 
		/// </summary>
		public Vector2 pressed = Vector2.zero;
		/// <summary>
		/// Duration the tween. in second
		/// </summary>
		public float duration = 0.2f;
		/// <summary>
		/// tween method
		/// </summary>
		public TweenMain.Method method;
		/// <summary>
		/// tween style
		/// </summary>
		public TweenMain.Style style;
		
		private RectTransform rect;
		private Vector2 _Size;
		private bool _Started;
		private bool hovered;
		
		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
			if (enabled)
			{
				if (!_Started)
					Start();
				TweenSize.Tween(target.gameObject, duration, rect.rect.size, _Size + pressed, style, method);
			}
		}
		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
		{
			if (enabled)
			{
				if (!_Started)
					Start();
				// Releasing while still over the button goes back to the hover size, not the rest
				// size.
				if (hovered)
					TweenSize.Tween(target.gameObject, duration, rect.rect.size, _Size + hover, style, method);
				else
					TweenSize.Tween(target.gameObject, duration, rect.rect.size, _Size, TweenMain.Style.Once, method);
			}
		}
		
		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			// Tracked even while disabled, so a later release picks the right size.
			hovered = true;
			if (enabled)
			{
				if (!_Started)
					Start();
				TweenSize.Tween(target.gameObject, duration, rect.rect.size, _Size + hover, style, method);
			}
		}
		
		void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
		{
			hovered = false;
			if (enabled)
			{
				if (!_Started)
					Start();
				// Returning to rest always plays once, whatever style is set, so a looping style
				// never keeps animating at rest.
				TweenSize.Tween(target.gameObject, duration, rect.rect.size, _Size, TweenMain.Style.Once, method);
			}
		}
		
		/// <summary>
		/// Runs once, from Unity or lazily from the first pointer event, so the rest size exists
		/// before any tween. Every target is this captured sizeDelta plus an offset.
		/// </summary>
		void Start()
		{
			if (!_Started)
			{
				_Started = true;
				if (target==null)
					target = gameObject.transform;
				rect = target.GetComponent<RectTransform>();
				_Size = rect.sizeDelta;
			}
		}
		
		void OnDisable()
		{
			// Before Start, _Size holds no captured size, so nothing is reset.
			if (_Started && target != null)
			{
				TweenSize comp = target.GetComponent<TweenSize>();
				if (comp != null)
				{
					// Snaps back to rest and stops the tween, so a disabled button is not left
					// resized.
					comp.value = _Size;
					comp.enabled = false;
				}
			}
		}
	}
}
