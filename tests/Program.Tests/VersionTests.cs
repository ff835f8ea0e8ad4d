using Xunit;

public class VersionTests
{
  [Fact]
  public void ParsesTheFourParts()
  {
    SemanticVersion version = new SemanticVersion("v20.21.32.36");
    Assert.Equal(20u, version.GetMajor());
    Assert.Equal(21u, version.GetMinor());
    Assert.Equal(32u, version.GetPatch());
    Assert.Equal("36", version.GetPrerelease());
  }
}
