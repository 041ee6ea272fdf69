/*
 * One spinner image that serves as a grid button and, after SetInScroll(false), as the spinning
 * copy in the spinner panel. In that second role it gains a UIRotate and a looping swing sound and
 * forwards speed, stop and lap queries to them. The forwarding methods do nothing while UIRotate
 * is absent. StartDrag turns a straight drag into a rotation impulse: drag speed times the
 * distance from the origin to the drag segment, signed by direction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SpinnerCtrl : MonoBehaviour
{
	private enum TouchState
	{
		eStateNull,
		eStateDraging,
		eStateEnd,
	}

	public RawImage mImage;
	public Button mButton;
	private int mIndex;
	private GameMain mGm;
	private TouchState mState;
	private float mStartTime;
	private Vector2 mStartPos = Vector2.zero;
	private Camera mUICamera;
	private UIRotate mRotateCtrl;
	private bool mIsInScroll = true;
	private bool hadInvoke;
	private bool isPointerDown;
	private float recordTime;
	private float interval = 0.8f;
	// Use this for initialization
	void Start ()
	{
		// SetImage and SetInScroll are called right after Instantiate, before this Start runs, so
		// they depend on mImage and mButton already set on the template.
		mImage = gameObject.GetComponent<RawImage> ();
		mButton = gameObject.GetComponent<Button> ();
	}

	public void StopRotate(){
		if (mRotateCtrl != null) {
			mRotateCtrl.StopRotate ();
		}
	}

	public void FollowMe(float angel){
		if (mRotateCtrl != null) {
			mRotateCtrl.FollowMe (angel);
		}
	}

	public void UpdateAngelSpeed(float angel){
		if (mRotateCtrl != null) {
			mRotateCtrl.UpdateAngelSpeed (angel);
		}
	}

	public void SetGameMain (GameMain gm)
	{
		mGm = gm;
	}

	public int GetIndex ()
	{
		return mIndex;
	}

	public void SetInScroll (bool inScroll)
	{
		mIsInScroll = inScroll;
		if (!mIsInScroll) {
			// Adds the components only once; the AudioSource exists before UIRotate.Start runs on
			// a later frame, so UIRotate finds it.
			if (mRotateCtrl == null) {
				mRotateCtrl = gameObject.AddComponent<UIRotate>();
				AudioSource audio = gameObject.AddComponent<AudioSource>();
				audio.clip = (AudioClip)Resources.Load("Audio/Swing",typeof (AudioClip));
				audio.playOnAwake = false;
				audio.loop = true;
				Debug.Log ("SetInScroll");
			}
			if (mButton != null) {
				mButton.enabled = false;
			}
		}
	}

	public void SetIndex (int index)
	{
		mIndex = index;
	}

	public void SetImage (Texture texture)
	{
		if (mImage != null) {
			mImage.texture = texture;
		}
	}

	public int GetLapCount(){
		if (!mIsInScroll) {
			if (mRotateCtrl != null) {
				// Floors the absolute lap count, so 2.7 laps shows as 2; grid items always report
				// 0.
				return Mathf.FloorToInt(Mathf.Abs(mRotateCtrl.GetLapCount()));
			}
		}
		return 0;
	}

	public void ButtonOnClick ()
	{
		Debug.Log (gameObject.name + "被点了");
		// Only grid items open the spinner panel; the spinning copy also has its button disabled.
		if (mIsInScroll) {
			mGm.SelectedOneItem (this);
		}
	}

	public void OnPointerEnter (PointerEventData eventData)//进入视图
	{
		Debug.Log ("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaOnPointerEnter:" + eventData.position);
	}

	public void OnDrag (PointerEventData eventData)
	{
		Debug.Log ("aaaaaaaaaaaaaaaaaaOnDrag:" + eventData.position + " press POS:" + eventData.pressPosition);
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		Debug.Log ("aaaaaaaaaaaaaOnBeginDrag:" + eventData.position + " press POS:" + eventData.pressPosition);
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		Debug.Log (" aaaaaaaaaaaaaaaaaaaOnEndDrag:" + eventData.position + " press POS:" + eventData.pressPosition);
	}

	public void StartDrag (Vector2 startPos, Vector2 endPos, float deltaTime)
	{
		CalRotateForce (startPos, endPos, Vector2.zero, deltaTime);
	}

	private void CalRotateForce (Vector2 startPos, Vector2 endPos, Vector2 centerPos, float deltaTime)
	{
		// The sign of the cross product gives the drag direction around the centre; a drag
		// straight through the centre gives zero and is ignored.
		float cross = CalCC (startPos, endPos, centerPos);
		if (cross == 0) {
			Debug.Log ("CC为零，不算");
			return;
		}
		if (cross > 0) {
			Debug.Log ("逆时针");
		} else if (cross < 0) {
			Debug.Log ("顺时针");
		}
		
		float dis = Vector2.Distance (startPos, endPos);
		Debug.Log ("dis = " + dis);

		//小于设定的长度不算
		if (dis < 5) {
			Debug.Log ("距离太短不算");
			return;
		}
		
		float speed = dis / deltaTime;

		double needDis = CalculateDragVector (startPos, endPos, centerPos);
		double rotateForce = speed * needDis;
		Debug.Log ("rotateForce:" + rotateForce + " force:" + speed + " time:" + deltaTime);
		if (mRotateCtrl != null) {
			mRotateCtrl.StartRotate ((float)rotateForce * Mathf.Sign (cross));
		}
	}

	private float CalCC (Vector2 startPos, Vector2 endPos, Vector2 centerPos)
	{
		Vector2 v1 = startPos - centerPos;
		Vector2 v2 = endPos - centerPos;
		float cc = v1.x * v2.y - v1.y * v2.x;
		return cc;
	}

	/// <summary>
	/// Returns the distance from centerPos to segment AB, or 0 when the centre coincides with an
	/// endpoint.
	/// </summary>
	private double CalculateDragVector (Vector2 startPos, Vector2 endPos, Vector2 centerPos)
	{
		double needDis = 0;
		double disAB;
		double disAO;
		double disBO;

		disAB = vectorDistance (startPos, endPos);
		disAO = vectorDistance (startPos, centerPos);
		disBO = vectorDistance (endPos, centerPos);
		if (disBO <= 0.000001 || disAO <= 0.000001) {
			needDis = 0;
			return needDis;
		}
		if (disAB <= 0.000001) {
			needDis = disAO;
			return needDis;
		}
		// Law of cosines: the angle at A is 90 degrees or more, so A is the nearest point of the
		// segment.
		if (disBO * disBO >= disAB * disAB + disAO * disAO) {
			needDis = disAO;
			return needDis;
		}
		if (disAO * disAO >= disAB * disAB + disBO * disBO) {
			needDis = disBO;
			return needDis;
		}
		// Heron's formula gives the triangle area, and twice the area over the base AB is the
		// height from the centre to the line.
		double p = (disAB + disAO + disBO) / 2;
		double S = Math.Sqrt (p * (p - disAB) * (p - disAO) * (p - disBO));
		
		needDis = 2 * S / disAB;
		Debug.Log ("CalculateDragVector:" + needDis);
		return needDis;
	}

	double vectorDistance (Vector2 a, Vector2 b)
	{
		return Math.Sqrt (((a.x - b.x) * (a.x - b.x)) + ((a.y - b.y) * (a.y - b.y)));
	}
}
