/*
 * Builds seeded random images, writes them as Intel HEX text and reads the board's flash.hex back
 * into an address map. Write emits a type 4 record whenever the upper 16 address bits change, then
 * 16-byte data records and the end record. Flash and Holds read flash.hex, which the board process
 * from Ui.StartBoard keeps, so tests can compare it with what they sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Firmware_Update_Tool.Tests
{
    /// <summary>Intel HEX images for the tests, and the board stand-in's flash read back.</summary>
    static class Hex
    {
        public static byte[] Image(int size, int seed)
        {
            var data = new byte[size];
            // A fixed seed gives the same bytes each run, so an image can be rebuilt and compared
            // later.
            new Random(seed).NextBytes(data);
            return data;
        }

        public static void Write(string path, uint addr, byte[] data)
        {
            var text = new StringBuilder();
            // No shifted address reaches uint.MaxValue, so the first pass always writes a type 4
            // record.
            uint upper = uint.MaxValue;
            for (int off = 0; off < data.Length; off += 16)
            {
                uint a = addr + (uint)off;
                // For example, 0x1A00FFF0 has upper half 0x1A00, and the next chunk at 0x1A010000
                // has 0x1A01, which gives a new type 4 record with the bytes 1A 01.
                if (a >> 16 != upper)
                {
                    upper = a >> 16;
                    text.Append(Record(0, 4, new[] { (byte)(upper >> 8), (byte)upper }));
                }
                text.Append(Record(a & 0xFFFF, 0, data.Skip(off).Take(16).ToArray()));
            }
            File.WriteAllText(path, text + ":00000001FF\r\n");
        }

        static string Record(uint addr, byte type, byte[] data)
        {
            byte[] raw = new[] { (byte)data.Length, (byte)(addr >> 8), (byte)addr, type }.Concat(data).ToArray();
            // The checksum is the two's complement of the byte sum, cut to a byte; for the end
            // record the sum is 1, giving FF.
            return ":" + BitConverter.ToString(raw).Replace("-", "") + ((byte)-raw.Sum(b => b)).ToString("X2") + "\r\n";
        }

        /// <summary>The board's flash: address to byte, erased bytes left out.</summary>
        public static Dictionary<uint, byte> Flash()
        {
            var mem = new Dictionary<uint, byte>();
            uint upper = 0;
            foreach (string line in File.ReadAllLines("flash.hex"))
            {
                // Skips the colon; the trailing checksum byte is parsed but never checked.
                byte[] raw = Enumerable.Range(0, (line.Length - 1) / 2).Select(i => Convert.ToByte(line.Substring(1 + i * 2, 2), 16)).ToArray();
                if (raw[3] == 4) upper = (uint)(raw[4] << 8 | raw[5]);
                if (raw[3] != 0) continue;
                // Data before any type 4 record lands at upper half 0, and a later record
                // overwrites an earlier one at the same address.
                for (int i = 0; i < raw[0]; i++) mem[(upper << 16) + (uint)(raw[1] << 8 | raw[2]) + (uint)i] = raw[4 + i];
            }
            return mem;
        }

        /// <summary>True when the board's flash holds data at addr, every byte of it.</summary>
        public static bool Holds(uint addr, byte[] data)
        {
            var mem = Flash();
            // An address missing from the map counts as erased, so it matches only 0xFF.
            return data.Select((b, i) => mem.ContainsKey(addr + (uint)i) ? mem[addr + (uint)i] == b : b == 0xFF).All(ok => ok);
        }
    }
}
