/// <summary>
/// Abstract base that sets messages to REQUEST kind, and subclasses supply GetResponse.
/// </summary>
public abstract class RequestBase : Message2
{
	public abstract PollResponse GetResponse();

	public RequestBase()
	{
		SetKind(Message2.MessageKind.REQUEST);
	}
}
