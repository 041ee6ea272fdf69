/*
 * Spins its transform about z at mCurrSpeed degrees per second, slowing by RESISTANCE per second
 * until it stops, and counts degrees turned for the lap score. UpdateAngelSpeed sets the speed
 * directly and StartRotate adds a scaled impulse; both cap at MAX_SPEED, reset the lap count when
 * starting from rest and send RotateStarted to ancestors. StopRotate sends RotateStoped. The pitch
 * of an optional AudioSource follows the speed.
 */
using UnityEngine;

public class UIRotate : MonoBehaviour
{
	/// <summary>
	/// 3600 degrees per second, ten revolutions per second; a free spin from this speed lasts 10
	/// seconds and turns about 18000 degrees, 50 laps.
	/// </summary>
	private const float MAX_SPEED = 360 * 10;
	private const float FORCE_RATIO = 1f/10f;
	private const float RESISTANCE = 360f;//a = 2π
	private const float LOW_SPEED = 180;
	private const float STOP_SPEED = 5;
	
	private float mCurrSpeed = 0;
	/// <summary>
	/// Absolute degrees turned since the last start from rest; GetLapCount divides by 360, so one
	/// lap is 360 degrees.
	/// </summary>
	private float mRotateLapCount = 0;
	private float mBestLapCount = 0;
	private Transform mTrans;
	private float mDir;
	private AudioSource mAudio;
	// Use this for initialization
	void Start ()
	{
		mTrans = transform;
		mCurrSpeed = 0;
		mAudio = GetComponent<AudioSource> ();
		Debug.Log ("uirotate start");
		if (mAudio != null) {
			Debug.Log ("uirotate audio loop = " + mAudio.loop);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (mTrans != null && mCurrSpeed != 0) {
			float angel = mCurrSpeed * Time.deltaTime;
			mTrans.Rotate (new Vector3 (0, 0, angel));
			SetPitchBySpeed (Mathf.Abs (mCurrSpeed));

			// Stops when the next deceleration step would reach or cross zero, so the speed never
			// reverses; at 60 fps the step is 6 degrees per second.
			if (Mathf.Abs (mCurrSpeed) <= STOP_SPEED || Mathf.Abs (mCurrSpeed) <= Time.deltaTime * RESISTANCE) {
				StopRotate ();
			} else {
				mCurrSpeed -= Time.deltaTime * RESISTANCE * Mathf.Sign (mCurrSpeed);
			}
			// The angle of the current frame is counted even on the frame the spinner stops.
			mRotateLapCount += Mathf.Abs (angel);
		}
	}

	public void FollowMe (float angel)
	{
		if (mCurrSpeed == 0) {
			transform.Rotate (new Vector3 (0, 0, angel));
		}
	}

	public void UpdateAngelSpeed (float angel)
	{
		if (mCurrSpeed == 0) {
			mRotateLapCount = 0;
		}
		if (Mathf.Abs (angel) > MAX_SPEED) {
			// Example: a request of -5000 is clamped to -3600, keeping the direction.
			mCurrSpeed = Mathf.Sign (angel) * MAX_SPEED;
		} else {
			mCurrSpeed = angel;
		}
		
		Debug.Log ("UpdateAngelSpeed angel:" + angel + " speed:" + mCurrSpeed);
		SetPitchBySpeed (Mathf.Abs (mCurrSpeed));
		gameObject.SendMessageUpwards ("RotateStarted");
	}

	public void StartRotate (float force)
	{
		force *= FORCE_RATIO;
		if (mCurrSpeed == 0) {
			mRotateLapCount = 0;
		}
		// The cap takes the sign of the impulse, so a large opposing impulse sets full speed in
		// its own direction.
		if (Mathf.Abs (mCurrSpeed + force) > MAX_SPEED) {
			mCurrSpeed = Mathf.Sign (force) * MAX_SPEED;
		} else {
			mCurrSpeed += force;
		}
		
		Debug.Log ("StartRotate force:" + force + " speed:" + mCurrSpeed);
		SetPitchBySpeed (Mathf.Abs (mCurrSpeed));
		gameObject.SendMessageUpwards ("RotateStarted");
	}

	private void SetPitchBySpeed (float speed)
	{
		if (mAudio == null) {
			return;
		}
		float ft = 1;
		if (speed <= STOP_SPEED) {
			if (mAudio.isPlaying) {
				mAudio.Stop ();
			}
			return;
		} else if (speed < LOW_SPEED) {
			ft = speed / LOW_SPEED;
		} else {
			// Pitch rises linearly to 1 at 180 degrees per second, then from 1 to 3 at MAX_SPEED;
			// 1890 gives 2.
			ft = 1 + 2 * (speed - LOW_SPEED) / (MAX_SPEED - LOW_SPEED);
		}
		mAudio.pitch = ft;
		if (!mAudio.isPlaying) {
			mAudio.Play ();
		}
	}
	
	public void StopRotate ()
	{
		// Sends RotateStoped even when the spinner is already at rest.
		mCurrSpeed = 0;
		SetPitchBySpeed(Mathf.Abs (mCurrSpeed));
		gameObject.SendMessageUpwards ("RotateStoped");
	}

	public float GetLapCount ()
	{
		return mRotateLapCount / RESISTANCE;
	}
}
