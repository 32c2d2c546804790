// Stand-in for the IPLocation library (a reader of the QQWry IP database, not served by any registry).
// Reads the file layout: 8-byte header (first and last index offsets), 7-byte index records
// (start IP, 3-byte record offset), records (end IP, country and area as zero-ended GBK strings,
// with redirect modes 1 and 2).
using System;
using System.IO;
using System.Net;
using System.Text;

namespace IPLocation
{
    public class IPLocation
    {
        byte[] data;

        IPLocation(string datFile)
        {
            data = File.ReadAllBytes(datFile);
        }

        uint Read4(long pos)
        {
            return BitConverter.ToUInt32(data, (int)pos);
        }

        long Read3(long pos)
        {
            return data[pos] | (data[pos + 1] << 8) | (data[pos + 2] << 16);
        }

        string ReadString(long pos)
        {
            long end = pos;
            while (data[end] != 0)
            {
                end++;
            }
            return Encoding.GetEncoding(936).GetString(data, (int)pos, (int)(end - pos));
        }

        string ReadArea(long pos)
        {
            if (data[pos] == 1 || data[pos] == 2)
            {
                long p = Read3(pos + 1);
                return p == 0 ? "" : ReadString(p);
            }
            return ReadString(pos);
        }

        string ReadRecord(long offset)
        {
            long pos = offset + 4;
            if (data[pos] == 1)
            {
                pos = Read3(pos + 1);
            }
            string country;
            string area;
            if (data[pos] == 2)
            {
                country = ReadString(Read3(pos + 1));
                area = ReadArea(pos + 4);
            }
            else
            {
                country = ReadString(pos);
                area = ReadArea(pos + Encoding.GetEncoding(936).GetByteCount(country) + 1);
            }
            return country + area;
        }

        string Locate(uint ip)
        {
            long first = Read4(0);
            long last = Read4(4);
            long lo = 0;
            long hi = (last - first) / 7;
            while (lo < hi)
            {
                long mid = (lo + hi + 1) / 2;
                if (Read4(first + mid * 7) <= ip)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid - 1;
                }
            }
            long index = first + lo * 7;
            long record = Read3(index + 4);
            if (Read4(index) > ip || Read4(record) < ip)
            {
                return "未知地区";
            }
            return ReadRecord(record);
        }

        public static string IPLocate(string datFile, string ip)
        {
            IPAddress address;
            if (!IPAddress.TryParse(ip, out address) || address.GetAddressBytes().Length != 4)
            {
                return "未知地区";
            }
            byte[] b = address.GetAddressBytes();
            return new IPLocation(datFile).Locate((uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]));
        }
    }
}
