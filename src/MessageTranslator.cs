using System;
using System.Collections.Generic;
using System.Collections.Specialized;

/// <summary>
/// Converts between protocol frames and internal messages. A frame operation that no branch handles
/// yields no message rather than an error.
/// </summary>
public static class MessageTranslator {

	/// <summary>
	/// Sets the frame type from the message type. A type outside these five cases leaves the frame
	/// type unset. For both request and response kinds, source and target are written as decimal
	/// text of their numeric values.
	/// </summary>
	public static Frame DescribeMessage(Message2 message) {
		Frame frame = new Frame();
		switch (message.Command) {
			case Message2.MessageType.REQUEST: {
				frame.SetTypeName(StringTable.Get(-348926025));
				break;
			}

			case Message2.MessageType.RESPONSE: {
				frame.SetTypeName(StringTable.Get(-348926047));
				break;
			}

			case Message2.MessageType.TRANSPARENT: {
				frame.SetTypeName(StringTable.Get(-348933170));
				break;
			}

			case Message2.MessageType.FLOW: {
				frame.SetTypeName(StringTable.Get(-348926037));
				break;
			}

			case Message2.MessageType.ERROR: {
				frame.SetTypeName(StringTable.Get(-348925996));
				break;
			}
		}
		if (message.GetKind() == Message2.MessageKind.REQUEST) {
			Request request = (Request)message;
			frame.SetSource(request.GetSource().ToString());
			frame.SetTarget(request.GetTarget().ToString());
		}
		else if (message.GetKind() == Message2.MessageKind.RESPONSE) {
			ResponseMessage response = (ResponseMessage)message;
			frame.SetSource(response.GetSource().ToString());
			frame.SetTarget(response.GetTarget().ToString());
		}
		return frame;
	}

	/// <summary>
	/// Only GET and SET frames produce a message; every other operation returns null. Only the
	/// first label is read. When there is none, the component is 0 and the write data is null.
	/// </summary>
	public static Message2 ParseMessage(Frame frame) {
		Message2 message = null;
		ChannelId source = (ChannelId)(ushort)0;
		ChannelId target = (ChannelId)(ushort)0;
		ushort component = 0;
		Frame.Operation operation = frame.GetOperation();
		Logger2.Trace(StringTable.Get(-348920766));
		if (operation == Frame.Operation.GET || operation == Frame.Operation.SET) {
			source = (ChannelId)frame.GetSource();
			target = (ChannelId)frame.GetTarget();
		}
		switch (operation) {
			case Frame.Operation.GET: {
				if (frame.GetLabels().Count > 0) {
					component = (ushort)(ComponentId)frame.GetLabels()[0].Bank;
				}
				message = new ConnectionBuilder(source, target, (ComponentId)component);
				break;
			}
			case Frame.Operation.SET: {
				byte[] data = null;
				if (frame.GetLabels().Count > 0) {
					component = (ushort)(ComponentId)frame.GetLabels()[0].Bank;
					data = ByteConverter.AsciiHexToBytes(frame.GetLabels()[0].Headers);
				}
				message = new SetRequest(source, target, (ComponentId)component, data);
				break;
			}
		}
		if (message != null) {
			if (frame.GetLabels().Count > 0) {
				message.rs = frame.GetLabels()[0].adf;
			}
			// A zero value from the frame leaves the message's own timeout in place.
			if (frame.Options.GetTimeout() != 0) {
				message.Timeout = frame.Options.GetTimeout();
			}
		}
		return message;
	}

