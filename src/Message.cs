using System.Collections.Generic;

/// <summary>
/// A message body with its access level. WriteTo and Serialize are one thing under two names, and
/// so are ToByteList and GetPayloadBytes: each subclass overrides one of each pair.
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

  public virtual void WriteTo(List<byte> data)
  {
    Serialize(data);
  }

  public virtual void Serialize(List<byte> data)
  {
    WriteTo(data);
  }

  public virtual List<byte> ToByteList()
  {
    return GetPayloadBytes();
  }

  public virtual List<byte> GetPayloadBytes()
  {
    return ToByteList();
  }

  public virtual void ReadFrom(List<byte> data)
  {
  }

  public virtual void AppendPayload(List<byte> data)
  {
  }

  public abstract ComponentId GetComponentId();
}
