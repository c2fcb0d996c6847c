// Stand-in for EVTAVIKShareStruct4Parser.dll, the maker's shared field types that layout files
// (Struct<FunctionID>.cs) use and OTSWebQueryCOM reads by type name. Written from those readers:
// the TKGI date and time types take 4, 5, 3, 9 and 7 bytes, as JsonToMemoryData writes them; a text
// field carries its fixed-width buffer in a public abyByte; TextEncoding and DynamicField give their
// argument through ToString.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EVTAVIKShareStruct4Parser
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TKGIDate
    {
        public UInt16 ushiYear;
        public byte ubytMon;
        public byte ubytDay;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TKGITime
    {
        public byte ubytHour;
        public byte ubytMin;
        public byte ubytSec;
        public UInt16 ushiMSec;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TKGIShortTime
    {
        public byte ubytHour;
        public byte ubytMin;
        public byte ubytSec;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TKGIDateTime
    {
        public TKGIDate sttDate;
        public TKGITime sttTime;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TKGIShortDateTime
    {
        public TKGIDate sttDate;
        public TKGIShortTime sttShortTime;
    }

    // Fixed-width text, one struct per width: the width is the length of abyByte.
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FixedText8
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] abyByte;

        public override string ToString()
        {
            return Encoding.UTF8.GetString(abyByte);
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FixedText20
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] abyByte;

        public override string ToString()
        {
            return Encoding.UTF8.GetString(abyByte);
        }
    }

    // The text encoding of a field: "UTF16" for UTF-16, anything else for UTF-8.
    [AttributeUsage(AttributeTargets.Field)]
    public class TextEncoding : Attribute
    {
        private string strEncoding;

        public TextEncoding(string strAEncoding)
        {
            strEncoding = strAEncoding;
        }

        public override string ToString()
        {
            return strEncoding;
        }
    }

    // Marks an integer field as the byte length of a text that follows it on the wire; the argument
    // is that text's JSON key.
    [AttributeUsage(AttributeTargets.Field)]
    public class DynamicField : Attribute
    {
        private string strJsonKey;

        public DynamicField(string strAJsonKey)
        {
            strJsonKey = strAJsonKey;
        }

        public override string ToString()
        {
            return strJsonKey;
        }
    }
}
