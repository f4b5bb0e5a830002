/// <summary>
/// Holds a duration and the last sampled time; Init resets the time to zero.
/// </summary>
public class Timer : ISample {

	public Timer() {

	}

	public float Timeout {
		get;
		set;
	}

	public float Duration {
		get;
		set;
	}

	public void Init( float _Duration ) {
		Duration = _Duration;
		Timeout = 0.0f;
	}

	public void Sample( float _Time ) {
		Timeout = _Time;
	}
}
