/// <summary>
/// Concrete request set to REQUEST kind that returns its stored PollResponse.
/// </summary>
public sealed class DefaultRequest : RequestBase
{
	PollResponse response;

	public DefaultRequest()
	{
		SetKind(Message2.MessageKind.REQUEST);
	}

	public override PollResponse GetResponse()
	{
		return response;
	}
}
