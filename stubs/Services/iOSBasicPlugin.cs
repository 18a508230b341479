// Stands in for the native "iOSBasicPlugin" that reports whether the device is online. The game has no network
// here, so it answers false unless a test's own call sets iOSBasicPlugin.Internet = true.
public static class iOSBasicPlugin
{
	public static bool Internet = false;

	public static bool IsInternet()
	{
		return Internet;
	}
}
