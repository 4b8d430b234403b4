// Stand-in for the in-app purchase wrapper: billing connects on Init, but purchases come back unpaid through the Ultimate Mobile stand-in.
using com.zaltelio.standards;

public class InitIAP : Singleton<InitIAP>
{
	private bool connected;

	public void Init()
	{
		connected = true;
	}

	public static bool IsConnected()
	{
		return Instance.connected;
	}
}
