/// <summary>
/// A timed step run by StatesPool: started once its StartTime has come, updated, and stopped at
/// StopTime.
/// </summary>
public interface IState
{
	bool IsInited { get; set; }

	float StartTime { get; }

	float StopTime { get; }

	void Start();

	void Update(float _Time);

	void Stop();
}
