/*
 * Shows a UI arrow that fades in, then slides back and forth along one axis until End fades it out
 * and destroys it. Init must run first: it caches components, scales the image to the screen and
 * sets the two end positions that Update moves between, with MovingForward giving the direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedArrow : MonoBehaviour {
	bool MoveHorizontal;
	/// <summary>
	/// Lowest alpha used for fading, so the image starts and ends faintly visible rather than at
	/// zero.
	/// </summary>
	const float FadeMinimumVisibility = 0.0666666675f;
	const float FadeDuration = 0.2f;
	/// <summary>
	/// Travel distance as a percent of the screen size, e.g. a 1920 pixel wide screen gives a
	/// horizontal move of 2.2*1920/100 = 42.24 units.
	/// </summary>
	const float MovementInWindowPercentage = 2.2f;
	
	float Speed = 140;
	
	bool MovingForward;
	float OriginalTrackedPos;
	float TargetPos;
	
	Transform _transform;
	Image _image;
	RectTransform _RectTransform;
	
	// All animations are currently based on 1920 screen width
	public void Init (float theXpos, float theYpos, bool Horizontal) {
		_transform = transform;
		_image = GetComponent<Image>();
		
		_RectTransform = GetComponent<RectTransform>();
		float ScaleFactor = Screen.width/1920.0f;
		int NewWidth = Mathf.RoundToInt(_RectTransform.sizeDelta.x * ScaleFactor);
		// Adding the remainder rounds odd sizes up to even, e.g. width 101 on a 1280 screen:
		// 101*0.667 rounds to 67, plus 1 gives 68.
		NewWidth += NewWidth % 2;
		int NewHeight = Mathf.RoundToInt(_RectTransform.sizeDelta.y * ScaleFactor);
		NewHeight += NewHeight % 2;
		_RectTransform.sizeDelta = new Vector2(NewWidth, NewHeight);
		
		GetComponent<CanvasRenderer>().SetAlpha(FadeMinimumVisibility);
		_image.CrossFadeAlpha(1.0f, FadeDuration, false);
		MovingForward = true;
		
		MoveHorizontal = Horizontal;
		if (MoveHorizontal)
		{
			float MoveIn = MovementInWindowPercentage*Screen.width/100;
			_RectTransform.anchoredPosition = new Vector2(theXpos + MoveIn, theYpos - NewHeight/2);	// Position changes as width and height change
			OriginalTrackedPos = _RectTransform.anchoredPosition.x;
			// The arrow starts MoveIn to the right of theXpos and slides left, so the target is
			// theXpos itself.
			TargetPos = OriginalTrackedPos - MoveIn;
		}
		else
		{
			_transform.Rotate(0,0,90);
			float MoveIn = MovementInWindowPercentage*Screen.height/100;
			Speed *= 0.5f;	// It looks like it moves faster because it's a higher distance in vertical mode
			_RectTransform.anchoredPosition = new Vector2(theXpos + NewHeight/2, theYpos + MoveIn);	// Position changes as width and height change
			OriginalTrackedPos = _RectTransform.anchoredPosition.y;
			// Rotated 90 degrees, the arrow starts MoveIn above theYpos and moves up by another
			// MoveIn before coming back.
			TargetPos = OriginalTrackedPos + MoveIn;
		}
	}
	
	public void End()
	{
		_image.CrossFadeAlpha(FadeMinimumVisibility, FadeDuration, false);
		Destroy(gameObject, FadeDuration);
	}
	
	/// <summary>
	/// Each branch checks the bound before stepping, so the arrow can pass a bound by up to one
	/// frame's step of Time.deltaTime*Speed before turning.
	/// </summary>
	void Update()
	{
		if (MovingForward)
		{
			if (MoveHorizontal)
			{
				if (_RectTransform.anchoredPosition.x <= TargetPos) MovingForward = false;
				else _RectTransform.anchoredPosition = new Vector2(_RectTransform.anchoredPosition.x - (Time.deltaTime * Speed), _RectTransform.anchoredPosition.y);
			}
			else 
			{
				if (_RectTransform.anchoredPosition.y >= TargetPos) MovingForward = false;
				else _RectTransform.anchoredPosition = new Vector2(_RectTransform.anchoredPosition.x, _RectTransform.anchoredPosition.y + (Time.deltaTime * Speed));
			}
		}
		else 
		{
			if (MoveHorizontal)
			{
				if (_RectTransform.anchoredPosition.x >= OriginalTrackedPos) MovingForward = true;
				else _RectTransform.anchoredPosition = new Vector2(_RectTransform.anchoredPosition.x + (Time.deltaTime * Speed), _RectTransform.anchoredPosition.y);
			}
			else
			{
				if (_RectTransform.anchoredPosition.y <= OriginalTrackedPos) MovingForward = true;
				else _RectTransform.anchoredPosition = new Vector2(_RectTransform.anchoredPosition.x, _RectTransform.anchoredPosition.y - (Time.deltaTime * Speed));
			}
		}
	}
}
