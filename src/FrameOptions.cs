/// <summary>
/// Options of a frame: the timeout that overrides a request's own when not 0; aet and aex
/// are the two values that PING and WINK set; nothing in this library reads them back.
/// </summary>
public sealed class FrameOptions
{
  private int timeout;
  private int aetValue;
  private int aexValue;

  public int GetTimeout()
  {
    return timeout;
  }

  public void SetTimeout(int timeout)
  {
    this.timeout = timeout;
  }

  public void aet(int value)
  {
    aetValue = value;
  }

  public void aex(int value)
  {
    aexValue = value;
  }
}
