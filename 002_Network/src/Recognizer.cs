/*
 * Wraps one speech recognition session on a generated game object. Instantiate stores the result
 * callbacks and sets Prepare. StartRecognize starts SpeechKit and sets a five-second deadline, and
 * Update calls Stop once that deadline passes. Disabling the component cancels any active session.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Common/Recognizer")]
public class Recognizer : MonoBehaviour
{
	public static Recognizer Instantiate(Action<string> _Success, Action<string> _Failed)
	{
		Recognizer recognizer = Utility.CreateObject<Recognizer>(null, "Recognizer");
		recognizer.Success = _Success;
		recognizer.Failed = _Failed;
		recognizer.Status = State.Prepare;

		return recognizer;
	}

	public void StartRecognize()
	{
		Status = State.Initial;
		SpeechKit.start();
		// RecTime is an absolute Time.time deadline; a start at 12.0 gives 17.0.
		RecTime = Time.time + MaxTime;
	}

	public void Remove()
	{
		Destroy(gameObject);
	}

	#region Public

	public Action<string> Success { get; private set; }
	public Action<string> Failed { get; private set; }
	public State Status { get; set; }

	public float RecTime { get; private set; }


	public float MaxTime
	{
		get { return 5.0f; }
	}

	public enum State
	{
		Idle,
		Prepare,
		Initial,
		Recording,
		Procissing,
		Stoping,
		Canceling
	}

	public void Cancel()
	{
		if (Status == State.Initial ||
			Status == State.Recording ||
			Status == State.Procissing)
		{
			Status = State.Canceling;
			SpeechKit.cancel();
		}
	}

	public void Stop()
	{
		// Stop acts only in Recording, while Cancel also covers Initial and Procissing; in every
		// other state both calls do nothing.
		if (Status == State.Recording)
		{
			Status = State.Stoping;
			SpeechKit.stop();
		}
	}

	public void OnDisable()
	{
		Cancel();
	}

	public void Update()
	{
		if (Time.time > RecTime)
		{
			Stop();
		}
	}
	#endregion
}
