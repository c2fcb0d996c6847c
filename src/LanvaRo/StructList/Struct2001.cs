// Layout of FunctionID 2001, compiled at run time by GetWebQueryResult: two blocks, each a parent (in
// Body[<parent type name>], its row count in intCount) and its rows (in Body[<child type name>]). The
// Out types mirror the In types, so a reply gives back the request's own values.
using System;
using System.Runtime.InteropServices;
using EVTAVIKShareStruct4Parser;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStruct_In
{
    public FixedText8 aryBranch;
    public TKGIDate sttFrom;
    public Int32 intCount;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ChildStruct_In
{
    public FixedText8 arySymbol;
    public Int64 lngQuantity;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStruct_In2
{
    public Int16 shiMarket;
    public Int32 intCount;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ChildStruct_In2
{
    [TextEncoding("UTF16")]
    public FixedText20 aryNote;
    public TKGIShortTime sttAt;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStruct_Out
{
    public FixedText8 aryBranch;
    public TKGIDate sttFrom;
    public Int32 intCount;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ChildStruct_Out
{
    public FixedText8 arySymbol;
    public Int64 lngQuantity;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStruct_Out2
{
    public Int16 shiMarket;
    public Int32 intCount;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ChildStruct_Out2
{
    [TextEncoding("UTF16")]
    public FixedText20 aryNote;
    public TKGIShortTime sttAt;
}
