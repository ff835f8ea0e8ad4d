/// <summary>
/// A packet for one component with its payload bytes.
/// </summary>
public class Packet
{
  protected ComponentId component;
  protected byte[] payload;

  public Packet(ComponentId component, byte[] payload)
  {
    this.component = component;
    this.payload = payload;
  }
}
