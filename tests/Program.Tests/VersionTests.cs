using System;
using System.IO;
using Xunit;

/// <summary>
/// Tests in this collection run one at a time, so swapping the global Console.Out cannot capture
/// other tests' output.
/// </summary>
[Collection("Console")]
public class VersionTests
{
  [Fact]
  public void ParsesTheFourPartsAndRefusesGarbage()
  {
    var v = new SemanticVersion("v20.21.32.36");
    Assert.Equal((20u, 21u, 32u, "36"), (v.GetMajor(), v.GetMinor(), v.GetPatch(), v.GetBuild()));
    // Offset 1 skips the first part, so 21, 32 and 36 become major, minor and patch.
    var p = new SemanticVersion("v20.21.32.36", 1);
    Assert.Equal((21u, 32u, 36u), (p.GetMajor(), p.GetMinor(), p.GetPatch()));
    Assert.Throws<FormatException>(() => new SemanticVersion("tarog"));
    Assert.Throws<FormatException>(() => new SemanticVersion("v99999999999.1"));
  }

  /// <summary>
  /// Leading zeros in the build compare equal. With an offset, the first part compared is reported
  /// as Major.
  /// </summary>
  [Theory]
  [InlineData("v20.21.32.36", "v20.21.32.36", 0u, CompareResult.Equal, false)]
  [InlineData("v21.0.0.0", "v20.21.32.36", 0u, CompareResult.Major, true)]
  [InlineData("v20.21.32.36", "v20.24.32.36", 0u, CompareResult.Minor, false)]
  [InlineData("v20.21.32.36", "v20.21.31.36", 0u, CompareResult.Patch, true)]
  [InlineData("v20.21.32.9", "v20.21.32.10", 0u, CompareResult.Build, false)]
  [InlineData("v20.21.32.036", "v20.21.32.36", 0u, CompareResult.Equal, false)]
  [InlineData("v20.21.32h", "v20.21.32f", 0u, CompareResult.Build, true)]
  [InlineData("v20.21.32.36", "v99.98.32.36", 2u, CompareResult.Equal, false)]
  [InlineData("v20.21.32.36", "v99.98.32.36", 1u, CompareResult.Major, false)]
  [InlineData("tarog", "v20.21.32.36", 0u, CompareResult.Error, false)]
  public void ComparesVersions(string a, string b, uint package, CompareResult expected, bool firstIsNewer)
  {
    Assert.Equal(expected, SemanticVersion.CompareVersions(a, b, package, out bool newer));
    Assert.Equal(firstIsNewer, newer);
    // CompareVersionsAt takes no offset, so it is checked only at offset 0.
    if (package == 0)
    {
      Assert.Equal(expected, SemanticVersion.CompareVersionsAt(a, b, out newer));
      Assert.Equal(firstIsNewer, newer);
    }
  }

  [Theory]
  [InlineData("v20.21.32.36", "v20.21.31.1", ConstraintResult.Match)]
  [InlineData("v20.21", "v19.21", ConstraintResult.MajorMismatch)]
  [InlineData("v20.22", "v20.21", ConstraintResult.MinorNewer)]
  [InlineData("v20.20", "v20.21", ConstraintResult.MinorOlder)]
  [InlineData("tarog", "v20.21", ConstraintResult.Invalid)]
  public void MatchesConstraint(string a, string b, ConstraintResult expected)
  {
    Assert.Equal(expected, SemanticVersion.MatchesConstraint(a, b));
  }

  [Fact]
  public void RunExamplesPrintsItsLines()
  {
    TextWriter old = Console.Out;
    var w = new StringWriter();
    Console.SetOut(w);
    try { SemanticVersion.RunExamples(); }
    finally { Console.SetOut(old); }
    // The output ends with a newline, so the last element is empty and lines[^2] is the last
    // printed line.
    string[] lines = w.ToString().Split(Environment.NewLine);
    Assert.Contains("v20.21.32.36 extracted is:Major:20 Minor:21 Patch:32 Build:36", lines);
    Assert.Contains("v20.21.32h extracted is:Major:20 Minor:21 Patch:0 Build:32h", lines);
    Assert.Equal("Package 2 are equals as expexted.", lines[^2]);
  }
}
