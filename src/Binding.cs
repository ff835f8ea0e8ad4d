/// <summary>
/// A parameter payload. ConvertToByteStream and Encode are one thing under two names: each
/// subclass overrides one of them, and either gives its bytes.
/// </summary>
public abstract class Binding
{
  public enum ParameterType
  {
    NONE,
    IDENTIFIER_LIST,
    SOURCE_ROUTE
  }

  protected ParameterType parameterType;

  protected Binding(ParameterType parameterType)
  {
    this.parameterType = parameterType;
  }

  public virtual byte[] ConvertToByteStream()
  {
    return Encode();
  }

  public virtual byte[] Encode()
  {
    return ConvertToByteStream();
  }
}
