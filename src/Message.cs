using System.Collections.Generic;

/// <summary>
/// A message body with its access level.
/// </summary>
public abstract class Message
{
  public enum AccessLevel
  {
    ERROR,
    VALUE
  }

  protected AccessLevel accessLevel;

  protected Message(AccessLevel accessLevel)
  {
    this.accessLevel = accessLevel;
  }

  public string DescribeHeader()
  {
    return accessLevel.ToString();
  }

  /// <summary>
  /// The first byte written tells the body kind: VALUE for ValueMessage, ERROR for ErrorMessage,
  /// whatever its accessLevel.
  /// </summary>
  public abstract void Serialize(List<byte> data);

  public abstract List<byte> GetPayloadBytes();

  public virtual void ReadFrom(List<byte> data)
  {
  }

  public virtual void AppendPayload(List<byte> data)
  {
  }

  public abstract ComponentId GetComponentId();
}
