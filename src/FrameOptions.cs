/// <summary>
/// Options of a frame: bcx is the timeout that overrides a request's own when not 0; aet and aex
/// are the two values that PING and WINK set.
/// </summary>
public sealed class FrameOptions
{
  private int timeout;
  private int aetValue;
  private int aexValue;

  public int bcx()
  {
    return timeout;
  }

  public void bcx(int timeout)
  {
    this.timeout = timeout;
  }

  public int aet()
  {
    return aetValue;
  }

  public void aet(int value)
  {
    aetValue = value;
  }

  public int aex()
  {
    return aexValue;
  }

  public void aex(int value)
  {
    aexValue = value;
  }
}
