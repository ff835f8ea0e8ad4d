using System;
using System.Collections.Generic;

// Uses the library as a caller would: version strings, then one test plan.
public static class Example
{
  /// <summary>
  /// Runs the version examples, then prints each step of one SET plan, with wire bytes for the
  /// steps that are requests.
  /// </summary>
  public static void Main()
  {
    SemanticVersion.RunExamples();

    Frame frame = new Frame();
    frame.SetOperation(Frame.Operation.SET);
    frame.SetSource("1");
    frame.SetTarget("2");
    frame.SetTestName("example");
    frame.SetFlashType(Frame.Operation.OPEN);
    Attribute2 label = new Attribute2();
    // Bank "258" becomes component 0x0102 and Headers "0A0B" becomes the data bytes 0A 0B of the
    // SET request.
    label.Bank = "258";
    label.Headers = "0A0B";
    frame.GetLabels().Add(label);

    foreach (Message2 step in NodeBuilder.BuildNodes(StringTable.Int261287, frame))
    {
      string wire = string.Empty;
      // Only Request steps carry an encoder, so only they print a frame.
      if (step is Request)
      {
        List<byte> bytes = new List<byte>();
        new SerializableMessage(((Request)step).GetEncoder()).Write(bytes);
        wire = " frame " + BitConverter.ToString(bytes.ToArray());
      }
      Console.WriteLine(step.Command + " " + step.GetType().Name + wire);
    }
  }
}