	/// <summary>
	/// The null check comes after AttachHeader because the message is passed by reference.
	/// GetTypeName() must return at least three characters, or Substring throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private static void AddRequest(ref Frame frame, ref Header header, ref Message2 message, ref List<Message2> messages) {
		NodeBuilder.AttachHeader(ref header, ref message);
		if (message != null) {
			message.rs = header.of;
			if (frame.Options.GetTimeout() != 0) {
				message.Timeout = frame.Options.GetTimeout();
			}
			int valueCount = 0;
			if (header.Value != null) {
				valueCount = header.Value.Count;
			}
			// The list count before Add is the index this message will take.
			string position = messages.Count.ToString();
			Logger2.Trace(StringTable.Get(-348920644) + position + StringTable.Get(-348926496) + message.GetTypeName().Substring(0, 3) + StringTable.Get(-348927666) + message.GetName() + StringTable.Get(-348920630) + header.GetName() + StringTable.Get(-348920583) + valueCount.ToString());
			messages.Add(message);
		}
	}

	private static void AddIdentityRequest(ref Frame frame, ref List<Message2> messages, ChannelId source, ChannelId target, string identity) {
		Header header = new Header(identity);
		Message2 message = new ConnectionBuilder(source, target, (ComponentId)header.GetName());
		AddRequest(ref frame, ref header, ref message, ref messages);
	}

	/// <summary>
	/// Appends to the given list and returns that same list. PING, WINK, RESTART and IDENTITY build
	/// fixed messages and skip the per-header loop. Every other operation gives each header its own
	/// message.
	/// </summary>
	public static List<Message2> ProcessRequests(Frame frame, ref AltSessionFlags headers, ref List<Message2> messages) {
		int count;
		int secondCount;
		string prefix;
		string format;
		ChannelId defaultSource = (ChannelId)(ushort)0;
		ChannelId source = (ChannelId)(ushort)0;
		ChannelId defaultTarget = (ChannelId)(ushort)0;
		ChannelId target = (ChannelId)(ushort)0;
		Header header = null;
		Message2 message = null;
		Frame.Operation operation;
		bool pending;
		bool isBlock;
		bool useDefault;
		bool typed;
		AltSessionFlags group = new AltSessionFlags();
		operation = frame.GetOperation();
		if (operation == Frame.Operation.GET || operation == Frame.Operation.PING || operation == Frame.Operation.WINK || operation == Frame.Operation.IDENTITY || operation == Frame.Operation.VALUE || operation == Frame.Operation.SET || operation == Frame.Operation.GETVLD || operation == Frame.Operation.SETVLD) {
			defaultSource = (ChannelId)frame.GetSource();
			defaultTarget = (ChannelId)frame.GetTarget();
		}
		source = defaultSource;
		target = defaultTarget;
		// secondCount is only logged; count alone drives the loop.
		count = headers.GetHeadersCount();
		secondCount = headers.GetHeadersCount();
		Logger2.Trace(StringTable.Get(-348920604) + count.ToString() + StringTable.Get(-348919002) + secondCount.ToString());
		pending = true;
		switch (operation) {
			case Frame.Operation.PING:
			case Frame.Operation.WINK:
			case Frame.Operation.RESTART:
			case Frame.Operation.IDENTITY: {
				// Zeroing count also keeps the header loop empty for these operations.
				count = 0;
				message = null;
				switch (operation) {
					case Frame.Operation.PING: {
						// PING and WINK differ only in the value passed to aex: 2 for PING, 1 for
						// WINK.
						frame.Options.aet(1);
						frame.Options.aex(2);
						message = new ConnectionBuilder(source, target, (ComponentId)Parameters.GetComponent((Parameters.FixedRequest)0));
						pending = false;
						break;
					}
					case Frame.Operation.WINK: {
						frame.Options.aet(1);
						frame.Options.aex(1);
						message = new ConnectionBuilder(source, target, (ComponentId)Parameters.GetComponent((Parameters.FixedRequest)0));
						pending = false;
						break;
					}
					case Frame.Operation.RESTART: {
						byte[] restartData = ByteConverter.AsciiHexToBytes(Parameters.GetData((Parameters.FixedRequest)1));
						message = new SetRequest(source, target, (ComponentId)Parameters.GetComponent((Parameters.FixedRequest)1), restartData);
						pending = false;
						break;
					}
					case Frame.Operation.IDENTITY: {
						// Identities of zero or one character are skipped. Each remaining identity
						// is added as it is built, so no single message is left to add afterwards.
						string[] identities = Parameters.GetIdentities();
						foreach (string identity in identities) {
							if (identity.Length > 1) {
								AddIdentityRequest(ref frame, ref messages, (ChannelId)frame.GetSource(), (ChannelId)frame.GetTarget(), identity);
							}
						}
						message = null;
						pending = false;
						break;
					}
				}
				if (message != null) {
					if (frame.Options.GetTimeout() != 0) {
						message.Timeout = frame.Options.GetTimeout();
					}
					messages.Add(message);
				}
				message = null;
				break;
			}
		}
		if (pending) {
			for (int index = 0; index < count; index++) {
				header = headers.GetHeader(index);
				// Reset for each header, so a source or target override on one header does not
				// carry into the next.
				source = defaultSource;
				target = defaultTarget;
				if (header.Source != null) {
					source = (ChannelId)header.Source;
				}
				if (header.Target != null) {
					target = (ChannelId)header.Target;
				}
				message = NodeBuilder.CreateHeaderNode(ref frame, ref header);
				// Only headers that CreateHeaderNode does not turn into a message go through the
				// operation switch.
				if (message == null) {
					// group is cleared and then holds only the current header, which the
					// constructors below receive by reference.
					group.Clear();
					group.AddKVP(header);
					prefix = StringTable.Get(-348918948) + header.GetName();
					if (header.GetIndex() >= 0) {
						prefix = ((prefix + StringTable.Get(-348926513)) + header.GetIndex().ToString()) + StringTable.Get(-348926496);
					}
					format = string.Empty;
					if (header.GetFormat() != null) {
						format = header.GetFormat();
					}
					// The header kind, compared in lower case, can override the frame operation. A
					// mismatch is logged but still followed.
					Frame.Operation headerOperation = operation;
					string kind = header.Kind.GetName().ToLower();
					if (kind == StringTable.Get(-348918894)) {
						headerOperation = Frame.Operation.SET;
					}
					else if (kind == StringTable.Get(-348937409)) {
						headerOperation = Frame.Operation.GET;
					}
					if (operation != headerOperation) {
						Logger2.Trace(prefix + StringTable.Get(-348918884) + operation.ToString() + StringTable.Get(-348940228) + headerOperation.ToString());
					}
					try {
						switch (headerOperation) {
							case Frame.Operation.PING: {
								message = null;
								break;
							}
							case Frame.Operation.WINK: {
								message = null;
								break;
							}
							case Frame.Operation.RESTART: {
								message = null;
								break;
							}
							case Frame.Operation.GETVLD: {
								Logger2.Error(StringTable.Get(-348918871));
								message = null;
								break;
							}
							case Frame.Operation.GET: {
								if (header.GetIndex() < 0 && format.IndexOf(StringTable.Get(-348919280)) == 0) {
									header.SetIndex(0);
									header.SetFormat(StringTable.Get(-348919268));
									format = header.GetFormat();
								}
								isBlock = false;
								if (format.IndexOf(StringTable.Get(-348919268)) >= 0 || format.IndexOf(StringTable.Get(-348919286)) >= 0 || format.IndexOf(StringTable.Get(-348919238)) >= 0 || format.IndexOf(StringTable.Get(-348919249)) >= 0) {
									isBlock = true;
									header.SetIndex(0);
								}
								// A block read records oo = 2 and the header's loop index in ListIndex,
								// with value type 1 and no data.
								if (header.GetIndex() == 0 && isBlock) {
									byte[] blockData = null;
									Logger2.Trace(prefix + StringTable.Get(-348919229));
									header.oo = 2;
									header.ListIndex = index;
									message = new SetRequest(ref group, source, target, (ComponentId)header.GetName(), (Parameters.ValueType)1, blockData);
								}
								else if (header.GetIndex() == 0 && header.GetFormat() == StringTable.Get(-348931521)) {
									byte[] listData = null;
									Logger2.Trace(prefix + StringTable.Get(-348919168));
									message = new SetRequest(ref group, source, target, (ComponentId)header.GetName(), (Parameters.ValueType)11, listData);
								}
								else {
									Logger2.Trace(prefix + StringTable.Get(-348919126));
									// A header forced to GET under a frame of another operation
									// produces no message.
									if (operation == Frame.Operation.GET) {
										message = new ConnectionBuilder(ref group, source, target, (ComponentId)header.GetName());
									}
									else {
										message = null;
									}
								}
								break;
							}
							case Frame.Operation.SETVLD: {
								Logger2.Error(StringTable.Get(-348919081));
								message = null;
								break;
							}
							case Frame.Operation.SET: {
								useDefault = true;
								if (format == StringTable.Get(-348919522)) {
									useDefault = true;
								}
								if (useDefault) {
									typed = true;
									// This format adds two messages directly: a start write
									// flagged rn, then a follow-up read built from a copied header
									// set to index -1. message is cleared so the end of the loop
									// adds nothing more.
									if (format.IndexOf(StringTable.Get(-348919542)) >= 0) {
										byte[] startData = null;
										header.SetIndex(0);
										header.oo = 4;
										header.ListIndex = index;
										Logger2.Trace(prefix + StringTable.Get(-348919492));
										message = new SetRequest(ref group, source, target, (ComponentId)header.GetName(), (Parameters.ValueType)6, startData);
										message.rn = true;
										AddRequest(ref frame, ref header, ref message, ref messages);
										Logger2.Trace(prefix + StringTable.Get(-348919444));
										Header followHeader = new Header(header);
										followHeader.SetIndex(-1);
										message = new ConnectionBuilder(ref message, source, target, (ComponentId)header.GetName(), false);
										message.rn = false;
										AddRequest(ref frame, ref followHeader, ref message, ref messages);
										message = null;
										useDefault = false;
										typed = false;
									}
									else if (header.GetIndex() == 0 && format != StringTable.Get(-348919341)) {
										byte[] streamData = null;
										header.oo = 4;
										header.ListIndex = index;
										header.SetIndex(0);
										Logger2.Trace(prefix + StringTable.Get(-348919356));
										message = new SetRequest(ref group, source, target, (ComponentId)header.GetName(), (Parameters.ValueType)6, streamData);
										message.rn = true;
										AddRequest(ref frame, ref header, ref message, ref messages);
										useDefault = false;
									}
									// Typed writes take an index from 0 to 65534. The type defaults to
									// INT16. A format without the 16-bit token gets a prefix
									// before it is logged.
									if (typed && header.GetIndex() >= 0 && header.GetIndex() < 65535) {
										Parameters.ValueType valueType = Parameters.ValueType.INT16;
										if (format.IndexOf(StringTable.Get(-348919795)) >= 0) {
											valueType = Parameters.ValueType.INT16;
										}
										else if (format.IndexOf(StringTable.Get(-348919747)) >= 0) {
											valueType = Parameters.ValueType.INT8;
										}
										else {
											valueType = Parameters.ValueType.INT16;
											if (format.IndexOf(StringTable.Get(-348919795)) < 0) {
												format = StringTable.Get(-348919763) + format;
											}
										}
										Logger2.Trace(prefix + StringTable.Get(-348919716) + format + StringTable.Get(-348913810) + ((ushort)valueType).ToString() + StringTable.Get(-348919685) + header.GetIndex().ToString());
										message = new SetRequest(ref group, source, target, (ComponentId)header.GetName(), valueType, header.Value.ToArray());
										useDefault = false;
									}
								}
								// An untyped write is used only when no branch above cleared
								// useDefault.
								if (useDefault) {
									Logger2.Trace(prefix + StringTable.Get(-348919703));
									message = new SetRequest(ref group, source, target, (ComponentId)header.GetName(), header.Value.ToArray());
								}
								break;
							}
							// Answers the frame's own request with this header's values, wrapped
							// in an encoder for that request's identity.
							case Frame.Operation.VALUE: {
								Logger2.Trace(prefix + StringTable.Get(-348919662));
								Request request = (Request)frame.GetAnsweredRequest();
								Identity identity = new Identity(request.GetEncoder().GetIdentity());
								identity.Reverse();
								ValueMessage value = new ValueMessage((ComponentId)header.GetName(), header.Value.ToArray());
								Encoder encoder = new Encoder(identity, value);
								message = new ResponseMessage(request, encoder);
								break;
							}
							case Frame.Operation.STATUS: {
								break;
							}
						}
					}
					catch (Exception exception) {
						Logger2.Error(prefix + StringTable.Get(-348919679) + exception.Message);
						message = new DefaultRequest();
						header.ErrorText = exception.Message;
						message.SetTest(frame);
						message.sc = true;
						message.sa = true;
						message.ErrorText = exception.Message;
						message.SetSequence(frame.GetSequence());
					}
				}
				if (message != null) {
					AddRequest(ref frame, ref header, ref message, ref messages);
				}
			}
		}
		return messages;
	}

	/// <summary>
	/// The command is compared in lower case. A query without the command key throws
	/// NullReferenceException at ToLower, and an unknown command throws. Source, target and
	/// component are read from the same keys for read and write commands.
	/// </summary>
	public static RequestBase ParseQueryMessage(NameValueCollection query) {
		RequestBase request;
		string command = query[StringTable.Get(-348919637)].ToLower();
		if (command == StringTable.Get(-348919589)) {
			ushort component = (ushort)(ComponentId)query[StringTable.Get(-348917997)];
			request = new ConnectionBuilder((ChannelId)query[StringTable.Get(-348917985)], (ChannelId)query[StringTable.Get(-348918008)], (ComponentId)component);
		}
		else if (command == StringTable.Get(-348919610)) {
			ushort component = (ushort)(ComponentId)query[StringTable.Get(-348917997)];
			byte[] data = ByteConverter.AsciiHexToBytes(query[StringTable.Get(-348933037)]);
			request = new SetRequest((ChannelId)query[StringTable.Get(-348917985)], (ChannelId)query[StringTable.Get(-348918008)], (ComponentId)component, data);
		}
		else if (command == StringTable.Get(-348919563)) {
			byte[] fileData = ByteConverter.AsciiHexToBytes(query[StringTable.Get(-348933037)]);
			request = new FileRequest(fileData);
		}
		else if (command == StringTable.Get(-348919580)) {
			request = new ListRequest((ChannelId)query[StringTable.Get(-348917985)], (ChannelId)query[StringTable.Get(-348918008)]);
		}
		else {
			throw new Exception(StringTable.Get(-348917965));
		}
		return request;
	}
}
