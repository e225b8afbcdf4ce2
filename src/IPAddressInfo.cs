namespace Firmware_Update_Tool
{
    /// <summary>
    /// One IPv4 address of a network card, as listed by GetEthInterface in Form1 and Form2.
    /// </summary>
    public struct IPAddressInfo
    {
        public byte[] ipaddr;
        public byte[] macaddr;
        public string cardname;
        public string ipaddrStr;
        public string macaddrStr;
        public string ConnectionName;
    }
}
