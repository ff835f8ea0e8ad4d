using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Buffers bytes delivered by Pump under a mutex. Exchange ends on the request timeout or, when the
/// header sets a quiet gap, once that gap follows data after data arrives.
/// </summary>
public sealed class PollingTransport : Transport {
	private int timeout;

	private bool waiting;

	protected Mutex bufferLock;

	private DateTime lastReceived;

	protected List<byte> receivedBytes;

	public PollingTransport(Dictionary<string, string> settings) {
		// The default of 2500 ms is also the fallback when settings lack the key.
		timeout = 2500;
		bufferLock = new Mutex();
		lastReceived = DateTime.Now;
		receivedBytes = new List<byte>();
		timeout = Config.Get(settings, StringTable.Get(-348974193), 2500);
	}

	public override string ChannelName() {
		return StringTable.Get(-348973829);
	}

	public int Timeout() {
		return timeout;
	}

	public void Timeout(int value) {
		timeout = value;
	}

	/// <summary>
	/// Moves pending input into the buffer and stamps lastReceived under the lock, so Exchange
	/// never reads a half-moved buffer or a stale time.
	/// </summary>
	public override void Pump() {
		bufferLock.WaitOne();
		lastReceived = DateTime.Now;
		receivedBytes.AddRange(Input);
		Input.Clear();
		OnBytesReceived();
		bufferLock.ReleaseMutex();
	}

