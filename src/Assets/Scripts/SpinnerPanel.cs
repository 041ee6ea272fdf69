/*
 * Turns pointer input on the spinner panel into angular speed for the current SpinnerCtrl. Pointer
 * down, drag and up events all pass through OnPoint. Once a point is tracked, OnPoint divides the
 * signed angle swept around the screen centre since the last accepted point by the elapsed time
 * and sends it as the new speed. Points outside SPINNER_R stop tracking, and Update sets the speed
 * to zero if no accepted point arrives within LONG_PRESS_TIME. SetSpinner must be called before
 * input arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpinnerPanel : MonoBehaviour,IDragHandler,IBeginDragHandler,IPointerDownHandler,IPointerUpHandler
{
	private enum TouchState
	{
		eUp,
		eDown,
		eMoving,
		ePress,
	}

	/// <summary>
	/// Holding still longer than this while tracking stops the spinner.
	/// </summary>
	private const float LONG_PRESS_TIME = 0.5f;
	private float MOVING_DISTANCE = 10;
	private float SPINNER_R = 200;
	
	private Vector2 mDelta = Vector2.zero;
	private Vector2 mLastPos = Vector2.zero;
	private Vector2 mFirstPos = Vector2.zero;
	private Vector2 mCenterPos = Vector2.zero;
	private GameMain mGm;
	private TouchState mTouchState;
	private float mLastPosTime;
	private float mFirstPosTime;
	private SpinnerCtrl mSpinnerCtrl;
	private GameObject mCurrGo;
	private bool mOnSpinner = false;
	private Camera mUICamera;
	private float mScreenScale = 1;
	private bool mInRange = false;
	private bool mStart = false;

	void Awake ()
	{
		CanvasScaler cs = transform.root.GetComponent<CanvasScaler> ();
		// Scale from the reference width: a 1080-wide screen with a 720 reference gives 1.5, a
		// 3000-pixel radius and a 15-pixel minimum move. The root must have a CanvasScaler.
		mScreenScale = Screen.width / cs.referenceResolution.x;
		SPINNER_R = mScreenScale * 2000;
		MOVING_DISTANCE = mScreenScale * 10;
	}

	void Start ()
	{
		mGm = transform.parent.GetComponent<GameMain> ();
		// Angles are measured around the screen centre, not around the spinner's own position.
		mCenterPos = new Vector2 (Screen.width / 2, Screen.height / 2);
	}

	public void SetSpinner (SpinnerCtrl sc)
	{
		mSpinnerCtrl = sc;
	}

	void CheckInRange (Vector2 pos)
	{
		mInRange = Vector2.Distance (pos, mCenterPos) <= SPINNER_R;
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		if (mUICamera == null) {
			mUICamera = eventData.enterEventCamera;
		}
		CheckInRange(eventData.position);
		OnPoint (eventData.position);
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		CheckInRange(eventData.position);
		OnPoint (eventData.position);
	}

	public void OnDrag (PointerEventData eventData)
	{
		CheckInRange(eventData.position);
		OnPoint (eventData.position);
	}

	// Called when the press is released.
	public void OnPointerUp (PointerEventData eventData)
	{
		CheckInRange(eventData.position);
		OnPoint (eventData.position);
		// Clears tracking after the release point has updated the speed, so the next press does
		// not measure from a stale point.
		mStart = false;
	}

	private float CalAngel (Vector2 startPos, Vector2 endPos)
	{
		float cc = CalCC (startPos, endPos, mCenterPos);
		// Vector2.Angle is unsigned (0 to 180), and the cross product adds the sign: from (100,0)
		// to (0,100) around the centre gives +90, counterclockwise.
		float targetAngle = Vector2.Angle (startPos - mCenterPos, endPos - mCenterPos) * Mathf.Sign (cc);
		return targetAngle;
	}

	void Update ()
	{
		if (mStart) {
			if (Time.time - mLastPosTime > LONG_PRESS_TIME) {
				mSpinnerCtrl.UpdateAngelSpeed (0);//time is too long, force stop;
				mStart = false;
			}
		}
	}

	private void OnPoint (Vector2 position)
	{
		float deltaTime = Time.time - mLastPosTime;
		// Guards the division in OnPoint against a zero interval when two events arrive in the
		// same frame.
		if (deltaTime < 0.00001) {
			deltaTime = 0.00001f;
		}
		if (mStart) {
			
			//移动距离太小不算

			if (Vector2.Distance (mLastPos, position) < MOVING_DISTANCE) {
				return;
			}

			float currAngel = CalAngel (mLastPos, position);
			// Example: 30 degrees swept in 0.05 seconds sets a speed of 600 degrees per second.
			mSpinnerCtrl.UpdateAngelSpeed (currAngel / deltaTime);
		}
		// Out of range, the last speed stays and UIRotate decelerates it on its own.
		if (mInRange) {//else out of range and still rotating, will be stoped.
			mLastPos = position;
			mLastPosTime = Time.time;
			mStart = true;
		} else {
			mStart = false;
		}
	}

	private float CalCC (Vector2 startPos, Vector2 endPos, Vector2 centerPos)
	{
		Vector2 v1 = startPos - centerPos;
		Vector2 v2 = endPos - centerPos;
		float cc = v1.x * v2.y - v1.y * v2.x;
		return cc;
	}

	

	private void DrawLine (Vector2 startPos, Vector2 endPos)
	{
		Vector3 startV = mUICamera.ScreenToWorldPoint (startPos);
		Vector3 endV = mUICamera.ScreenToWorldPoint (endPos);
		Debug.DrawLine (transform.position+startV, transform.position+endV, Color.red, 5f);
	}

	private void SendEventToGm ()
	{
		if (mGm == null) {
			Debug.LogError ("GameMain is null!");
			return;
		}
	}
}
