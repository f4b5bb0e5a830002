/// <summary>
/// Base for a round tied to a deal ID: Start is left to subclasses, and Stop runs StopInternal
/// once; later calls return early.
/// </summary>
public abstract class Round
{
    protected Round( long _DealID = 0 )
    {
        this.DealID = _DealID;
    }

    public abstract void Start();

    public long DealID { get; private set; }

    public virtual void Stop()
    {
        if( Finished )
            return;

        Finished = true;

        StopInternal();
    }

    protected abstract void StopInternal();

    public virtual void Update()
    {}

    private bool Finished { get; set; }
}
