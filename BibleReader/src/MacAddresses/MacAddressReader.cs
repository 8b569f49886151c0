/*
 * Collects the hardware addresses of the machine's network adapters as strings. GetMacAddresses
 * enumerates all interfaces and keeps those whose type is an Ethernet variant, token ring or
 * 802.11 wireless. It adds each non-empty physical address in enumeration order. The other small
 * methods each wrap one framework call or cast, taking and returning object, and GetMacAddresses
 * reaches the framework through them.
 */
namespace MacAddresses
{
#pragma warning disable 1591

    using System.Linq;
    using System.Net.NetworkInformation;

    internal static class MacAddressReader
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string[] GetMacAddresses()
        {
            string lsAdr;
            NetworkInterface[] loNetworks;
            System.Collections.Generic.List<string> loAdrs;
            GetGlobalIPProperties();
            loNetworks = (NetworkInterface[])GetAllNetworkInterfaces();
            loAdrs = new System.Collections.Generic.List<string>();
            foreach (var loNetwork in loNetworks)
            {
                GetIPProperties2(loNetwork);
                // GetInterfaceType is called again for each comparison; loopback, tunnel, PPP and
                // any other types fail every test and are skipped.
                if (GetInterfaceType(loNetwork) == NetworkInterfaceType.Ethernet || GetInterfaceType(loNetwork) == NetworkInterfaceType.Ethernet3Megabit || GetInterfaceType(loNetwork) == NetworkInterfaceType.FastEthernetFx || GetInterfaceType(loNetwork) == NetworkInterfaceType.FastEthernetT || GetInterfaceType(loNetwork) == NetworkInterfaceType.GigabitEthernet || GetInterfaceType(loNetwork) == NetworkInterfaceType.TokenRing || GetInterfaceType(loNetwork) == NetworkInterfaceType.Wireless80211)
                {
                    // PhysicalAddress.ToString renders the bytes as uppercase hex digits with no
                    // separators, so six bytes give twelve characters and an adapter that reports
                    // no bytes gives an empty string.
                    lsAdr = (GetPhysicalAddress2(loNetwork).ToString());
                    // Empty strings are dropped, so only adapters that reported bytes are kept;
                    // two adapters with the same address are both added.
                    if (!IsEmptyString(lsAdr))
                    {
                        loAdrs.Add(lsAdr);
                    }
                }
            }
            // When no adapter qualifies, this returns an empty array, not null.
            return (string[])ToStringArray(loAdrs);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetGlobalIPProperties()
        {
            return IPGlobalProperties.GetIPGlobalProperties();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAllNetworkInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetIPProperties2(object network)
        {
            return (((NetworkInterface)network).GetIPProperties());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NetworkInterfaceType GetInterfaceType(object network)
        {
            return (((NetworkInterface)network).NetworkInterfaceType);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPhysicalAddress2(object network)
        {
            return (((NetworkInterface)network).GetPhysicalAddress());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEmptyString(object value)
        {
            // The cast throws InvalidCastException for a non-string argument; null counts as
            // empty.
            return (string.IsNullOrEmpty((string)value));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToStringArray(object list)
        {
            return (((System.Collections.Generic.List<string>)list).ToArray());
        }
    }
#pragma warning restore 1591
}
