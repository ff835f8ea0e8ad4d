using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Buffers bytes delivered by Pump under a mutex. Exchange ends on the request timeout or, when the
/// header sets ol, on a quiet gap after data arrives.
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
		timeout = Config.ir(settings, StringTable.alu(-348974193), 2500);
	}

	public override string ChannelName() {
		return StringTable.alu(-348973829);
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
		receivedBytes.AddRange(ni);
		ni.Clear();
		no();
		bufferLock.ReleaseMutex();
	}

	/// <summary>
	/// Copies type and addressing from the message's source frame, if any. The message type then
	/// overwrites the frame type whenever it matches a case. Without a source frame, agy becomes
	/// the channel name.
	/// </summary>
	public static Frame BuildResponseEnvelope(Message2 message) {
		Frame frame = new Frame();
		Frame source = message.aym();
		if (source != null) {
			frame.agw(source.agw());
			frame.agy(source.agy());
			frame.agz(source.agz());
		}
		else {
			frame.agy(StringTable.alu(-348973829));
		}
		switch (message.sm) {
			case Message2.MessageType.REQUEST: {
				frame.agw(StringTable.alu(-348926025));
				break;
			}

			case Message2.MessageType.RESPONSE: {
				frame.agw(StringTable.alu(-348926047));
				break;
			}

			case Message2.MessageType.TRANSPARENT: {
				frame.agw(StringTable.alu(-348933170));
				break;
			}

			case Message2.MessageType.FLOW: {
				frame.agw(StringTable.alu(-348926037));
				break;
			}

			case Message2.MessageType.ERROR: {
				frame.agw(StringTable.alu(-348925996));
				break;
			}

			case Message2.MessageType.EXTSYNCH: {
				frame.agw(StringTable.alu(-348925974));
				break;
			}
		}
		return frame;
	}

	private static void AddMessage(ref Frame frame, ref Header header, ref Message2 message, ref List<Message2> messages, bool noSource, bool noTarget) {
		NodeBuilder.AttachHeader(ref header, ref message);
		if (message != null) {
			message.rs = header.of;
			if (frame.agu.bcx() != 0) {
				message.rt = frame.agu.bcx();
			}
			int valueCount = 0;
			if (header.ns != null) {
				valueCount = header.ns.Count;
			}
			Logger2.aqh((((((((StringTable.alu(-348972079) + message.ayt().Substring(0, 3)) + StringTable.alu(-348927666)) + message.ayj()) + StringTable.alu(-348920630)) + header.awa()) + StringTable.alu(-348920583)) + valueCount.ToString()));
			messages.Add(message);
		}
	}

	public static List<Message2> ProcessMessages(Frame frame, ref AltSessionFlags headers, ref List<Message2> messages) {
		Frame.Operation operation = frame.bdo();
		string source = string.Empty;
		string target = string.Empty;
		Header header = null;
		Message2 message = null;
		Logger2.aqh((StringTable.alu(-348972047) + headers.awg().ToString()));
		switch (operation) {
			case Frame.Operation.GET: 
			case Frame.Operation.PING: 
			case Frame.Operation.WINK: 
			case Frame.Operation.IDENTITY: 
			case Frame.Operation.VALUE: 
			case Frame.Operation.TRANSP: 
			case Frame.Operation.SET: {
				source = frame.aha();
				target = frame.ahb();
				break;
			}
		}
		int count = headers.awg();
		headers.awg();
		for (int i = 0; i < count; ++i) {
			header = headers.pc(i);
			bool noSource = string.IsNullOrEmpty(header.ob);
			bool noTarget = string.IsNullOrEmpty(header.oc);
			header.ot();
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
		data.AddRange(header.ns);
		if (callback != null) {
			callback(sender, data);
		}
		else {
			if (nn != null) {
				nn(sender, data);
			}
		}
	}

	/// <summary>
	/// Only request kinds, or kind 0, are sent and awaited. Any other message is marked and null is
	/// returned.
	/// </summary>
	public override Message2 Exchange(int channel, Message2 message) {
		PollResponse response = null;
		if (message.ayp() == Message2.MessageKind.REQUEST || (int)message.ayp() == 0) {
			bufferLock.WaitOne();
			// Cleared first, so the reply holds only bytes received during this exchange.
			receivedBytes.Clear();
			bufferLock.ReleaseMutex();
			RequestBase request = (RequestBase)message;
			if (request.rt <= 0) {
				request.rt = timeout;
			}
			Logger2.aqh(((((((StringTable.alu(-348972052) + nq()) + StringTable.alu(-348972542)) + channel.ToString()) + StringTable.alu(-348972496)) + request.rt.ToString()) + StringTable.alu(-348930421)));
			Header header = null;
			if (message.ayh().awg() == 1) {
				header = message.ayh().pc(0);
				header.awa();
				if (header.ot() >= 0) {
					header.ot();
				}
			}
			int savedTimeout = request.rt;
			if (header != null) {
				// A header timeout is used only between 1 and 599999 ms; the request's own value
				// is restored after the wait.
				if (header.ok > 0 && header.ok < 600000) {
					request.rt = header.ok;
				}
				NotifyHandler((object)message, message.ayq(), header);
			}
			waiting = true;
			DateTime start = DateTime.Now;
			lastReceived = start;
			DateTime now = start;
			int elapsed = 0;
			// Polls every 5 ms. For example, with rt 2500 and ol 100, if the last bytes arrive at
			// 300 ms the loop stops at about 400 ms.
			while (waiting) {
				now = DateTime.Now;
				TimeSpan sinceStart = now.Subtract(start);
				elapsed = (int)sinceStart.TotalMilliseconds;
				if (elapsed > request.rt) {
					waiting = false;
				}
				if (header != null && header.ol > 0) {
					bufferLock.WaitOne();
					TimeSpan receivedAfterStart = lastReceived.Subtract(start);
					// The quiet gap counts only once data has arrived after the start. Silence
					// before the first byte waits the full timeout.
					if (receivedAfterStart.TotalMilliseconds >= 1.0) {
						TimeSpan quietTime = now.Subtract(lastReceived);
						if (quietTime.TotalMilliseconds > (double)header.ol) {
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
			responseHeader.os(receivedBytes);
			responseHeader.oi = elapsed;
			if (header != null) {
				header.oi = elapsed;
			}
			bufferLock.ReleaseMutex();
			Logger2.aqh(((((((StringTable.alu(-348972505) + nq()) + StringTable.alu(-348972542)) + channel.ToString()) + StringTable.alu(-348972451)) + receivedCount.ToString()) + StringTable.alu(-348972427)));
			request.rt = savedTimeout;
			response = new PollResponse(request);
			response.ayh().pc(responseHeader);
			request.rz = true;
			response.rz = true;
			response.so(message.aym());
			response.sp(request.sq());
			response.so(responseHeader.ns);
			no((Transport.au)0, response);
		}
		else {
			Logger2.aqh((StringTable.alu(-348972052) + nq()) + StringTable.alu(-348972439) + channel.ToString());
			message.so(message.ayo(), message.ayn());
			message.rz = true;
			response = null;
		}
		return response;
	}

	public override bool IsConnected() {
		return false;
	}
}
