// Stand-in for the network reachability plug-in: online unless the CB_OFFLINE setting is "1" or "true".
using System;

public static class ConnectionDetector
{
    // The native side needs starting; the setting needs nothing.
    public static void Initialize()
    {
    }

    public static bool DoesConnectionExist()
    {
        string offline = Environment.GetEnvironmentVariable("CB_OFFLINE");
        return !(offline == "1" || string.Equals(offline, "true", StringComparison.OrdinalIgnoreCase));
    }
}
