// Stand-in for the in-app purchase wrapper: billing never connects, so the store shows no prices from it and nothing is paid.
using com.zaltelio.standards;

public class InitIAP : Singleton<InitIAP>
{
	public void Init()
	{
	}

	public static bool IsConnected()
	{
		return false;
	}
}
