/// <summary>
/// What a transport received for a request; it has no encoder of its own.
/// </summary>
public sealed class PollResponse : ResponseMessage
{
  public PollResponse(RequestBase request) : base(request, null)
  {
  }
}
