/// <summary>
/// Message set to SPONTANEOUS kind, with a public enabled flag.
/// </summary>
public sealed class NotificationMessage : Message2
{
	public bool IsEnabled;
	public NotificationMessage()
	{
		SetKind(Message2.MessageKind.SPONTANEOUS);
	}

	public string DescribeCode(int which)
	{
		return null;
	}
}
