// Test layout: integers and fixed-width text go out under In types and come back, through the echo
// back end, read under other Out types, so the reply shows the bytes on the wire.
using System;
using System.Runtime.InteropServices;
using EVTAVIKShareStruct4Parser;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStructIn_1_Wire
{
    public Int16 shiA;
    public Int32 intB;
    public Int64 lngC;
    public FixedText8 aryText;
    [TextEncoding("UTF16")]
    public FixedText8 aryUni;
    public FixedText8 aryLong;
    public byte bytEnd;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStructOut_1_Wire
{
    public byte bytA1;
    public byte bytA2;
    public Int16 shiB1;
    public Int16 shiB2;
    public Int32 intC1;
    public Int32 intC2;
    public Int32 intText1;
    public Int32 intText2;
    public Int16 shiUni1;
    public Int16 shiUni2;
    public Int32 intUni3;
    public Int64 lngLong;
    public byte bytEnd;
}
