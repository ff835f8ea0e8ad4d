/// <summary>
/// While bytes wait, RX_BYTES may be raised again on every pass.
/// </summary>
public enum ConnectionEvent
{
  CONNECTED,
  RX_BYTES,
  DISCONNECTED
}
