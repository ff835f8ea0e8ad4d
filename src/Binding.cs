/// <summary>
/// A parameter payload that gives its bytes.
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

  public abstract byte[] ConvertToByteStream();
}
