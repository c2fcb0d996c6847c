/*
 * Feeds the GetWebQueryResult sample, and edited copies of it, to OTSWebQueryCOM and parses each
 * reply as JSON through GetJsonResultTests.Parse. The back end answers with the request's own
 * body, so every value checked is one the request sent, read again under the Out layout types. The
 * tests cover both blocks of layout 2001, a row count above 127, and the error header when no
 * layout file matches the FunctionID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace LanvaRo.Tests
{
    // GetWebQueryResult, and the error reply of both entry points, through OTSWebQueryCOM as the host
    // runs it.
    public class GetWebQueryResultTests
    {
        [Fact]
        public void SampleRequestComesBackWithTheValuesOfBothBlocks()
        {
            Dictionary<string, Object> dicReply = GetJsonResultTests.Parse(new OTSWebQueryCOM().GetWebQueryResult(File.ReadAllText("GetWebQueryResult.json")));

            Dictionary<string, Object> dicHeader = (Dictionary<string, Object>)dicReply["Header"];
            Assert.Equal(true, dicHeader["QueryResult"]);
            Assert.Equal(0, dicHeader["ResultNo"]);
            Dictionary<string, Object> dicBody = (Dictionary<string, Object>)dicReply["Body"];
            Dictionary<string, Object> dicParent = (Dictionary<string, Object>)dicBody["ParentStruct_Out"];
            Assert.Equal("B01", dicParent["aryBranch"]);
            Assert.Equal("2026/12/01", dicParent["sttFrom"]);
            // The count comes back as 2 and the rows array holds 2 entries, so the parent's count
            // and its rows stay in step.
            Assert.Equal(2, dicParent["intCount"]);
            Object[] aryRows = (Object[])dicBody["ChildStruct_Out"];
            Assert.Equal(2, aryRows.Length);
            Assert.Equal("2317", ((Dictionary<string, Object>)aryRows[1])["arySymbol"]);
            // 6000000000 is above Int32's 2147483647, so this checks that lngQuantity keeps all
            // eight bytes.
            Assert.Equal(6000000000L, ((Dictionary<string, Object>)aryRows[1])["lngQuantity"]);

            Dictionary<string, Object> dicParent2 = (Dictionary<string, Object>)dicBody["ParentStruct_Out2"];
            Assert.Equal(5, dicParent2["shiMarket"]);
            Assert.Equal(1, dicParent2["intCount"]);
            // The second block's rows come back under the child type name plus an s, and each row
            // is an object that wraps its fields under the child type name again.
            Object[] aryRows2 = (Object[])dicBody["ChildStruct_Out2s"];
            Dictionary<string, Object> dicRow2 = (Dictionary<string, Object>)((Dictionary<string, Object>)aryRows2[0])["ChildStruct_Out2"];
            Assert.Equal("盤後定價", dicRow2["aryNote"]);
            Assert.Equal("14:30:00", dicRow2["sttAt"]);

            // A second query on the same layout reuses the assembly compiled for the first.
            new OTSWebQueryCOM().GetWebQueryResult(File.ReadAllText("GetWebQueryResult.json"));
            Assert.Single(AppDomain.CurrentDomain.GetAssemblies(), objAssembly => objAssembly.GetType("ParentStruct_In") != null);
        }

        [Fact]
        public void CountWhoseLowByteIsAbove127ComesBackWithAllItsRows()
        {
            // 200 is 00 00 00 C8 on the wire, which reads back as a negative Int32 before its byte
            // order is turned.
            string strRows = String.Join(",", new string[200].Select((strRow, intRow) => "{ \"arySymbol\": \"" + intRow + "\", \"lngQuantity\": " + intRow + " }"));
            string strRequest = File.ReadAllText("GetWebQueryResult.json").Replace("\"intCount\": 2", "\"intCount\": 200");
            // The edit relies on the sample's text: its first block must read exactly "intCount":
            // 2, and its first '[' and ']' must bound that block's rows, which are replaced by 200
            // rows with symbols and quantities 0 to 199.
            strRequest = strRequest.Substring(0, strRequest.IndexOf('[') + 1) + strRows + strRequest.Substring(strRequest.IndexOf(']'));

            Dictionary<string, Object> dicReply = GetJsonResultTests.Parse(new OTSWebQueryCOM().GetWebQueryResult(strRequest));

            Dictionary<string, Object> dicBody = (Dictionary<string, Object>)dicReply["Body"];
            Assert.Equal(200, ((Dictionary<string, Object>)dicBody["ParentStruct_Out"])["intCount"]);
            Object[] aryRows = (Object[])dicBody["ChildStruct_Out"];
            // All 200 rows read back and row 199 keeps symbol "199", so the count was taken as 200
            // and not as a negative number.
            Assert.Equal(200, aryRows.Length);
            Assert.Equal("199", ((Dictionary<string, Object>)aryRows[199])["arySymbol"]);
        }

        [Fact]
        public void MissingLayoutAnswersAQueryExceptionThatParsesAsJson()
        {
            // Only the quoted "2001" is replaced, so the sample must carry its FunctionID as that
            // exact string.
            string strRequest = File.ReadAllText("GetWebQueryResult.json").Replace("\"2001\"", "\"FFFF\"");
            OTSWebQueryCOM objQuery = new OTSWebQueryCOM();
            foreach (string strReply in new string[] { objQuery.GetWebQueryResult(strRequest), objQuery.GetJsonResult(strRequest) })
            {
                Dictionary<string, Object> dicHeader = (Dictionary<string, Object>)GetJsonResultTests.Parse(strReply)["Header"];
                // Both entry points, called on one instance, name the layout file they looked for
                // (Struct, then the FunctionID, then .cs) in the header's QueryException.
                Assert.Contains("StructFFFF.cs", (string)dicHeader["QueryException"]);
            }
        }
    }
}
