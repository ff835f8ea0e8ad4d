/// <summary>
/// Binds one unit identifier byte with ParameterType.NONE and serializes it as a one-byte stream
/// holding that value.
/// </summary>
public sealed class SingleBytePayload : Binding
{
  private byte unitId;

  public SingleBytePayload(byte unitId) : base(Binding.ParameterType.NONE)
  {
    this.unitId = unitId;
  }

  public override string ToString()
  {
    return "Unit Identifier: " + this.unitId;
  }

  public override byte[] ConvertToByteStream()
  {
    byte[] content = new byte[1];
    content[0] = this.unitId;
    return content;
  }
}
