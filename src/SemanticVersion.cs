/*
 * Parses dotted version strings into major, minor, patch and an alphanumeric build field, and
 * compares two such strings component by component. Each string goes through RemoveVersionPrefix,
 * then optionally ImpostaPackage to drop leading dot-separated parts, then Decodifica's regex.
 * CompareVersions reports the first component that differs and sets an out flag that is true when
 * the first argument is the larger there. MatchesConstraint folds that result into a coarser
 * verdict, and RunExamples prints sample parses and comparisons to the console.
 */
using System;
using System.Text.RegularExpressions;

public sealed class SemanticVersion
{
    uint  m_iMajor;
    uint  m_iMinor;
    uint  m_iPatch;
    string m_sBuild;

    public SemanticVersion(string Versions)
    {
        string strVersions = SemanticVersion.RemoveVersionPrefix(Versions);
        SemanticVersion.Decodifica(strVersions, out m_iMajor, out m_iMinor, out m_iPatch, out m_sBuild);
    }

    public SemanticVersion(string Version, uint package)
    {
        string strVersions = SemanticVersion.RemoveVersionPrefix(Version);
        string strVersionsChk = SemanticVersion.ImpostaPackage(strVersions, package);
        SemanticVersion.Decodifica(strVersionsChk, out m_iMajor, out m_iMinor, out m_iPatch, out m_sBuild);
    }

    public uint GetMajor()
    {
        return m_iMajor;
    }

    public void SetMajor(uint newVer)
    {
        m_iMajor = newVer;
    }
    
    public uint GetMinor()
    {
        return m_iMinor;
    }

    public void SetMinor(uint newVer)
    {
        m_iMinor = newVer;
    }
    
    public uint GetPatch()
    {
        return m_iPatch;
        
    }

    public void SetPatch(uint newVer)
    {
        m_iPatch = newVer;    
    }

    public string GetBuild()
    {
        return m_sBuild;
    }

    public void SetBuild(string newVer)
    {
        m_sBuild = newVer;
    }

    static void Decodifica(string Versions, out uint Major, out uint Minor, out uint Patch, out string Build)
    {
        Regex blank = new Regex(@"\D*(\d+)\.(\d+)(?:(?:\.(\d+))?(?:\.([0-9a-zA-Z]+))?)?$");
        Match match = blank.Match(Versions);

        Major = 0;
        Minor = 0;
        Patch = 0;
        Build = string.Empty;

        try
        {
            if (match.Success && match.Groups.Count > 2)
            {
                GroupCollection groups = match.Groups;

                // Convert.ToUInt32 throws on a digit run above the uint range; the catch below
                // turns that, like a failed match, into a FormatException naming the input.
                Major= Convert.ToUInt32(groups[1].Value);
                Minor= Convert.ToUInt32(groups[2].Value);
                if (match.Groups.Count > 3 && !String.IsNullOrEmpty(groups[3].Value))
                    Patch= Convert.ToUInt32(groups[3].Value);
                if (match.Groups.Count > 4 && !String.IsNullOrEmpty(groups[4].Value))
                    Build = groups[4].Value;
            }
            else
            {
                throw new FormatException(Versions + " non è un numero di versione valido.");
            }
        }
        catch (Exception)
        {
            throw new FormatException(Versions + " non è un numero di versione valido.");
        }
    }

    public static string RemoveVersionPrefix(string Version)
    {
      // The leftmost match starts at index 0 and the greedy .* reaches the last v or V followed by
      // optional spaces and a dot, so abc v.1.2 becomes 1.2. A v followed directly by a digit does
      // not match, so v20.21 comes back unchanged.
      Regex re = new Regex(@"\s*(.*)\s*[vV]\s*[.]");

      string str = re.Replace(Version, string.Empty, 1);
      
      return str;
    }

    public static CompareResult CompareVersions(string Ver, string VerDaVerificare, uint Package, out bool PiuUnoArriva)
    {
      string ver1  = RemoveVersionPrefix(Ver);
      string ver2  = RemoveVersionPrefix(VerDaVerificare);
            
      string verc1 = ImpostaPackage(ver1, Package);
      string verc2 = ImpostaPackage(ver2, Package);

      PiuUnoArriva = false;

      // Strings that are equal after trimming return Equal without parsing, so two identical
      // unparsable strings still count as Equal rather than Error.
      if (string.Compare(verc1, verc2) == 0)
      {
          return CompareResult.Equal;
      }

      uint Major1;
      uint Minor1;
      uint Patch1;
      string     Build1;

      uint Major2;
      uint Minor2;
      uint Patch2;
      string     Build2;

      try
      {
        // A parse failure on either side is reported as Error, and the out flag stays false.
        Decodifica(verc1, out Major1, out Minor1, out Patch1, out Build1);
        Decodifica(verc2, out Major2, out Minor2, out Patch2, out Build2);
      }
      catch(FormatException)
      {
          return CompareResult.Error;
      }
            
      // Components are checked in order and the first difference decides the result; the flag is
      // true when the first version's value is the larger.
      if (Major1 != Major2)
      {
          PiuUnoArriva = Major1 > Major2;
          return CompareResult.Major;
      }

      if (Minor1 != Minor2)
      {
          PiuUnoArriva = Minor1 > Minor2;
          return CompareResult.Minor;
      }

      if (Patch1 != Patch2)
      {
          PiuUnoArriva = Patch1 > Patch2;
          return CompareResult.Patch;
      }

      string[] verBuild1 = Build1.Split(new[] { '.' } );
      string[] verBuild2 = Build2.Split(new[] { '.' } );

      // Only the segments present in both builds are compared, so if all the shared ones match,
      // the result is Equal even when one build has more segments.
      for (int i = 0; i < verBuild1.Length && i < verBuild2.Length; i++)
      {
          // Try and simple integer comparison first.
          // Perform string comparison if either item cannot be cast into an
          // integral.
          int pos1;
          int pos2;
          int diff;

          pos1 = 0;
          pos2 = 0;
          diff = 0;

          try
          {
              pos1 = int.Parse(verBuild1[i]);
              pos2 = int.Parse(verBuild2[i]);
              // The numeric comparison runs when both segments parse, so 036 equals 36; checked
              // sends an overflowing difference to the string comparison as well.
              diff = checked(pos1 - pos2);
          }
          catch (Exception e) when (e is FormatException || e is OverflowException)
          {
              diff = string.Compare(verBuild1[i], verBuild2[i]);
          }

          if (diff != 0)
          {
              PiuUnoArriva = diff > 0;
              return CompareResult.Build;
          }
      }

      return CompareResult.Equal;
    }

