/*
 * Reads the local MAC address once, when the object is built, and exposes it as colon-separated
 * uppercase hex; Instance creates a shared object on first use and returns it after that.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace RenviRo.Tools
{
    /// <summary>
    /// 本机信息
    /// </summary>
    public class ComputerInfomationHelper
    {
        private static ComputerInfomationHelper instance;

        public static ComputerInfomationHelper Instance()
        {
            return instance ?? (instance = new ComputerInfomationHelper());
        }

        public ComputerInfomationHelper()
        {
            // 第一块已连接的非回环网卡的物理地址，如 00:1A:2B:3C:4D:5E
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length > 0)
                .OrderBy(n => n.OperationalStatus == OperationalStatus.Up ? 0 : 1).FirstOrDefault();
            // Adapters that are up sort first, but a down adapter that has an address is still
            // used when none is up. When no adapter qualifies, the result is an empty string.
            MacAddress = adapter == null ? "" : string.Join(":", adapter.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// 本机MAC地址
        /// </summary>
        public string MacAddress { get; private set; }
    }
}
