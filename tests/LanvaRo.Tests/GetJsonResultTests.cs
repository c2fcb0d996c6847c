using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using Xunit;

namespace LanvaRo.Tests
{
    // GetJsonResult through OTSWebQueryCOM as the host runs it: the INI in the working directory (the
    // test output folder), the layouts compiled from StructList/ and the echo back end answering.
    public class GetJsonResultTests
    {
        internal static Dictionary<string, Object> Parse(string strJson)
        {
            return (Dictionary<string, Object>)new JavaScriptSerializer().DeserializeObject(strJson);
        }

        // Sends strBody under the layout Struct<strFunctionID>.cs and gives the reply's Body.
        private static Dictionary<string, Object> QueryBody(string strFunctionID, string strBody)
        {
            string strRequest = "{\"Header\":{\"FunctionID\":\"" + strFunctionID + "\",\"ClientIP\":\"127.0.0.1\","
                + "\"Account\":\"A1\",\"SessionID\":\"S1\",\"Password\":\"secret\",\"Channel\":\"WEB\",\"ScreenID\":\"1\"},"
                + "\"Body\":" + strBody + "}";
            string strReply = new OTSWebQueryCOM().GetJsonResult(strRequest);
            return (Dictionary<string, Object>)Parse(strReply)["Body"];
        }

        [Fact]
        public void SampleRequestComesBackWithItsOwnValuesAndIsLoggedWithPasswordMasked()
        {
            string strLogFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + strLogFolder);
            string strReply = new OTSWebQueryCOM().GetJsonResult(File.ReadAllText("GetJsonResult.json"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);

            Dictionary<string, Object> dicReply = Parse(strReply);
            Dictionary<string, Object> dicHeader = (Dictionary<string, Object>)dicReply["Header"];
            Assert.Equal(true, dicHeader["ExecStatus"]);
            Assert.Equal(0, dicHeader["StatusCode"]);
            Dictionary<string, Object> dicBody = (Dictionary<string, Object>)dicReply["Body"];
            Assert.Equal(3, dicBody["bytKind"]);
            Assert.Equal(-12, dicBody["shiBranch"]);
            Assert.Equal(258, dicBody["ushiDesk"]);
            Assert.Equal(1500000, dicBody["intAmount"]);
            Assert.Equal(70000, dicBody["uintSerial"]);
            Assert.Equal(5000000000L, dicBody["lngQuantity"]);
            Assert.Equal(123456789012L, dicBody["ulngTicket"]);
            Assert.Equal("Lanva 台北", dicBody["aryName"]);
            Assert.Equal("高雄港", dicBody["aryNameUni"]);
            Assert.Equal("2026/12/13", dicBody["sttTradeDate"]);
            Assert.Equal("09:05:07.050", dicBody["sttTradeTime"]);
            Assert.Equal("13:30:00", dicBody["sttCutTime"]);
            Assert.Equal("2026/12/13 8:45:30.007", dicBody["sttCreated"]);
            Assert.Equal("2026/12/13 14:02:09", dicBody["sttUpdated"]);
            Assert.False(dicBody.ContainsKey("uintCount"));

            Object[] aryItems = (Object[])dicBody["Items"];
            Assert.Equal(2, aryItems.Length);
            Dictionary<string, Object> dicItem = (Dictionary<string, Object>)aryItems[1];
            Assert.Equal("0050", dicItem["arySymbol"]);
            Assert.Equal(-7, dicItem["intPrice"]);
            Assert.Equal("10:15:30.005", dicItem["sttFillTime"]);
            Assert.Equal("2026/12/14 10:15:30.005", dicItem["sttFilled"]);
            Assert.Equal(9, dicItem["intMemoLen"]);
            Assert.Equal("第二筆", dicItem["Memo"]);
            Assert.Equal("first", ((Dictionary<string, Object>)aryItems[0])["Memo"]);

            string strLog = "";
            foreach (string strFile in Directory.GetFiles(strLogFolder, "*", SearchOption.AllDirectories))
            {
                strLog += File.ReadAllText(strFile);
            }
            Assert.Contains("\"Password\": \"****\"", strLog);
            Assert.Contains("\"FunctionID\": \"1001\"", strLog);
            Assert.DoesNotContain("secret", strLog);

            // A second query on the same layout reuses the assembly compiled for the first.
            new OTSWebQueryCOM().GetJsonResult(File.ReadAllText("GetJsonResult.json"));
            Assert.Single(AppDomain.CurrentDomain.GetAssemblies(), objAssembly => objAssembly.GetType("ParentStructIn_1_Order") != null);
        }