    static string ImpostaPackage(string strVersions, uint package)
    {
      string strReturn = strVersions;

      if (package == 0 || strVersions.Length == 0)
      {
        return strVersions;
      }

      int pos = 0;

      for (int i=0; i<package && pos >= 0; i++)
      {
        pos = strVersions.IndexOf('.', pos+1);
      }

      if (pos > 0)
      {
        strReturn = strVersions.Substring(pos + 1);
      }

      return strReturn;
    }

    public static CompareResult CompareVersionsAt(string Versions, string VersionToCheck, out bool PiuUnoArriva)
    {
        return CompareVersions(Versions, VersionToCheck, 0, out PiuUnoArriva);
    }

    public static ConstraintResult MatchesConstraint (string Versions, string VersionToCheck)
    {
      bool moreThan;
      CompareResult v1 = CompareVersionsAt(Versions, VersionToCheck, out moreThan);
     
      // Equal, Patch and Build all count as a match. A Minor difference splits by direction, and
      // Error falls to the default as Invalid.
      switch (v1)
      {
        case CompareResult.Equal:
        case CompareResult.Patch:
        case CompareResult.Build:
            return ConstraintResult.Match;
        case CompareResult.Major:
            return ConstraintResult.MajorMismatch;
        case CompareResult.Minor :
            {
              if (moreThan == true)     return ConstraintResult.MinorNewer;
              else                      return ConstraintResult.MinorOlder;
            }

        default:
            {
              return ConstraintResult.Invalid;
            }
      }
    }

    public static void RunExamples()
    {
        string[] strVersioni = { "v20.21.32.36", "tarog", "20.21.32.36", "20.21.32" };
        foreach (string strVersione in strVersioni)
        {
            try
            {
                string endString = RemoveVersionPrefix(strVersione);
                Console.WriteLine(strVersione + " extracted is:" + endString);
            }
            catch (FormatException exc)
            {
                Console.WriteLine(exc.Message);
            }
        }

        {// version checking.
            string[] strVersioni2 = { "v20.21.32.36", "v20.21.32h", "v20.24.32.36", "v20.21.31.36", "v20.21.32f", "v10.21.32.35", "v20.21.32.34" };
            foreach (string strVersione in strVersioni2)
            {
                try
                {
                    SemanticVersion ec = new SemanticVersion(strVersione);
                    Console.WriteLine(strVersione + " extracted is:" + "Major:" + ec.GetMajor() + " Minor:" + ec.GetMinor() + " Patch:" + ec.GetPatch() + " Build:" + ec.GetBuild());
                }
                catch (FormatException exc)
                {
                    Console.WriteLine(exc.Message);
                }
            }

            // version2 full check.
            bool moreThan;
            {
                // Build 36 beats 33, so the flag is true and here. is printed; the later blocks
                // repeat the pattern for minor and build differences.
                CompareVersionsAt("v20.21.32.36", "v20.21.32.33", out moreThan);
                if (moreThan == false)   Console.WriteLine("" + " not here.");
                else                     Console.WriteLine("" + " here.");   
            }{
                CompareVersionsAt("v20.21.32", "v20.21.32.33", out moreThan);
                if (moreThan == true)   Console.WriteLine("" + " here.");
                else                    Console.WriteLine("" + " not here.");   
            }{
              CompareVersionsAt("v20.24.32.36", "v20.21.32.36", out moreThan);
              if (moreThan == true)     Console.WriteLine("" + " here.");
              else                      Console.WriteLine("" + " not here.");   
            }{
              CompareVersionsAt("v20.24.32.36", "v20.21.32.36", out moreThan);
              if (moreThan == true)     Console.WriteLine("" + " here.");
              else                      Console.WriteLine("" + " not here.");   
            }{
              CompareVersionsAt("v20.21.32.36", "v20.21.32.35", out moreThan);
              if (moreThan == true)     Console.WriteLine("" + " here.");
              else                      Console.WriteLine("" + " not here.");   
            }{
              // With package 2 both sides trim to 32.36 and compare equal as strings.
              CompareResult packageResult = CompareVersions("v20.21.32.36", "v20.21.32.36", 2, out moreThan);
              if (packageResult == CompareResult.Equal) Console.WriteLine("Package 2 are equals as expexted.");
              else                      Console.WriteLine("Package 2 are not equal, ERROR.");  
            }
        }
    }
}

public enum CompareResult
{
   Equal,
   Major,
   Minor,
   Patch,
   Build,
   Error
}

public enum ConstraintResult
{
  Match,
  MajorMismatch,
  MinorNewer,
  MinorOlder,
  Invalid
}
