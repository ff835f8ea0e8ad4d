/// <summary>
/// A request that carries file data, addressed to channel 0.
/// </summary>
public sealed class FileRequest : Request
{
  public FileRequest(byte[] data)
  {
    this.Command = Message2.MessageType.REQUEST;
    this.data = data;
    this.Finish();
  }
}
