using System;
using System.Net;
using System.Net.Sockets;

namespace Firmware_Update_Tool
{
    /// <summary>
    /// One Intel HEX record as read by Form2.Analysis_firmwareHex.
    /// </summary>
    public struct STRUC_HEX_FORMAT
    {
        public byte len;
        public byte record_type;
        public UInt16 addr;
        public byte[] Data;
    }

    /// <summary>
    /// The layout of the image in flash and the UDP link to the boot loader, used by Form2.
    /// Sizes are signed, so an image smaller than the first block group gives no wrap-round.
    /// </summary>
    public struct STRUC_HEX
    {
        public STRUC_HEX_FORMAT format;
        public int perdatalen;
        public int perflashwriteline;
        public int block8_Fsize;
        public int block2_7Totalsize;
        public int datasize;
        public int totaldataline;
        public int firstdataline;
        public int writecount;
        public byte blocks;
        public UInt32 baseblock;
        public UInt16 flash_addr_high;
        public UInt16 flash_addr_low;
        public UInt32 flash_addr;
        public UInt32 base_flash_addr;
        public bool Enable_Verify;
        public Socket udpclient;
        public IPEndPoint remoteIP;
        public EndPoint uEndP;
    }
}
