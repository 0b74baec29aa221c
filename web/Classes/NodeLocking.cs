using System.Net.NetworkInformation;

/// <summary>
/// Locks the licence to the server it was issued for.
/// </summary>
public class NodeLocking
{
    // This server's MAC address that matches the licence's, else this server's first
    public string VerifyMACAddress(string licenseMacAddress)
    {
        string firstMacAddress = null;
        foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
        {
            string macAddress = adapter.GetPhysicalAddress().ToString();
            if (macAddress == licenseMacAddress)
            {
                return macAddress;
            }
            if (firstMacAddress == null)
            {
                firstMacAddress = macAddress;
            }
        }
        return firstMacAddress ?? string.Empty;
    }
}
