// Test layout: the five TKGI date and time types go out and come back read under other types, so the
// reply shows each one's bytes and width on the wire.
using System;
using System.Runtime.InteropServices;
using EVTAVIKShareStruct4Parser;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStructIn_1_Dates
{
    public TKGIDate sttDate;
    public TKGITime sttTime;
    public TKGIShortTime sttShortTime;
    public TKGIDateTime sttDateTime;
    public TKGIShortDateTime sttShortDateTime;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParentStructOut_1_Dates
{
    public Int16 shiYear;
    public byte bytMon;
    public byte bytDay;
    public TKGIShortTime sttHms;
    public byte bytMSec1;
    public byte bytMSec2;
    public byte bytHour;
    public byte bytMin;
    public byte bytSec;
    public TKGIDate sttDate1;
    public TKGITime sttTime1;
    public TKGIDate sttDate2;
    public TKGIShortTime sttTime2;
}
