// Layout of FunctionID 1001, compiled at run time by GetJsonResult: an order (the parent, flat in
// Body, its row count last) and its items (the rows, in Body["Items"]). The Out types mirror the In
// types, so a reply gives back the request's own values.
using System;
using System.Runtime.InteropServices;
using EVTAVIKShareStruct4Parser;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStructIn_1_Order
{
    public byte bytKind;
    public Int16 shiBranch;
    public UInt16 ushiDesk;
    public Int32 intAmount;
    public UInt32 uintSerial;
    public Int64 lngQuantity;
    public UInt64 ulngTicket;
    public FixedText20 aryName;
    [TextEncoding("UTF16")]
    public FixedText20 aryNameUni;
    public TKGIDate sttTradeDate;
    public TKGITime sttTradeTime;
    public TKGIShortTime sttCutTime;
    public TKGIDateTime sttCreated;
    public TKGIShortDateTime sttUpdated;
    public UInt32 uintCount;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ChildStructIn_1_Items
{
    public FixedText8 arySymbol;
    public Int32 intPrice;
    public TKGITime sttFillTime;
    public TKGIDateTime sttFilled;
    [DynamicField("Memo")]
    public Int32 intMemoLen;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStructOut_1_Order
{
    public byte bytKind;
    public Int16 shiBranch;
    public UInt16 ushiDesk;
    public Int32 intAmount;
    public UInt32 uintSerial;
    public Int64 lngQuantity;
    public UInt64 ulngTicket;
    public FixedText20 aryName;
    [TextEncoding("UTF16")]
    public FixedText20 aryNameUni;
    public TKGIDate sttTradeDate;
    public TKGITime sttTradeTime;
    public TKGIShortTime sttCutTime;
    public TKGIDateTime sttCreated;
    public TKGIShortDateTime sttUpdated;
    public UInt32 uintCount;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ChildStructOut_1_Items
{
    public FixedText8 arySymbol;
    public Int32 intPrice;
    public TKGITime sttFillTime;
    public TKGIDateTime sttFilled;
    [DynamicField("Memo")]
    public Int32 intMemoLen;
}