	/// <summary>
	/// Copies type and addressing from the message's source frame, if any. The message type then
	/// overwrites the frame type whenever it matches a case. Without a source frame, the channel is
	/// the channel name.
	/// </summary>
	public static Frame BuildResponseEnvelope(Message2 message) {
		Frame frame = new Frame();
		Frame source = message.GetTest();
		if (source != null) {
			frame.SetTypeName(source.GetTypeName());
			frame.SetChannel(source.GetChannel());
			frame.agz(source.agz());
		}
		else {
			frame.SetChannel(StringTable.Get(-348973829));
		}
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

			case Message2.MessageType.EXTSYNCH: {
				frame.SetTypeName(StringTable.Get(-348925974));
				break;
			}
		}
		return frame;
	}

	private static void AddMessage(ref Frame frame, ref Header header, ref Message2 message, ref List<Message2> messages, bool noSource, bool noTarget) {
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
			Logger2.Trace(StringTable.Get(-348972079) + message.GetTypeName().Substring(0, 3) + StringTable.Get(-348927666) + message.GetName() + StringTable.Get(-348920630) + header.GetName() + StringTable.Get(-348920583) + valueCount.ToString());
			messages.Add(message);
		}
	}

	public static List<Message2> ProcessMessages(Frame frame, ref AltSessionFlags headers, ref List<Message2> messages) {
		Frame.Operation operation = frame.GetOperation();
		string source = string.Empty;
		string target = string.Empty;
		Header header = null;
		Message2 message = null;
		Logger2.Trace(StringTable.Get(-348972047) + headers.GetHeadersCount().ToString());
		switch (operation) {
			case Frame.Operation.GET: 
			case Frame.Operation.PING: 
			case Frame.Operation.WINK: 
			case Frame.Operation.IDENTITY: 
			case Frame.Operation.VALUE: 
			case Frame.Operation.TRANSP: 
			case Frame.Operation.SET: {
				source = frame.GetSource();
				target = frame.GetTarget();
				break;
			}
		}
		int count = headers.GetHeadersCount();
		for (int i = 0; i < count; ++i) {
			header = headers.GetHeader(i);
			bool noSource = string.IsNullOrEmpty(header.Source);
			bool noTarget = string.IsNullOrEmpty(header.Target);
			message = NodeBuilder.CreateHeaderNode(ref frame, ref header);
			// A header that CreateHeaderNode does not handle becomes a DefaultRequest, so each
			// header yields exactly one message. Clearing message stops it being added twice.
			if (message == null) {
				message = new DefaultRequest();
				AddMessage(ref frame, ref header, ref message, ref messages, noSource, noTarget);
				message = null;
			}
			if (message != null) {
				AddMessage(ref frame, ref header, ref message, ref messages, noSource, noTarget);
			}
		}
		return messages;
	}

	public void NotifyHandler(object sender, Message2.MessageCallback callback, Header header) {
		List<byte> data = new List<byte>();
		data.AddRange(header.Value);
		if (callback != null) {
			callback(sender, data);
		}
		else {
			if (DefaultCallback != null) {
				DefaultCallback(sender, data);
			}
		}
	}

	/// <summary>
	/// Only request kinds, or kind 0, are sent and awaited. Any other message is marked and null is
	/// returned.
	/// </summary>
	public override Message2 Exchange(int channel, Message2 message) {
		PollResponse response = null;
		if (message.GetKind() == Message2.MessageKind.REQUEST || message.GetKind() == 0) {
			bufferLock.WaitOne();
			// Cleared first, so the reply holds only bytes received during this exchange.
			receivedBytes.Clear();
			bufferLock.ReleaseMutex();
			RequestBase request = (RequestBase)message;
			if (request.Timeout <= 0) {
				request.Timeout = timeout;
			}
			Logger2.Trace(StringTable.Get(-348972052) + ChannelName() + StringTable.Get(-348972542) + channel.ToString() + StringTable.Get(-348972496) + request.Timeout.ToString() + StringTable.Get(-348930421));
			Header header = null;
			if (message.GetHeaderInfo().GetHeadersCount() == 1) {
				header = message.GetHeaderInfo().GetHeader(0);
			}
			int savedTimeout = request.Timeout;
			if (header != null) {
				// A header timeout is used only between 1 and 599999 ms; the request's own value
				// is restored after the wait.
				if (header.TimeoutMs > 0 && header.TimeoutMs < 600000) {
					request.Timeout = header.TimeoutMs;
				}
				NotifyHandler(message, message.GetCallback(), header);
			}
			waiting = true;
			DateTime start = DateTime.Now;
			lastReceived = start;
			DateTime now = start;
			int elapsed = 0;
			// Polls every 5 ms. For example, with a timeout of 2500 and a quiet gap of 100, if the
			// last bytes arrive at 300 ms the loop stops at about 400 ms.
			while (waiting) {
				now = DateTime.Now;
				TimeSpan sinceStart = now.Subtract(start);
				elapsed = (int)sinceStart.TotalMilliseconds;
				if (elapsed > request.Timeout) {
					waiting = false;
				}
				if (header != null && header.QuietGapMs > 0) {
					bufferLock.WaitOne();
					TimeSpan receivedAfterStart = lastReceived.Subtract(start);
					// The quiet gap counts only once data has arrived after the start. Silence
					// before the first byte waits the full timeout.
					if (receivedAfterStart.TotalMilliseconds >= 1.0) {
						TimeSpan quietTime = now.Subtract(lastReceived);
						if (quietTime.TotalMilliseconds > header.QuietGapMs) {
							waiting = false;
						}
					}
					bufferLock.ReleaseMutex();
				}
				Thread.Sleep(5);
			}
			// Count and buffer are taken under the lock so Pump cannot add bytes between the two.
			bufferLock.WaitOne();
			int receivedCount = receivedBytes.Count;
			Header responseHeader = new Header(header);
			responseHeader.SetValue(receivedBytes);
			responseHeader.ElapsedMs = elapsed;
			if (header != null) {
				header.ElapsedMs = elapsed;
			}
			bufferLock.ReleaseMutex();
			Logger2.Trace(StringTable.Get(-348972505) + ChannelName() + StringTable.Get(-348972542) + channel.ToString() + StringTable.Get(-348972451) + receivedCount.ToString() + StringTable.Get(-348972427));
			request.Timeout = savedTimeout;
			response = new PollResponse(request);
			response.GetHeaderInfo().AddKVP(responseHeader);
			request.Handled = true;
			response.Handled = true;
			response.SetTest(message.GetTest());
			response.SetSequence(request.GetSequence());
			response.SetData(responseHeader.Value);
			OnMessageReceived((Transport.Reason)0, response);
		}
		else {
			Logger2.Trace(StringTable.Get(-348972052) + ChannelName() + StringTable.Get(-348972439) + channel.ToString());
			message.SetResult(message.GetResultCode(), message.GetResultText());
			message.Handled = true;
			response = null;
		}
		return response;
	}

	public override bool IsConnected() {
		return false;
	}
}