        [Fact]
        public void IntegersGoBigEndianAndTextFillsItsFixedWidth()
        {
            Dictionary<string, Object> dicBody = QueryBody("F001", "{\"shiA\":258,\"intB\":65538,\"lngC\":4294967299,"
                + "\"aryText\":\"AB\",\"aryUni\":\"AB\",\"aryLong\":\"ABCDEFGHI\",\"bytEnd\":7}");

            // 258 as Int16: 01 02; 65538 as Int32: 00 01 00 02; 2^32 + 3 as Int64: 00 00 00 01 00 00 00 03.
            Assert.Equal(1, dicBody["bytA1"]);
            Assert.Equal(2, dicBody["bytA2"]);
            Assert.Equal(1, dicBody["shiB1"]);
            Assert.Equal(2, dicBody["shiB2"]);
            Assert.Equal(1, dicBody["intC1"]);
            Assert.Equal(3, dicBody["intC2"]);
            // UTF-8 "AB" then six zeros; UTF-16 "AB" as 41 00 42 00 then zeros.
            Assert.Equal(0x41420000, dicBody["intText1"]);
            Assert.Equal(0, dicBody["intText2"]);
            Assert.Equal(0x4100, dicBody["shiUni1"]);
            Assert.Equal(0x4200, dicBody["shiUni2"]);
            Assert.Equal(0, dicBody["intUni3"]);
            // Text longer than its width is not copied: the field goes out as zeros.
            Assert.Equal(0, dicBody["lngLong"]);
            // Each text took exactly its eight bytes, so the last byte lands in place.
            Assert.Equal(7, dicBody["bytEnd"]);
        }

        [Fact]
        public void EachDateAndTimeTypeGoesOutInItsOwnWidth()
        {
            Dictionary<string, Object> dicBody = QueryBody("F002", "{\"sttDate\":\"2026/12/13\",\"sttTime\":\"09:05:07.050\","
                + "\"sttShortTime\":\"13:30:00\",\"sttDateTime\":\"2026/12/13 08:45:30.007\",\"sttShortDateTime\":\"2026/12/13 14:02:09\"}");

            // TKGIDate: big-endian year, month, day.
            Assert.Equal(2026, dicBody["shiYear"]);
            Assert.Equal(12, dicBody["bytMon"]);
            Assert.Equal(13, dicBody["bytDay"]);
            // TKGITime: hour, minute, second, then the milliseconds in host order.
            Assert.Equal("09:05:07", dicBody["sttHms"]);
            Assert.Equal(50, dicBody["bytMSec1"]);
            Assert.Equal(0, dicBody["bytMSec2"]);
            // TKGIShortTime: three bytes.
            Assert.Equal(13, dicBody["bytHour"]);
            Assert.Equal(30, dicBody["bytMin"]);
            Assert.Equal(0, dicBody["bytSec"]);
            // TKGIDateTime is a TKGIDate and a TKGITime; TKGIShortDateTime a TKGIDate and a TKGIShortTime.
            Assert.Equal("2026/12/13", dicBody["sttDate1"]);
            Assert.Equal("08:45:30.007", dicBody["sttTime1"]);
            Assert.Equal("2026/12/13", dicBody["sttDate2"]);
            Assert.Equal("14:02:09", dicBody["sttTime2"]);
        }

        [Fact]
        public void DynamicTextFollowsItsLengthAndTheRowCountFollowsTheParent()
        {
            // On the wire: 8, "memo0001", "tail0001", the row count 2, then each row as 8 in two bytes,
            // its Note, its aryMark. The Out types read each text field where the dynamic text went, and the
            // dynamic text from the bytes after the struct.
            Dictionary<string, Object> dicBody = QueryBody("F003", "{\"intMemoLen\":8,\"Memo\":\"memo0001\",\"aryTail\":\"tail0001\","
                + "\"Rows\":[{\"shiNoteLen\":8,\"Note\":\"note0001\",\"aryMark\":\"mark0001\"},"
                + "{\"shiNoteLen\":8,\"Note\":\"note0002\",\"aryMark\":\"mark0002\"}]}");

            Assert.Equal(8, dicBody["intMemoLen"]);
            Assert.Equal("memo0001", dicBody["aryTail"]);
            Assert.Equal("tail0001", dicBody["Memo"]);
            Object[] aryRows = (Object[])dicBody["Rows"];
            Assert.Equal(2, aryRows.Length);
            Dictionary<string, Object> dicRow = (Dictionary<string, Object>)aryRows[1];
            Assert.Equal(8, dicRow["shiNoteLen"]);
            Assert.Equal("note0002", dicRow["aryMark"]);
            Assert.Equal("mark0002", dicRow["Note"]);
            // The rows went out once: nothing follows them.
            Assert.Equal(0, dicBody["intRest"]);
        }
    }
}
