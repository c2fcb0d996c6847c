// Test layout: DynamicField texts, after an Int32 and an Int16 length, with a field after them, the
// parent's row count and the rows.
// The Out types read the parent in three blocks: its fields, its row count with the rows, and
// whatever follows the rows.
using System;
using System.Runtime.InteropServices;
using EVTAVIKShareStruct4Parser;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStructIn_1_Dyn
{
    [DynamicField("Memo")]
    public Int32 intMemoLen;
    public FixedText8 aryTail;
    public UInt32 uintCount;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ChildStructIn_1_Rows
{
    [DynamicField("Note")]
    public Int16 shiNoteLen;
    public FixedText8 aryMark;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStructOut_1_Dyn
{
    [DynamicField("Memo")]
    public Int32 intMemoLen;
    public FixedText8 aryTail;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStructOut_2_Dyn
{
    public UInt32 uintCount;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ChildStructOut_2_Rows
{
    [DynamicField("Note")]
    public Int16 shiNoteLen;
    public FixedText8 aryMark;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStructOut_3_Dyn
{
    public Int32 intRest;
}
