using System;
using System.Collections.Generic;

public sealed class NodeBuilder
{
	public NodeBuilder() {}

	public static Message2 BuildFirst(string testNumber, Frame fxLabels)
	{
		Logger2.Start(StringTable.Int261427);
		List<Message2> lstBK = BuildNodes(testNumber, fxLabels);
		if (lstBK.Count > 0)
		{
			return lstBK[0];
		} 
		else 
		{
			return null;
		}
	}

	#region Build Actions
	private static Message2 BuildAction(Frame fxLabels, Message2.MessageType cmd, bool disableHeaders) 
	{
		Message2 action = new DefaultRequest();
		action.Command = cmd;
		action.SetTest(fxLabels);
		action.DisableHeaders = disableHeaders;
		action.SetName(fxLabels.GetTestName());
		return action;
	}
	

	public static List<Message2> BuildNodes(string testNumber, Frame fxLabels)
	{
		List<Message2> lstBK = new List<Message2>();
		AltSessionFlags action_Headers = new AltSessionFlags();

		List<byte> headers;
		Header kvp;
		
		// Build the headers
		foreach (Attribute2 labelInfo in fxLabels.GetLabels()) 
		{
			headers = null;
			if (!string.IsNullOrEmpty(labelInfo.Headers)) 
			{
				headers = ByteCodec.FromLongHexString(labelInfo.HeaderLength, labelInfo.Headers);
			} 
			else 
			{
				// A label with no header text still adds a header, with an empty byte list.
				headers = new List<byte>();
			}
			kvp = new Header(labelInfo.Bank, headers);
			labelInfo.BuildSTFLFileHeader(ref kvp);
			action_Headers.AddKVP(kvp);
		}

		lstBK.Add(BuildAction(fxLabels, Message2.MessageType.InitTest, true));
		// Flash types other than OPEN and CLOSE add no short-check step.
		switch (fxLabels.GetFlashType()) 
		{
			case Frame.Operation.OPEN:
				lstBK.Add(BuildAction(fxLabels, Message2.MessageType.TestOpenShort, true));
				break;
			case Frame.Operation.CLOSE:
				lstBK.Add(BuildAction(fxLabels, Message2.MessageType.TestClosedShort, true));
				break;
		}

		// Protocol steps go after the init and short-check steps and before the close step, and
		// they get the collected headers by reference. An unmatched test number adds no protocol
		// steps, but init and close are still added.
		switch (testNumber) 
		{
			case StringTable.Int261287:
				MessageTranslator.ProcessRequests(fxLabels, ref action_Headers, ref lstBK);
				break;
			case StringTable.Int261288:
				PollingTransport.ProcessMessages(fxLabels, ref action_Headers, ref lstBK);
				break;
			default:
				break;
		}
		lstBK.Add(BuildAction(fxLabels, Message2.MessageType.CloseTest, true));
		return lstBK;
	}

	#endregion

	#region COMMAND Selection

	public static Frame SelectTag(string testNumber, Message2 bk)
	{
		switch (testNumber) 
		{
			case StringTable.Int261287:
			return MessageTranslator.DescribeMessage(bk);
			case StringTable.Int261288:
			return PollingTransport.BuildResponseEnvelope(bk);
			default:
			    return null;
		}
	}

	public static Message2 CreateHeaderNode(ref Frame fxLabels, ref Header headers)
	{
		bool disableHeaders = false;
		// A node is returned only for a label that trims and lower-cases to LabelStart, or for a
		// blank label with empty header text; otherwise null.
		if (!string.IsNullOrEmpty(headers.Label) || string.IsNullOrEmpty(headers.GetHeaderText()))
		{
            string label = (headers.Label ?? string.Empty).Trim().ToLower();
			if (label.Length > 0) 
			{
				switch (label) 
				{
					case StringTable.LabelStart:
						disableHeaders = true;
						break;
				}
			}
			else if (string.IsNullOrEmpty(headers.GetHeaderText())) 
			{
				disableHeaders = true;
			}

			if (disableHeaders) 
			{
				Message2 action = new DefaultRequest();
				action.SetTest(fxLabels);
				action.DisableHeaders = true;
				action.Data = headers.Value;
				return action;
			}
		}
		return null;
	}
	#endregion

	#region Update Action
	public static void AttachHeader(ref Header kvpHeaders, ref Message2 action) 
	{
		if (action != null) 
		{ 
			// Only the first header attached goes into the header collection; later ones just
			// replace Headers.
			if (action.GetHeaderInfo().GetHeadersCount() == 0)
			{
				action.GetHeaderInfo().AddKVP(kvpHeaders);
			}
			action.Headers = kvpHeaders;
		}
	} 
	#endregion

}
