/*
 * Turns a JSON request into a big-endian binary message, sends it through a WebQueryCOM object,
 * and turns the binary reply back into JSON. The message layouts are C# structs read from a file
 * named "Struct" plus the FunctionID in a configured folder, compiled at run time and cached by
 * source text. Their public fields, walked by reflection in the order GetMembers returns them,
 * decide every byte written and read. GetWebQueryResult and GetJsonResult each parse the request
 * into the shared values field, build the request bytes with JsonToMemoryData, send them, and
 * rebuild the reply with MemoryToJsonData. The two differ in how they find layout types and shape
 * the JSON, and any exception becomes a JSON QueryException reply.
 */
using System;
using System.Collections.Generic;
using EVTAVIKWebQueryCOM;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.IO;
using System.Net;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace LanvaRo
{
    /// <summary>
    /// Each instance holds the layout folder read at construction and the request parsed by the
    /// call in progress. The compiled-layout cache is static, so every instance in the process
    /// shares it.
    /// </summary>
    public class OTSWebQueryCOM
    {
        /// <summary>
        /// Holds the parsed request of the current call. It is replaced at the start of
        /// GetWebQueryResult and GetJsonResult, and the Body part is read from it only after the
        /// Header fields have been taken out.
        /// </summary>
        private Dictionary<string, Object> values;
        /// <summary>
        /// Folder prefix for the layout sources and the referenced parser DLL. File names are
        /// appended by plain concatenation, so the configured value must end with a path separator.
        /// For example, FunctionID 1A2B reads this prefix followed directly by Struct1A2B.cs.
        /// </summary>
        private string ustrFStructPath = string.Empty;
        /// <summary>
        /// Fixed location of the settings file from which the constructor takes the layout folder.
        /// </summary>
        private string ustrFSettingIniPath = @"c:\work\com\LanvaRo.INI";
        // Layouts compiled so far, keyed by their source text. A loaded assembly is never unloaded,
        // so each layout is compiled once and its assembly serves every later query.
        private static Dictionary<string, CompilerResults> dicCompiledLayouts = new Dictionary<string, CompilerResults>();
        /// <summary>
        /// Returns the cached results for this exact source text, or compiles it with the caller's
        /// provider and parameters. Only results without errors are stored, so a layout that fails
        /// to compile is compiled again on each call and reports its errors every time. On a cache
        /// hit the given provider and parameters are ignored, so the references used by the first
        /// successful compile stay in force. Holding the lock across lookup and compile means
        /// concurrent first calls with the same source compile it only once.
        /// </summary>
        private static CompilerResults CompileLayout(CSharpCodeProvider provider, CompilerParameters parameters, string[] source)
        {
            lock (dicCompiledLayouts)
            {
                CompilerResults results = null;
                // The whole source string is the key, so any edit to the file, even to whitespace,
                // gives a new compile and loads a new assembly next to the old one.
                if (!dicCompiledLayouts.TryGetValue(source[0], out results))
                {
                    results = provider.CompileAssemblyFromSource(parameters, source);
                    if (!results.Errors.HasErrors)
                    {
                        dicCompiledLayouts[source[0]] = results;
                    }
                }
                return results;
            }
        }
        /// <summary>
        /// Takes the layout folder once per instance, so a change to the settings file only affects
        /// instances created afterwards.
        /// </summary>
        public OTSWebQueryCOM()
        {
            if (ustrFStructPath == "")
            {
                // Reads section StructInfo, key Path, with an empty default. An empty result
                // leaves the layout and DLL names relative to the process's current directory.
                ustrFStructPath = PelveMex.IniSettingFileHandler.ReadIniData("StructInfo", "Path", "", ustrFSettingIniPath);
            }
        }
        /// <summary>
        /// Pads with NULs to intLen Big5 bytes. For example, "AB" with 22 gives "AB" plus 20 '\0'.
        /// Text already at or over intLen bytes is returned unchanged, never cut.
        /// </summary>
        private string FillBreakChar(string strData, int intLen)
        {
            // The length is measured in Big5 bytes because the padded text is later encoded with
            // Big5 before sending. Each NUL is one Big5 byte, so a padded result encodes to
            // exactly intLen bytes. For example, one two-byte Big5 character plus "A" is 3 bytes,
            // so 19 NULs are added for 22.
            System.Text.Encoding dt = System.Text.Encoding.GetEncoding("Big5");
            int len = 0;
            string szRet = "";
            // A null input counts as zero bytes and becomes intLen NULs.
            if (strData != null)
            {
                len = dt.GetByteCount(strData);
                szRet = strData;
            }
            if (len < intLen)
            {

                StringBuilder builder = new StringBuilder(szRet);
                builder.Append('\0', intLen - len);
                return builder.ToString();
            }
            else
            {
                return szRet;
            }
        }

        /// <summary>
        /// Replaces the text of each "Password" string value with four asterisks before the request
        /// is written to the event log. The pattern steps over escaped characters inside the value,
        /// so {"Password":"a\"b"} becomes {"Password":"****"}. The key match is case-sensitive and
        /// only quoted string values are masked. Null or empty input is returned unchanged.
        /// </summary>
        private string MaskPassword(string ustrAJson)
        {
            if (string.IsNullOrEmpty(ustrAJson))
                return ustrAJson;
            return Regex.Replace(ustrAJson, @"(""Password""\s*:\s*"")(?:[^""\\]|\\.)*("")", "$1****$2");
        }

        /// <summary>
        /// Writes an Error-level entry to the Application log under the given source name.
        /// </summary>
        private void WriteEventLog(string ustrAComName, string ustrAMessage)
        {
            // Any exception from setting the source, writing or closing is swallowed, so a logging
            // problem never turns a query into a QueryException reply.
            try
            {
                System.Diagnostics.EventLog dt1 = new System.Diagnostics.EventLog("Application");
                dt1.Source = ustrAComName;
                dt1.WriteEntry(ustrAMessage, System.Diagnostics.EventLogEntryType.Error);
                dt1.Close();
                dt1.Dispose();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same as the overload above, but the caller chooses the entry type. GetJsonResult uses it
        /// at Information level for the masked request.
        /// </summary>
        private void WriteEventLog(string ustrAComName, string ustrAMessage, System.Diagnostics.EventLogEntryType evtType)
        {
            try
            {
                System.Diagnostics.EventLog dt1 = new System.Diagnostics.EventLog("Application");
                dt1.Source = ustrAComName;
                dt1.WriteEntry(ustrAMessage, evtType);
                dt1.Close();
                dt1.Dispose();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Handles a request whose layout uses the fixed type names tested below and returns the
        /// reply as JSON. It parses the request, compiles the layout for FunctionID, encodes up to
        /// two parent structs with their child rows, sends them, then decodes up to two reply
        /// parents with their rows. Any failure along the way, from a missing header key to a
        /// compile error, lands in the catch and yields {"Header":{"QueryException":"..."}} with no
        /// Body. The WebQueryCOM object is disposed in finally whether or not the send happened.
        /// </summary>
        public string GetWebQueryResult(string ustrAJson)
        {
            WebQueryCOM oWebQuery = null;
            string szResult = "";
            try
            {
                System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

                // DeserializeObject yields Dictionary<string,object> for JSON objects and object[]
                // for arrays. The cast throws when the top level is not an object, and the call
                // then answers with a QueryException.
                values = (Dictionary<string, Object>)js.DeserializeObject(ustrAJson);
                // Header must be an object. Every key read below is required, and a missing one
                // throws KeyNotFoundException.
                Dictionary<string, Object> dtHeader = values["Header"] as Dictionary<string, Object>;


                string strFunID = dtHeader["FunctionID"].ToString();
                string strGateKeeperID = dtHeader["ClientIP"].ToString();
                string strAccount = dtHeader["Account"].ToString();
                string strSessionID = dtHeader["SessionID"].ToString();
                string strPassword = dtHeader["Password"].ToString();
                string strChannel = dtHeader["Channel"].ToString();
                int intJobID = 0;
                // Both an empty ScreenID and one that is not an integer leave intJobID at 0,
                // because TryParse writes 0 on failure. For example, "12" gives 12 and "abc" gives
                // 0.
                if (dtHeader["ScreenID"].ToString() != "")
                {
                    int.TryParse(dtHeader["ScreenID"].ToString(), out intJobID);
                }
                //撈出檔案取出程式碼
                string[] source = new string[1];

                // FunctionID is hexadecimal without a 0x prefix, so "1A2B" gives 6699. The same
                // text, unchanged, also names the layout file, so "01A2B" would look for
                // Struct01A2B.cs even though it parses to the same number.
                uint uintFunID = uint.Parse(strFunID, System.Globalization.NumberStyles.HexNumber);
                // A missing layout file throws here and the reply becomes a QueryException.
                source[0] = File.ReadAllText(ustrFStructPath + "Struct" + strFunID + ".cs");


                using (CSharpCodeProvider provider = new CSharpCodeProvider())
                {
                    CompilerParameters parameters = new CompilerParameters();
                    parameters.GenerateExecutable = false;
                    // The assembly is built in memory only; the cache in CompileLayout is what
                    // stops it being built again on later calls.
                    parameters.GenerateInMemory = true;
                    parameters.ReferencedAssemblies.Add("System.dll");
                    // Besides System.dll, this DLL from the configured folder is the only assembly
                    // the layout source can refer to.
                    parameters.ReferencedAssemblies.Add(ustrFStructPath + "EVTAVIKShareStruct4Parser.dll");

                    // Returns the stored results when this exact source text has compiled before.
                    CompilerResults results = CompileLayout(provider, parameters, source);

                    StringWriter output = new StringWriter();

                    // Only real errors are formatted, one per line, so warnings alone never fail a
                    // layout.
                    foreach (CompilerError error in results.Errors)
                        if (!error.IsWarning)
                            output.WriteLine("{0}({1},{2}: error {3}: {4}", error.FileName, error.Line, error.Column, error.ErrorNumber, error.ErrorText);
                    // A layout that fails to compile answers with its compile errors.
                    if (results.Errors.HasErrors)
                    {
                        throw new Exception(output.ToString());
                    }

                    // All public types of the layout assembly. The loop below picks the request
                    // structs by their simple type name, so the namespace does not matter.
                    var objTypes = results.CompiledAssembly.GetExportedTypes();
                    Type type = null;
                    Type typeST = null;
                    string strJSONName = "";
                    string strJSONChildName = "";
                    Object objParentIn = null;
                    Object objChildIn = null;


                    Type type1 = null;
                    Type typeST1 = null;
                    string strJSONName1 = "";
                    string strJSONChildName1 = "";



                    // If the layout declares more than one of a slot's alternative names, the slot
                    // takes the last match in GetExportedTypes order. The chosen name is also the
                    // Body key that supplies that struct's values.
                    for (int i = 0; i < objTypes.Length; i++)
                    {
                        if (objTypes[i].Name == "ParentStruct_In" || objTypes[i].Name == "ParentStruct_In_1" || objTypes[i].Name == "ParentStruct1_In")
                        {
                            type = results.CompiledAssembly.GetType(objTypes[i].FullName);
                            strJSONName = objTypes[i].Name;
                        }
                        if (objTypes[i].Name == "ChildStruct_In" || objTypes[i].Name == "ChildStruct_In1" || objTypes[i].Name == "ChildStruct1_In")
                        {
                            typeST = results.CompiledAssembly.GetType(objTypes[i].FullName);
                            strJSONChildName = objTypes[i].Name;
                        }

                        // The second request parent and its child type are encoded only after the
                        // first pair has been written completely.
                        if (objTypes[i].Name == "ParentStruct_In2" || objTypes[i].Name == "ParentStruct_In_2" || objTypes[i].Name == "ParentStruct2_In")
                        {
                            type1 = results.CompiledAssembly.GetType(objTypes[i].FullName);
                            strJSONName1 = objTypes[i].Name;
                        }
                        if (objTypes[i].Name == "ChildStruct_In2" || objTypes[i].Name == "ChildStruct2_In")
                        {
                            typeST1 = results.CompiledAssembly.GetType(objTypes[i].FullName);
                            strJSONChildName1 = objTypes[i].Name;
                        }

                    }

                    // These instances exist only so Marshal.SizeOf can measure their types. Each
                    // is replaced by an unmarshalled copy before any field is touched.
                    if (type != null)
                    {
                        objParentIn = Activator.CreateInstance(type);

                    }
                    if (typeST != null)
                    {
                        objChildIn = Activator.CreateInstance(typeST);

                    }
                    Object objParentIn2 = null;
                    Object objChildIn2 = null;

                    if (type1 != null)
                    {
                        objParentIn2 = Activator.CreateInstance(type1);

                    }
                    if (typeST1 != null)
                    {
                        objChildIn2 = Activator.CreateInstance(typeST1);

                    }
                    // Collects the request bytes in this order: first parent, its child rows,
                    // second parent, its child rows.
                    MemoryStream memData = new MemoryStream();



                    // Without a first parent type nothing is written for the first pair, even if a
                    // child type exists. If neither parent type exists the request is zero bytes
                    // long.
                    if (objParentIn != null)
                    {
                        // Unmarshalling a zero-filled buffer of the struct's unmanaged size gives
                        // an instance whose by-value arrays, such as each text field's abyByte,
                        // are allocated at their declared lengths and all zero. The bare Activator
                        // instance would have those arrays null.
                        byte[] abyByte = new byte[Marshal.SizeOf(objParentIn)];

                        GCHandle h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                        objParentIn = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objParentIn.GetType());

                        // The handle can be freed at once because the unmarshalled object is a
                        // separate copy of the buffer's contents.
                        h.Free();





                        // Body holds one object per parent type name and one array per child type
                        // name, e.g. {"ParentStruct_In":{...},"ChildStruct_In":[{...},{...}]}.
                        Dictionary<string, Object> aryJsAllData = values["Body"] as Dictionary<string, Object>;
                        // A missing parent key throws KeyNotFoundException. A value that is not an
                        // object gives null here, and JsonToMemoryData then fails on its first
                        // lookup.
                        Dictionary<string, Object> aryJsStruct = aryJsAllData[strJSONName] as Dictionary<string, Object>;


                        // Writes every field of the parent, count fields included, before any
                        // child row is written, so the rows follow the whole parent rather than
                        // the count field.
                        JsonToMemoryData(objParentIn, aryJsStruct, ref memData);

                        // Second pass over the same fields, only to find count fields. Each count
                        // field found starts its own run of child rows, always from index 0 of the
                        // same child array.
                        foreach (System.Reflection.MemberInfo k in objParentIn.GetType().GetMembers())
                        {
                            string str = k.Name;

                            var field = objParentIn.GetType().GetField(str);
                            if (field == null)
                                continue;

                            int intChildCount = 0;

                            // Count fields are recognised by substring (see IsLengthField), and
                            // the count is taken from the parent's JSON, not from the struct.
                            if (IsLengthField(str))
                            {
                                // The JSON count decides how many rows are sent. With a count of 2
                                // and an array of 3, only the first two go; with a count of 3 and
                                // an array of 2, rows[2] throws and the call fails.
                                intChildCount = Convert.ToInt32(aryJsStruct[str]);

                            }
                            if (intChildCount > 0)
                            {

                                // Rows must be JSON objects. If the child key is missing, the
                                // lookup throws; if its value is not an array, rows is null and
                                // the loop throws.
                                Object[] rows = aryJsAllData[strJSONChildName] as Object[];
                                for (int j = 0; j < intChildCount; j++)
                                {
                                    // A count above zero needs a child type in the layout, since
                                    // SizeOf is given the child instance. A fresh zeroed child is
                                    // made for every row because copying text into an abyByte
                                    // array changes that array in place. Reusing one instance
                                    // would leave the tail of a longer earlier text inside a
                                    // shorter later one.
                                    abyByte = new byte[Marshal.SizeOf(objChildIn)];

                                    h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                                    objChildIn = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objChildIn.GetType());
                                    h.Free();

                                    Dictionary<string, Object> row = (Dictionary<string, Object>)rows[j];
                                    JsonToMemoryData(objChildIn, row, ref memData);
                                }


                            }
                        }
                    }
                    // The second pair repeats the steps of the first, using the ParentStruct_In2
                    // family of names and its own child type.
                    if (objParentIn2 != null)
                    {
                        byte[] abyByte = new byte[Marshal.SizeOf(objParentIn2)];

                        GCHandle h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                        objParentIn2 = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objParentIn2.GetType());

                        h.Free();





                        Dictionary<string, Object> aryJsAllData = values["Body"] as Dictionary<string, Object>;
                        // The values come from Body under the second parent's own type name, and
                        // its rows from the second child's type name.
                        Dictionary<string, Object> aryJsStruct = aryJsAllData[strJSONName1] as Dictionary<string, Object>;


                        JsonToMemoryData(objParentIn2, aryJsStruct, ref memData);

                        foreach (System.Reflection.MemberInfo k in objParentIn2.GetType().GetMembers())
                        {
                            string str = k.Name;

                            var field = objParentIn2.GetType().GetField(str);
                            if (field == null)
                                continue;

                            int intChildCount = 0;

                            // As in the first pair, each count field repeats rows from index 0 of
                            // the second child array.
                            if (IsLengthField(str))
                            {
                                intChildCount = Convert.ToInt32(aryJsStruct[str]);

                            }
                            if (intChildCount > 0)
                            {

                                Object[] rows = aryJsAllData[strJSONChildName1] as Object[];
                                for (int j = 0; j < intChildCount; j++)
                                {
                                    // Re-created for every row so that text left in abyByte by the
                                    // previous row cannot reach the next one.
                                    abyByte = new byte[Marshal.SizeOf(objChildIn2)];

                                    h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                                    objChildIn2 = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objChildIn2.GetType());
                                    h.Free();

                                    Dictionary<string, Object> row = (Dictionary<string, Object>)rows[j];
                                    JsonToMemoryData(objChildIn2, row, ref memData);
                                }
                            }

                        }
                    }


                    // The complete request. Its byte count is passed to the send call as a uint.
                    byte[] aryReqData = memData.ToArray();

                    // Created only after the request is fully built, so a failure while encoding
                    // never creates a WebQueryCOM object. Once it exists, finally disposes it.
                    oWebQuery = new WebQueryCOM();
                    oWebQuery.Timeout = 15000;
                    // Both public methods use this same MainSMName value.
                    oWebQuery.MainSMName = @"Global\OTS_RQRP";

                    // The account is padded with NULs to 22 Big5 bytes and sent Big5-encoded. The
                    // request length is passed as the byte count of aryReqData.
                    bool result = oWebQuery.WriteVariantWaitFor(2,
                    strSessionID,
                    strGateKeeperID,
                    strChannel,
                    uintFunID,
                    (uint)intJobID,
                    System.Convert.ToByte(1),
                    0,
                    (uint)aryReqData.Length,
                    System.Text.Encoding.GetEncoding("BIG5").GetBytes(FillBreakChar(strAccount, 22)),
                    strPassword,
                    aryReqData);


                    // The reply is decoded only when the call returned true and ResultNo is 0.
                    // Otherwise Body stays empty but the header still reports both values, e.g.
                    // {"Header":{"QueryResult":false,"ResultNo":5},"Body":{}}.
                    if (result && oWebQuery.ResultNo == 0)
                    {
                        Type type1st = null;
                        Type typeST1st = null;
                        string strJSONName1st = "";
                        string strJSONChildName1st = "";
                        Object objType1st = null;
                        Object objTypeST1st = null;
                        Type type2nd = null;
                        Type typeST2nd = null;
                        string strJSONName2nd = "";
                        string strJSONChildName2nd = "";
                        Object objType2nd = null;
                        Object objTypeST2nd = null;




                        // Reply types are chosen the same way as the request types, but from the
                        // _Out family of names; if several names match a slot, the last one wins.
                        for (int i = 0; i < objTypes.Length; i++)
                        {
                            if (objTypes[i].Name == "ParentStruct_Out" || objTypes[i].Name == "ParentStruct_Out_1" || objTypes[i].Name == "ParentStruct1_Out")
                            {
                                type1st = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                strJSONName1st = objTypes[i].Name;
                            }
                            if (objTypes[i].Name == "ChildStruct_Out" || objTypes[i].Name == "ChildStruct_Out1" || objTypes[i].Name == "ChildStruct1_Out")
                            {
                                typeST1st = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                strJSONChildName1st = objTypes[i].Name;
                            }
                            if (objTypes[i].Name == "ParentStruct_Out2" || objTypes[i].Name == "ParentStruct_Out_2" || objTypes[i].Name == "ParentStruct2_Out")
                            {
                                type2nd = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                strJSONName2nd = objTypes[i].Name;
                            }
                            if (objTypes[i].Name == "ChildStruct_Out2" || objTypes[i].Name == "ChildStruct2_Out")
                            {
                                typeST2nd = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                strJSONChildName2nd = objTypes[i].Name;
                            }

                        }

                        // As for the request, these instances only give Marshal.SizeOf its type.
                        if (type1st != null)
                        {
                            objType1st = Activator.CreateInstance(type1st);

                        }
                        if (typeST1st != null)
                        {
                            objTypeST1st = Activator.CreateInstance(typeST1st);

                        }
                        if (type2nd != null)
                        {
                            objType2nd = Activator.CreateInstance(type2nd);

                        }
                        if (typeST2nd != null)
                        {
                            objTypeST2nd = Activator.CreateInstance(typeST2nd);

                        }

                        // The reply is read from front to back: first parent, its child rows, then
                        // the second parent and its rows. The layout's reply types must therefore
                        // match the reply's byte order exactly.
                        MemoryStream aryStream = new MemoryStream(oWebQuery.ReplyData);
                        if (objType1st != null)
                        {
                            // Reads exactly the struct's unmanaged size. If fewer bytes remain,
                            // Read fills only part of the buffer and the rest stays zero; the
                            // number of bytes actually read is not checked.
                            byte[] abyByte = new byte[Marshal.SizeOf(objType1st)];
                            aryStream.Read(abyByte, 0, abyByte.Length);

                            var h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                            // Field values are still in wire order here; MemoryToJsonData swaps
                            // the integers to host order as it prints them.
                            objType1st = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objType1st.GetType());
                            h.Free();
                            // The parent becomes "TypeName":{fields}. MemoryToJsonData may also
                            // consume dynamic text bytes that follow the fixed struct, so the
                            // child rows are read only after them.
                            szResult += "\"" + strJSONName1st + "\":{" + MemoryToJsonData(objType1st, ref aryStream) + "}";
                            foreach (System.Reflection.MemberInfo k in objType1st.GetType().GetMembers())
                            {
                                string str = k.Name;

                                var field = objType1st.GetType().GetField(str);
                                if (field == null)
                                    continue;

                                int intLen = 0;
                                if (IsLengthField(str))
                                {
                                    // A count whose name contains "byt" is converted with no byte
                                    // swap. Other counts are treated as 32-bit big-endian: a uint
                                    // field read from bytes 00 00 00 03 holds 50331648 on a
                                    // little-endian host, the unchecked cast keeps the bits, and
                                    // NetworkToHostOrder gives 3.
                                    if (str.Contains("byt"))
                                    {
                                        intLen = (Int32)Convert.ToUInt32(objType1st.GetType().GetField(str).GetValue(objType1st));
                                    }
                                    else
                                    {
                                        intLen = IPAddress.NetworkToHostOrder(unchecked((Int32)Convert.ToInt64(objType1st.GetType().GetField(str).GetValue(objType1st))));
                                    }

                                }
                                // A count of zero or below skips the array, so the child key is
                                // left out of the reply instead of appearing as an empty list.
                                if (intLen > 0)
                                {
                                    string szData = "";
                                    for (int i = 0; i < intLen; i++)
                                    {
                                        abyByte = new byte[Marshal.SizeOf(objTypeST1st)];
                                        aryStream.Read(abyByte, 0, abyByte.Length);

                                        h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                                        objTypeST1st = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objTypeST1st.GetType());
                                        h.Free();

                                        // Each row is wrapped in braces and followed by a comma.
                                        // The comma after the last row is cut off below, and there
                                        // is always one to cut because intLen is at least 1 here.
                                        szData += "{" + MemoryToJsonData(objTypeST1st, ref aryStream) + "}" + ",";
                                    }
                                    szData = szData.Substring(0, szData.Length - 1);
                                    // Example of the result so far:
                                    // "ParentStruct_Out":{...},"ChildStruct_Out":[{...},{...}].
                                    szResult += ",\"" + strJSONChildName1st + "\":[" + szData + "]";
                                }
                            }
                        }
                        // The second reply parent is read from where the first pair stopped in the
                        // stream.
                        if (objType2nd != null)
                        {
                            byte[] abyByte = new byte[Marshal.SizeOf(objType2nd)];
                            aryStream.Read(abyByte, 0, abyByte.Length);

                            var h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                            objType2nd = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objType2nd.GetType());
                            h.Free();
                            // A separator is added only when the first parent produced output.
                            if (szResult != "")
                            {
                                szResult += ",";
                            }
                            szResult += "\"" + strJSONName2nd + "\":{" + MemoryToJsonData(objType2nd, ref aryStream) + "}";
                            foreach (System.Reflection.MemberInfo k in objType2nd.GetType().GetMembers())
                            {
                                string str = k.Name;

                                var field = objType2nd.GetType().GetField(str);
                                if (field == null)
                                    continue;

                                int intLen = 0;
                                // Count fields are read exactly as for the first reply parent. For
                                // example, a byte-named count such as ubytRestCount holding 4
                                // reads four rows with no swap.
                                if (IsLengthField(str))
                                {
                                    if (str.Contains("byt"))
                                    {
                                        intLen = (Int32)Convert.ToUInt32(objType2nd.GetType().GetField(str).GetValue(objType2nd));
                                    }
                                    else
                                    {
                                        intLen = IPAddress.NetworkToHostOrder(unchecked((Int32)Convert.ToInt64(objType2nd.GetType().GetField(str).GetValue(objType2nd))));
                                    }

                                }
                                if (intLen > 0)
                                {
                                    string szData = "";
                                    for (int i = 0; i < intLen; i++)
                                    {
                                        abyByte = new byte[Marshal.SizeOf(objTypeST2nd)];
                                        aryStream.Read(abyByte, 0, abyByte.Length);

                                        h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                                        objTypeST2nd = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objTypeST2nd.GetType());
                                        h.Free();

                                        // Unlike the first pair, each row is wrapped in its own
                                        // object keyed by the child type name, and the array key
                                        // gets an "s" appended. So ChildStruct2_Out gives
                                        // "ChildStruct2_Outs":[{"ChildStruct2_Out":{...}}].
                                        szData += "{\"" + strJSONChildName2nd + "\":{" + MemoryToJsonData(objTypeST2nd, ref aryStream) + "}}" + ",";

                                    }
                                    szData = szData.Substring(0, szData.Length - 1);
                                    szResult += ",\"" + strJSONChildName2nd + "s\":[" + szData + "]";
                                }
                            }
                        }
                    }

                    // The envelope is built even when decoding was skipped, giving "Body":{}.
                    // Boolean.ToString gives "True" or "False", which is lowered to a JSON
                    // literal.
                    szResult = "{\"Header\":{\"QueryResult\":" + result.ToString().ToLower() + ",\"ResultNo\":" + oWebQuery.ResultNo + "}," +
                         "\"Body\":{" + szResult + "}" + "}";

                }
            }
            catch (Exception e)
            {
                // The exception text goes in as a JSON string.
                szResult = "{\"Header\":{\"QueryException\":" + new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(e.ToString()) + "}}";
            }
            finally
            {
                // Runs on success and on failure, whenever the object was created before the exit.
                if (oWebQuery != null)
                    oWebQuery.Dispose();
            }

            return szResult;
        }

        /// <summary>
        /// Does the same round trip as GetWebQueryResult but finds layout types by a Role_Index_Key
        /// naming scheme. It supports one request pair and up to three reply pairs, and writes
        /// parent fields directly into Body instead of under the parent's name. The masked request
        /// is logged before parsing, so even malformed input is logged. The reply header uses
        /// ExecStatus and StatusCode, and failures still yield a QueryException reply.
        /// </summary>
        public string GetJsonResult(string ustrAJson)
        {
            WebQueryCOM oWebQuery = null;
            string szResult = "";
            // The log entry is written before parsing and outside the try. WriteEventLog swallows
            // its own errors, so logging cannot stop the query.
            WriteEventLog("LanvaRo", MaskPassword(ustrAJson), System.Diagnostics.EventLogEntryType.Information);
            try
            {
                System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

                // Parsing and header reading follow the same rules as in GetWebQueryResult: every
                // header key is required and a non-object top level throws.
                values = (Dictionary<string, Object>)js.DeserializeObject(ustrAJson);
                Dictionary<string, Object> dtHeader = values["Header"] as Dictionary<string, Object>;


                string strFunID = dtHeader["FunctionID"].ToString();
                string strGateKeeperID = dtHeader["ClientIP"].ToString();
                string strAccount = dtHeader["Account"].ToString();
                string strSessionID = dtHeader["SessionID"].ToString();
                string strPassword = dtHeader["Password"].ToString();
                string strChannel = dtHeader["Channel"].ToString();
                int intJobID = 0;
                // ScreenID is handled the same way: empty or non-numeric text gives job 0.
                if (dtHeader["ScreenID"].ToString() != "")
                {
                    int.TryParse(dtHeader["ScreenID"].ToString(), out intJobID);
                }
                //撈出檔案取出程式碼
                string[] source = new string[1];

                // FunctionID is hexadecimal as before; for example, "00FF" gives 255 and reads
                // Struct00FF.cs.
                uint uintFunID = uint.Parse(strFunID, System.Globalization.NumberStyles.HexNumber);
                source[0] = File.ReadAllText(ustrFStructPath + "Struct" + strFunID + ".cs");


                using (CSharpCodeProvider provider = new CSharpCodeProvider())
                {
                    CompilerParameters parameters = new CompilerParameters();
                    parameters.GenerateExecutable = false;
                    parameters.GenerateInMemory = true;
                    parameters.ReferencedAssemblies.Add("System.dll");
                    parameters.ReferencedAssemblies.Add(ustrFStructPath + "EVTAVIKShareStruct4Parser.dll");

                    // Shares the cache with GetWebQueryResult, so a layout compiled by either
                    // method serves both.
                    CompilerResults results = CompileLayout(provider, parameters, source);

                    StringWriter output = new StringWriter();

                    foreach (CompilerError error in results.Errors)
                        if (!error.IsWarning)
                            output.WriteLine("{0}({1},{2}: error {3}: {4}", error.FileName, error.Line, error.Column, error.ErrorNumber, error.ErrorText);
                    if (results.Errors.HasErrors)
                    {
                        throw new Exception(output.ToString());
                    }

                    var objTypes = results.CompiledAssembly.GetExportedTypes();
                    Type type = null;
                    Type typeST = null;
                    string strJSONName = "";
                    string strJSONChildName = "";
                    Object objParentIn = null;
                    Object objChildIn = null;


                    // Type names are split on '_'. The first part is the role, the second is the
                    // pair index (empty counts as 1), and for child types the third part is the
                    // JSON array key. "ChildStructIn_1_Orders" gives role ChildStructIn, index 1
                    // and key "Orders"; "ParentStructIn_" gives index 1. Names without an
                    // underscore are ignored.
                    for (int i = 0; i < objTypes.Length; i++)
                    {
                        string[] sA = objTypes[i].Name.Split('_');

                        if (sA.Length > 1)
                        {
                            string strIndex = "1";
                            if (sA[1] != "")
                            {
                                strIndex = sA[1];
                            }
                            // Only index 1 is used for the request, so a ParentStructIn_2 type is
                            // never encoded.
                            if (sA[0].Equals("ParentStructIn") && strIndex == "1")
                            {
                                type = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                strJSONName = objTypes[i].Name;
                            }
                            if (sA[0].Equals("ChildStructIn") && strIndex == "1")
                            {

                                typeST = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                // A ChildStructIn name needs a third part because sA[2] is read
                                // unconditionally. "ChildStructIn_1" alone throws, and the call
                                // answers with a QueryException.
                                strJSONChildName = sA[2];
                            }
                        }
                    }

                    // As before, these instances only give Marshal.SizeOf the type.
                    if (type != null)
                    {
                        objParentIn = Activator.CreateInstance(type);

                    }
                    if (typeST != null)
                    {
                        objChildIn = Activator.CreateInstance(typeST);

                    }

                    MemoryStream memData = new MemoryStream();



                    // The request holds the parent fields, then the row count, then the rows. See
                    // the second JsonToMemoryData overload for how the count is placed.
                    if (objParentIn != null)
                    {
                        // Unmarshalled from a zeroed buffer as in GetWebQueryResult, so by-value
                        // arrays exist and shorter text is padded with zeros.
                        byte[] abyByte = new byte[Marshal.SizeOf(objParentIn)];

                        GCHandle h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                        objParentIn = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objParentIn.GetType());

                        h.Free();
                        // Here the parent's fields are read from Body itself, not from a nested
                        // object. The request therefore looks like
                        // {"Header":{...},"Body":{"someField":1,"Orders":[{...}]}}.
                        Dictionary<string, Object> aryJsAllData = values["Body"] as Dictionary<string, Object>;

                        // Writes the parent fields, skipping uintCount, and then appends the row
                        // count taken from the child array's length.
                        JsonToMemoryData(objParentIn, strJSONChildName, aryJsAllData, ref memData);

                        foreach (System.Reflection.MemberInfo k in objParentIn.GetType().GetMembers())
                        {
                            string str = k.Name;

                            var field = objParentIn.GetType().GetField(str);
                            if (field == null)
                                continue;

                            int intChildCount = 0;
                            // The row count comes from the JSON array length, not from a count
                            // field. The rows are written once, at the parent's first field, and
                            // the member loop ends there.
                            if (strJSONChildName != "")
                            {
                                // A missing child key throws. A value that is not an array makes
                                // rows null, and reading Length then throws.
                                Object[] rows = aryJsAllData[strJSONChildName] as Object[];
                                if (rows.Length > 0)
                                {
                                    intChildCount = rows.Length;
                                }
                                if (intChildCount > 0)
                                {
                                    for (int j = 0; j < intChildCount; j++)
                                    {
                                        // A fresh zeroed child for every row, so text from an
                                        // earlier row cannot remain in an abyByte array.
                                        abyByte = new byte[Marshal.SizeOf(objChildIn)];

                                        h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                                        objChildIn = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objChildIn.GetType());
                                        h.Free();

                                        Dictionary<string, Object> row = (Dictionary<string, Object>)rows[j];
                                        JsonToMemoryData(objChildIn, row, ref memData);
                                    }
                                }

                            }
                            break;



                        }
                    }


                    // A layout with no ParentStructIn type sends zero bytes.
                    byte[] aryReqData = memData.ToArray();

                    oWebQuery = new WebQueryCOM();
                    // GetJsonResult sets 25000 here where GetWebQueryResult sets 15000; the other
                    // object settings and send arguments match.
                    oWebQuery.Timeout = 25000;
                    oWebQuery.MainSMName = @"Global\OTS_RQRP";

                    // The account is padded and encoded as in GetWebQueryResult: 22 Big5 bytes
                    // with NUL padding.
                    bool result = oWebQuery.WriteVariantWaitFor(2,
                    strSessionID,
                    strGateKeeperID,
                    strChannel,
                    uintFunID,
                    (uint)intJobID,
                    System.Convert.ToByte(1),
                    0,
                    (uint)aryReqData.Length,
                    System.Text.Encoding.GetEncoding("BIG5").GetBytes(FillBreakChar(strAccount, 22)),
                    strPassword,
                    aryReqData);


                    // Decoding happens only on a true result with StatusCode 0. Otherwise the
                    // reply is {"Header":{"ExecStatus":false,"StatusCode":n},"Body":{}}, or the
                    // same with true and a nonzero code.
                    if (result && oWebQuery.ResultNo == 0)
                    {
                        Type type1st = null;
                        Type typeST1st = null;
                        string strJSONName1st = "";
                        string strJSONChildName1st = "";
                        Object objType1st = null;
                        Object objTypeST1st = null;
                        Type type2nd = null;
                        Type typeST2nd = null;
                        string strJSONName2nd = "";
                        string strJSONChildName2nd = "";
                        Object objType2nd = null;
                        Object objTypeST2nd = null;
                        Type type3rd = null;
                        Type typeST3rd = null;
                        string strJSONName3rd = "";
                        string strJSONChildName3rd = "";
                        Object objType3rd = null;
                        Object objTypeST3rd = null;




                        // Reply types use the same split scheme with roles ParentStructOut and
                        // ChildStructOut and indexes 1 to 3; any other index is ignored. Parent
                        // fields go into Body without a wrapper, and child arrays are keyed by the
                        // third name part.
                        for (int i = 0; i < objTypes.Length; i++)
                        {
                            string[] sA = objTypes[i].Name.Split('_');
                            if (sA.Length > 1)
                            {
                                string strIndex = "1";
                                if (sA[1] != "")
                                {
                                    strIndex = sA[1];
                                }
                                if (sA[0].Equals("ParentStructOut") && strIndex == "1")
                                {
                                    type1st = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                    strJSONName1st = objTypes[i].Name;
                                }
                                if (sA[0].Equals("ChildStructOut") && strIndex == "1")
                                {
                                    typeST1st = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                    // As for the request, a ChildStructOut name must have a third
                                    // part, or sA[2] throws.
                                    strJSONChildName1st = sA[2];
                                }

                                if (sA[0].Equals("ParentStructOut") && strIndex == "2")
                                {
                                    type2nd = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                    strJSONName2nd = objTypes[i].Name;
                                }
                                if (sA[0].Equals("ChildStructOut") && strIndex == "2")
                                {
                                    typeST2nd = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                    strJSONChildName2nd = sA[2];
                                }

                                if (sA[0].Equals("ParentStructOut") && strIndex == "3")
                                {
                                    type3rd = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                    strJSONName3rd = objTypes[i].Name;
                                }
                                if (sA[0].Equals("ChildStructOut") && strIndex == "3")
                                {
                                    typeST3rd = results.CompiledAssembly.GetType(objTypes[i].FullName);
                                    strJSONChildName3rd = sA[2];
                                }
                            }

                        }

                        if (type1st != null)
                        {
                            objType1st = Activator.CreateInstance(type1st);
                        }
                        if (typeST1st != null)
                        {
                            objTypeST1st = Activator.CreateInstance(typeST1st);
                        }
                        if (type2nd != null)
                        {
                            objType2nd = Activator.CreateInstance(type2nd);
                        }
                        if (typeST2nd != null)
                        {
                            objTypeST2nd = Activator.CreateInstance(typeST2nd);
                        }

                        if (type3rd != null)
                        {
                            objType3rd = Activator.CreateInstance(type3rd);
                        }
                        if (typeST3rd != null)
                        {
                            objTypeST3rd = Activator.CreateInstance(typeST3rd);
                        }

                        // Parents are read in index order 1, 2, 3, each followed by its own child
                        // rows, from one stream position that only moves forward.
                        MemoryStream aryStream = new MemoryStream(oWebQuery.ReplyData);
                        if (objType1st != null)
                        {
                            // A short reply leaves the unread part of this buffer zero, as in
                            // GetWebQueryResult.
                            byte[] abyByte = new byte[Marshal.SizeOf(objType1st)];
                            aryStream.Read(abyByte, 0, abyByte.Length);

                            var h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                            objType1st = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objType1st.GetType());
                            h.Free();

                            // This overload leaves out uintCount, so the count shows only as the
                            // array's length. The parent's fields land directly in Body, e.g.
                            // "Body":{"someField":5,"Orders":[...]}.
                            szResult += MemoryToJsonData(objType1st, strJSONChildName1st, ref aryStream);
                            foreach (System.Reflection.MemberInfo k in objType1st.GetType().GetMembers())
                            {
                                string str = k.Name;

                                var field = objType1st.GetType().GetField(str);
                                if (field == null)
                                    continue;

                                int intLen = 0;
                                // The number of rows still comes from the reply struct, and
                                // uintCount matches IsLengthField through its "intCount"
                                // substring. So a uintCount of 3 reads three rows even though it
                                // is not printed.
                                if (IsLengthField(str))
                                {
                                    if (str.Contains("byt"))
                                    {
                                        intLen = (Int32)Convert.ToUInt32(objType1st.GetType().GetField(str).GetValue(objType1st));
                                    }
                                    else
                                    {
                                        intLen = IPAddress.NetworkToHostOrder(unchecked((Int32)Convert.ToInt64(objType1st.GetType().GetField(str).GetValue(objType1st))));
                                    }

                                }
                                if (intLen > 0)
                                {
                                    string szData = "";
                                    for (int i = 0; i < intLen; i++)
                                    {
                                        abyByte = new byte[Marshal.SizeOf(objTypeST1st)];
                                        aryStream.Read(abyByte, 0, abyByte.Length);

                                        h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                                        objTypeST1st = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objTypeST1st.GetType());
                                        h.Free();
                                        szData += "{" + MemoryToJsonData(objTypeST1st, ref aryStream) + "}" + ",";
                                    }
                                    szData = szData.Substring(0, szData.Length - 1);
                                    // A comma is added only when something precedes the array and
                                    // the text does not already end with one.
                                    if (szResult != "" && (!szResult.EndsWith(",")))
                                    {
                                        szResult += ",";
                                    }
                                    szResult += "\"" + strJSONChildName1st + "\":[" + szData + "]";

                                }
                            }
                        }
                        // The second reply parent is read right after the first pair's rows.
                        if (objType2nd != null)
                        {
                            byte[] abyByte = new byte[Marshal.SizeOf(objType2nd)];
                            aryStream.Read(abyByte, 0, abyByte.Length);

                            var h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                            objType2nd = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objType2nd.GetType());
                            h.Free();

                            string szBuff2ndJson = "";
                            szBuff2ndJson = MemoryToJsonData(objType2nd, strJSONChildName2nd, ref aryStream);
                            // A non-empty second parent is joined with a comma; an empty one adds
                            // nothing.
                            if (szBuff2ndJson != "")
                            {
                                szResult += "," + szBuff2ndJson;
                            }
                            else
                            {
                                szResult = szResult + szBuff2ndJson;
                            }

                            foreach (System.Reflection.MemberInfo k in objType2nd.GetType().GetMembers())
                            {
                                string str = k.Name;

                                var field = objType2nd.GetType().GetField(str);
                                if (field == null)
                                    continue;

                                int intLen = 0;
                                // Counts are read exactly as for the first reply parent, with the
                                // "byt" names left unswapped.
                                if (IsLengthField(str))
                                {
                                    if (str.Contains("byt"))
                                    {
                                        intLen = (Int32)Convert.ToUInt32(objType2nd.GetType().GetField(str).GetValue(objType2nd));
                                    }
                                    else
                                    {
                                        intLen = IPAddress.NetworkToHostOrder(unchecked((Int32)Convert.ToInt64(objType2nd.GetType().GetField(str).GetValue(objType2nd))));
                                    }

                                }
                                if (intLen > 0)
                                {
                                    string szData = "";
                                    for (int i = 0; i < intLen; i++)
                                    {
                                        abyByte = new byte[Marshal.SizeOf(objTypeST2nd)];
                                        aryStream.Read(abyByte, 0, abyByte.Length);

                                        h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                                        objTypeST2nd = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objTypeST2nd.GetType());
                                        h.Free();

                                        szData += "{" + MemoryToJsonData(objTypeST2nd, ref aryStream) + "}" + ",";
                                    }
                                    szData = szData.Substring(0, szData.Length - 1);
                                    if (szResult != "" && (!szResult.EndsWith(",")))
                                    {
                                        szResult += ",";
                                    }
                                    szResult += "\"" + strJSONChildName2nd + "\":[" + szData + "]";
                                }
                            }
                        }
                        // The third reply parent is handled like the second and read after the
                        // second pair's rows.
                        if (objType3rd != null)
                        {
                            byte[] abyByte = new byte[Marshal.SizeOf(objType3rd)];
                            aryStream.Read(abyByte, 0, abyByte.Length);

                            var h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                            objType3rd = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objType3rd.GetType());
                            h.Free();
                            string szBuff3rdJson = "";
                            // Joined the same way as the second parent: a comma only when it
                            // produced output.
                            szBuff3rdJson = MemoryToJsonData(objType3rd, strJSONChildName3rd, ref aryStream);
                            if (szBuff3rdJson != "")
                            {
                                szResult += "," + szBuff3rdJson;
                            }
                            else
                            {
                                szResult = szResult + szBuff3rdJson;
                            }
                            foreach (System.Reflection.MemberInfo k in objType3rd.GetType().GetMembers())
                            {
                                string str = k.Name;

                                var field = objType3rd.GetType().GetField(str);
                                if (field == null)
                                    continue;

                                int intLen = 0;
                                if (IsLengthField(str))
                                {
                                    if (str.Contains("byt"))
                                    {
                                        intLen = (Int32)Convert.ToUInt32(objType3rd.GetType().GetField(str).GetValue(objType3rd));
                                    }
                                    else
                                    {
                                        intLen = IPAddress.NetworkToHostOrder(unchecked((Int32)Convert.ToInt64(objType3rd.GetType().GetField(str).GetValue(objType3rd))));
                                    }

                                }
                                if (intLen > 0)
                                {
                                    string szData = "";
                                    for (int i = 0; i < intLen; i++)
                                    {
                                        abyByte = new byte[Marshal.SizeOf(objTypeST3rd)];
                                        aryStream.Read(abyByte, 0, abyByte.Length);

                                        h = GCHandle.Alloc(abyByte, GCHandleType.Pinned);
                                        objTypeST3rd = Marshal.PtrToStructure(h.AddrOfPinnedObject(), objTypeST3rd.GetType());
                                        h.Free();


                                        szData += "{" + MemoryToJsonData(objTypeST3rd, ref aryStream) + "}" + ",";
                                    }
                                    szData = szData.Substring(0, szData.Length - 1);
                                    if (szResult != "" && (!szResult.EndsWith(",")))
                                    {
                                        szResult += ",";
                                    }
                                    szResult += "\"" + strJSONChildName3rd + "\":[" + szData + "]";
                                }
                            }
                        }
                    }

                    // Body may be empty here when decoding was skipped, while the header still
                    // reports ExecStatus and StatusCode.
                    szResult = "{\"Header\":{\"ExecStatus\":" + result.ToString().ToLower() + ",\"StatusCode\":" + oWebQuery.ResultNo + "}," +
                        "\"Body\":{" + szResult + "}}";

                }
            }
            catch (Exception e)
            {
                // Same as GetWebQueryResult: the whole exception text, stack included, goes into
                // the reply as a JSON string.
                szResult = "{\"Header\":{\"QueryException\":" + new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(e.ToString()) + "}}";
            }
            finally
            {
                // Disposed on every exit path once created.
                if (oWebQuery != null)
                    oWebQuery.Dispose();
            }

            return szResult;
        }


        /// <summary>
        /// Appends one struct's fields to memData in the order GetMembers returns them, taking each
        /// value from the dictionary under the member's own name. Integers go big-endian, date and
        /// time structs as separate parts, and text fields as their fixed-size abyByte arrays. The
        /// returned string is always empty; the bytes written are the result. Every field that gets
        /// encoded needs a key in the dictionary, or KeyNotFoundException ends the call.
        /// </summary>
        private string JsonToMemoryData(Object objRP1, Dictionary<string, Object> aryAJsStruct, ref MemoryStream memData)
        {
            try
            {
                Dictionary<string, Object> dtBody1 = aryAJsStruct;

                // GetMembers also returns methods, properties and constructors. GetField returns
                // null for those names, so only fields are encoded.
                foreach (System.Reflection.MemberInfo k in objRP1.GetType().GetMembers())
                {
                    object[] attributes = k.GetCustomAttributes(true);
                    int intTextEncodingIdx = -1;
                    int intDynamicFieldIdx = -1;

                    // Attributes are recognised by their type's simple name alone, and their
                    // ToString supplies the encoding name or the dynamic text key. If a member
                    // carries two attributes with the same name, the later index wins.
                    for (int i = 0; i < attributes.Length; i++)
                    {
                        if (attributes[i].GetType().Name == "TextEncoding")
                        {
                            intTextEncodingIdx = i;
                        }
                        if (attributes[i].GetType().Name == "DynamicField")
                        {
                            intDynamicFieldIdx = i;
                        }
                    }
                    string str = k.Name;

                    var field = objRP1.GetType().GetField(str);
                    if (field == null)
                        continue;

                    byte[] bData = new byte[0];

                    // Enums derive from System.Enum rather than directly from ValueType, so enum
                    // fields are passed over here along with arrays, strings and classes.
                    if (field.FieldType.BaseType == typeof(System.ValueType)) //如果不是值類型則略過
                    {
                        string strLabelName = k.Name;

                        if (field.FieldType == typeof(char))
                        {
                        }
                        else if (field.FieldType == typeof(byte))
                        {
                            // JSON numbers are turned to text and parsed again, so a fractional
                            // value such as 1.5 throws FormatException and 300 throws
                            // OverflowException.
                            byte bytA = Convert.ToByte((dtBody1[strLabelName].ToString()));
                            memData.WriteByte(bytA);
                        }
                        else if (field.FieldType == typeof(Int16) || field.FieldType == typeof(UInt16))
                        {
                            // UInt16 shares the Int16 path, so values above 32767 fail to parse.
                            // For example, 258 is written as 01 02.
                            Int16 cA = Convert.ToInt16((dtBody1[strLabelName].ToString()));
                            bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(cA));
                            memData.Write(bData, 0, bData.Length);

                        }
                        else if (field.FieldType == typeof(Int32) || field.FieldType == typeof(UInt32))
                        {
                            // Written big-endian, so 258 becomes 00 00 01 02. UInt32 shares this
                            // path, so values above 2147483647 throw OverflowException.
                            Int32 iA = Convert.ToInt32((dtBody1[strLabelName].ToString()));
                            bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iA));
                            memData.Write(bData, 0, bData.Length);

                        }
                        else if (field.FieldType == typeof(Int64) || field.FieldType == typeof(UInt64))
                        {
                            // Eight bytes, most significant first. UInt64 shares this path, so
                            // values above Int64.MaxValue overflow on parse.
                            Int64 lA = Convert.ToInt64((dtBody1[strLabelName].ToString()));
                            bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(lA));
                            memData.Write(bData, 0, bData.Length);

                        }
                        else
                        {
                            // Any other value type is treated either as a date or time struct,
                            // chosen by a type name containing TKGI and Date or Time, or as a text
                            // field holding a byte array named abyByte.
                            string szFieldName = k.Name;

                            string szFieldType = field.FieldType.Name;
                            bool blnDateTime = false;
                            if (szFieldType.Contains("TKGI"))
                            {
                                if (szFieldType.Contains("Date") || szFieldType.Contains("Time"))
                                {
                                    // Expects "yyyy/M/d H:m:s" with an optional ".fff". For
                                    // example, "2024/05/09 14:30:07.045" writes year 2024 as 07
                                    // E8, then 05, 09, 14, 30, 07 as single bytes, then 45 as a
                                    // two-byte value. A missing space or missing part throws
                                    // IndexOutOfRangeException.
                                    if (szFieldType.Equals("TKGIDateTime"))
                                    {
                                        string strValue = dtBody1[strLabelName].ToString();
                                        string[] strDateTime = strValue.Split(' ');
                                        string strDate = strDateTime[0];
                                        string strTime = strDateTime[1];
                                        Int16 nYear = Convert.ToInt16(strDate.Split('/')[0]);
                                        bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(nYear));
                                        memData.Write(bData, 0, bData.Length);

                                        byte bytA = Convert.ToByte(strDate.Split('/')[1]);
                                        memData.WriteByte(bytA);

                                        bytA = Convert.ToByte(strDate.Split('/')[2]);
                                        memData.WriteByte(bytA);

                                        string strHMS = strTime;
                                        string strMSec = "0";
                                        if (strTime.Split('.').Length > 1)
                                        {
                                            strHMS = strTime.Split('.')[0];
                                            strMSec = strTime.Split('.')[1];
                                        }
                                        bytA = Convert.ToByte(strHMS.Split(':')[0]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[1]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[2]);
                                        memData.WriteByte(bytA);

                                        // Milliseconds are written in host byte order, unlike the
                                        // year, and MemoryToJsonData reads them back without a
                                        // swap as well. "045" parses to 45.
                                        Int16 nMSec = Convert.ToInt16(strMSec);
                                        bData = System.BitConverter.GetBytes(nMSec);
                                        memData.Write(bData, 0, bData.Length);


                                    }
                                    else if (szFieldType.Equals("TKGIDate"))
                                    {
                                        // Date only: "2024/05/09" writes 07 E8 05 09, four bytes
                                        // in all.
                                        string strValue = dtBody1[strLabelName].ToString();

                                        Int16 nYear = Convert.ToInt16(strValue.Split('/')[0]);
                                        bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(nYear));
                                        memData.Write(bData, 0, bData.Length);

                                        byte bytA = Convert.ToByte(strValue.Split('/')[1]);
                                        memData.WriteByte(bytA);

                                        bytA = Convert.ToByte(strValue.Split('/')[2]);
                                        memData.WriteByte(bytA);
                                    }
                                    else if (szFieldType.Equals("TKGITime"))
                                    {
                                        // Time with optional milliseconds. "14:30:07" writes 14,
                                        // 30, 07 and a zero millisecond value, while "14:30:07.5"
                                        // gives 5 milliseconds, not 500.
                                        string szValue = dtBody1[strLabelName].ToString();
                                        string strHMS = szValue;
                                        string strMSec = "0";
                                        if (dtBody1[strLabelName].ToString().Split('.').Length > 1)
                                        {
                                            strHMS = dtBody1[strLabelName].ToString().Split('.')[0];
                                            strMSec = dtBody1[strLabelName].ToString().Split('.')[1];
                                        }
                                        byte bytA = Convert.ToByte(strHMS.Split(':')[0]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[1]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[2]);
                                        memData.WriteByte(bytA);

                                        Int16 nMSec = Convert.ToInt16(strMSec);
                                        bData = System.BitConverter.GetBytes(nMSec);
                                        memData.Write(bData, 0, bData.Length);

                                    }
                                    else
                                    if (szFieldType.Equals("TKGIShortTime"))
                                    {
                                        // Short time is three bytes with no milliseconds. A
                                        // trailing ".fff" leaves the seconds part as "07.5", which
                                        // fails to parse.
                                        string szValue = dtBody1[strLabelName].ToString();
                                        string strHMS = szValue;
                                        byte bytA = Convert.ToByte(strHMS.Split(':')[0]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[1]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[2]);
                                        memData.WriteByte(bytA);
                                    }
                                    else
                                    if (szFieldType.Equals("TKGIShortDateTime"))
                                    {
                                        // Short date-time is the date as for TKGIDate followed by
                                        // three time bytes, seven bytes in all. No millisecond
                                        // part is accepted.
                                        string strValue = dtBody1[strLabelName].ToString();
                                        string[] strDateTime = strValue.Split(' ');
                                        string strDate = strDateTime[0];
                                        string strTime = strDateTime[1];
                                        Int16 nYear = Convert.ToInt16(strDate.Split('/')[0]);
                                        bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(nYear));
                                        memData.Write(bData, 0, bData.Length);

                                        byte bytA = Convert.ToByte(strDate.Split('/')[1]);
                                        memData.WriteByte(bytA);

                                        bytA = Convert.ToByte(strDate.Split('/')[2]);
                                        memData.WriteByte(bytA);

                                        bytA = Convert.ToByte(strTime.Split(':')[0]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strTime.Split(':')[1]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strTime.Split(':')[2]);
                                        memData.WriteByte(bytA);
                                    }
                                    // Set for every TKGI type name containing Date or Time. This
                                    // includes names that match none of the five above, which
                                    // therefore write no bytes at all.
                                    blnDateTime = true;
                                }
                            }
                            // Text field: the member's struct must expose a public byte[] field
                            // named abyByte, whose length is the field's fixed size. Without it
                            // the lookup returns null and the call throws.
                            if (!blnDateTime)
                            {
                                var fieldValue = objRP1.GetType().GetField(szFieldName);
                                var objData = fieldValue.GetValue(objRP1);
                                // abyAdd is the array inside the instance itself, so the text
                                // copied into it below stays in the struct afterwards.
                                byte[] abyAdd = (byte[])fieldValue.GetValue(objRP1).GetType().GetField("abyByte").GetValue(objData);
                                Byte[] byA;
                                string outValue = dtBody1[strLabelName].ToString();

                                // A TextEncoding attribute whose ToString is exactly "UTF16"
                                // selects UTF-16 little-endian; every other case uses UTF-8.
                                if (attributes.Length > 0 && intTextEncodingIdx > -1 && attributes[intTextEncodingIdx].ToString() == "UTF16")
                                {
                                    byA = Encoding.Unicode.GetBytes(outValue);
                                }
                                else
                                {
                                    byA = Encoding.UTF8.GetBytes(outValue);
                                }
                                // Text that fits is copied to the start and the remaining bytes
                                // stay as they were, which is zero after the zeroed unmarshal. So
                                // "AB" in a 6-byte field writes 41 42 00 00 00 00. Longer text is
                                // not copied, and the field's current bytes are written instead.
                                if (byA.Length <= abyAdd.Length)
                                {
                                    byA.CopyTo(abyAdd, 0);
                                }
                                // The full fixed width is written whatever the text length.
                                memData.Write(abyAdd, 0, abyAdd.Length);



                            }
                        }
                    }
                    // Runs for any member with a DynamicField attribute, after that member's own
                    // bytes. The text therefore sits between this member and the next one in the
                    // stream.
                    if (intDynamicFieldIdx > -1)
                    {
                        // The length of the variable-length text is this member's own JSON value,
                        // which the numeric branch just wrote as an Int16, Int32 or Int64. The
                        // DynamicField member must therefore be one of those integer fields.
                        Int32 intDynamicLen = Convert.ToInt32(dtBody1[k.Name].ToString());
                        byte[] abyDynamicAdd = new byte[intDynamicLen];

                        // The attribute's ToString names the key holding the text, looked up in
                        // the same dictionary as the fields.
                        string outValue = dtBody1[attributes[intDynamicFieldIdx].ToString()].ToString();
                        if (attributes.Length > 0 && intTextEncodingIdx > -1 && attributes[intTextEncodingIdx].ToString() == "UTF16")
                        {
                            abyDynamicAdd = Encoding.Unicode.GetBytes(outValue);
                        }
                        else
                        {
                            abyDynamicAdd = Encoding.UTF8.GetBytes(outValue);
                        }
                        // The bytes written are the whole encoded text; for example, "abc" adds 3
                        // bytes in UTF-8 or 6 in UTF-16.
                        memData.Write(abyDynamicAdd, 0, abyDynamicAdd.Length);
                    }


                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return "";
        }


        /// <summary>
        /// Encodes like the other overload, with two changes used by GetJsonResult. A field named
        /// exactly uintCount is not written in its place. When a child name is given, the number of
        /// rows under that key is appended after all fields as a big-endian Int32. The rows
        /// themselves are written by the caller.
        /// </summary>
        private string JsonToMemoryData(Object objRP1, string strAChildStructName, Dictionary<string, Object> aryAJsStruct, ref MemoryStream memData)
        {
            try
            {
                Dictionary<string, Object> dtBody1 = aryAJsStruct;

                foreach (System.Reflection.MemberInfo k in objRP1.GetType().GetMembers())
                {
                    object[] attributes = k.GetCustomAttributes(true);
                    int intTextEncodingIdx = -1;
                    int intDynamicFieldIdx = -1;

                    for (int i = 0; i < attributes.Length; i++)
                    {
                        if (attributes[i].GetType().Name == "TextEncoding")
                        {
                            intTextEncodingIdx = i;
                        }
                        if (attributes[i].GetType().Name == "DynamicField")
                        {
                            intDynamicFieldIdx = i;
                        }
                    }
                    string str = k.Name;

                    var field = objRP1.GetType().GetField(str);
                    if (field == null)
                        continue;

                    byte[] bData = new byte[0];

                    if (field.FieldType.BaseType == typeof(System.ValueType)) //如果不是值類型則略過
                    {
                        string strLabelName = k.Name;

                        if (field.FieldType == typeof(char))
                        {
                        }
                        else if (field.FieldType == typeof(byte))
                        {
                            byte bytA = Convert.ToByte((dtBody1[strLabelName].ToString()));
                            memData.WriteByte(bytA);
                        }
                        else if (field.FieldType == typeof(Int16) || field.FieldType == typeof(UInt16))
                        {
                            // Integer encoding is the same as in the other overload; 258 as Int16
                            // becomes 01 02.
                            Int16 cA = Convert.ToInt16((dtBody1[strLabelName].ToString()));
                            bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(cA));
                            memData.Write(bData, 0, bData.Length);

                        }
                        else if (field.FieldType == typeof(Int32) || field.FieldType == typeof(UInt32))
                        {
                            // uintCount writes nothing here; its value is appended at the end from
                            // the row array's length. So its bytes follow every other field
                            // whatever its position in the layout, and are missing entirely when
                            // no child name is given.
                            if (strLabelName != "uintCount")
                            {
                                Int32 iA = Convert.ToInt32((dtBody1[strLabelName].ToString()));
                                bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iA));
                                memData.Write(bData, 0, bData.Length);
                            }

                        }
                        else if (field.FieldType == typeof(Int64) || field.FieldType == typeof(UInt64))
                        {
                            Int64 lA = Convert.ToInt64((dtBody1[strLabelName].ToString()));
                            bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(lA));
                            memData.Write(bData, 0, bData.Length);

                        }
                        else
                        {
                            string szFieldName = k.Name;

                            string szFieldType = field.FieldType.Name;
                            bool blnDateTime = false;
                            if (szFieldType.Contains("TKGI"))
                            {
                                if (szFieldType.Contains("Date") || szFieldType.Contains("Time"))
                                {
                                    // Date and time text is parsed exactly as in the other
                                    // overload; see the worked examples there.
                                    if (szFieldType.Equals("TKGIDateTime"))
                                    {
                                        string strValue = dtBody1[strLabelName].ToString();
                                        string[] strDateTime = strValue.Split(' ');
                                        string strDate = strDateTime[0];
                                        string strTime = strDateTime[1];
                                        Int16 nYear = Convert.ToInt16(strDate.Split('/')[0]);
                                        bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(nYear));
                                        memData.Write(bData, 0, bData.Length);

                                        byte bytA = Convert.ToByte(strDate.Split('/')[1]);
                                        memData.WriteByte(bytA);

                                        bytA = Convert.ToByte(strDate.Split('/')[2]);
                                        memData.WriteByte(bytA);

                                        string strHMS = strTime;
                                        string strMSec = "0";
                                        if (strTime.Split('.').Length > 1)
                                        {
                                            strHMS = strTime.Split('.')[0];
                                            strMSec = strTime.Split('.')[1];
                                        }
                                        bytA = Convert.ToByte(strHMS.Split(':')[0]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[1]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[2]);
                                        memData.WriteByte(bytA);

                                        Int16 nMSec = Convert.ToInt16(strMSec);
                                        bData = System.BitConverter.GetBytes(nMSec);
                                        memData.Write(bData, 0, bData.Length);


                                    }
                                    else if (szFieldType.Equals("TKGIDate"))
                                    {
                                        string strValue = dtBody1[strLabelName].ToString();

                                        Int16 nYear = Convert.ToInt16(strValue.Split('/')[0]);
                                        bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(nYear));
                                        memData.Write(bData, 0, bData.Length);

                                        byte bytA = Convert.ToByte(strValue.Split('/')[1]);
                                        memData.WriteByte(bytA);

                                        bytA = Convert.ToByte(strValue.Split('/')[2]);
                                        memData.WriteByte(bytA);
                                    }
                                    else if (szFieldType.Equals("TKGITime"))
                                    {
                                        string szValue = dtBody1[strLabelName].ToString();
                                        string strHMS = szValue;
                                        string strMSec = "0";
                                        if (dtBody1[strLabelName].ToString().Split('.').Length > 1)
                                        {
                                            strHMS = dtBody1[strLabelName].ToString().Split('.')[0];
                                            strMSec = dtBody1[strLabelName].ToString().Split('.')[1];
                                        }
                                        byte bytA = Convert.ToByte(strHMS.Split(':')[0]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[1]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[2]);
                                        memData.WriteByte(bytA);

                                        Int16 nMSec = Convert.ToInt16(strMSec);
                                        bData = System.BitConverter.GetBytes(nMSec);
                                        memData.Write(bData, 0, bData.Length);

                                    }
                                    else
                                    if (szFieldType.Equals("TKGIShortTime"))
                                    {
                                        string szValue = dtBody1[strLabelName].ToString();
                                        string strHMS = szValue;
                                        byte bytA = Convert.ToByte(strHMS.Split(':')[0]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[1]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strHMS.Split(':')[2]);
                                        memData.WriteByte(bytA);
                                    }
                                    else
                                    if (szFieldType.Equals("TKGIShortDateTime"))
                                    {
                                        string strValue = dtBody1[strLabelName].ToString();
                                        string[] strDateTime = strValue.Split(' ');
                                        string strDate = strDateTime[0];
                                        string strTime = strDateTime[1];
                                        Int16 nYear = Convert.ToInt16(strDate.Split('/')[0]);
                                        bData = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(nYear));
                                        memData.Write(bData, 0, bData.Length);

                                        byte bytA = Convert.ToByte(strDate.Split('/')[1]);
                                        memData.WriteByte(bytA);

                                        bytA = Convert.ToByte(strDate.Split('/')[2]);
                                        memData.WriteByte(bytA);

                                        bytA = Convert.ToByte(strTime.Split(':')[0]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strTime.Split(':')[1]);
                                        memData.WriteByte(bytA);
                                        bytA = Convert.ToByte(strTime.Split(':')[2]);
                                        memData.WriteByte(bytA);
                                    }
                                    // As in the other overload, a TKGI date or time name outside
                                    // the five handled ones writes nothing.
                                    blnDateTime = true;
                                }
                            }
                            if (!blnDateTime)
                            {
                                var fieldValue = objRP1.GetType().GetField(szFieldName);
                                var objData = fieldValue.GetValue(objRP1);
                                byte[] abyAdd = (byte[])fieldValue.GetValue(objRP1).GetType().GetField("abyByte").GetValue(objData);
                                Byte[] byA;
                                string outValue = dtBody1[strLabelName].ToString();

                                if (attributes.Length > 0 && intTextEncodingIdx > -1 && attributes[intTextEncodingIdx].ToString() == "UTF16")
                                {
                                    byA = Encoding.Unicode.GetBytes(outValue);
                                }
                                else
                                {
                                    byA = Encoding.UTF8.GetBytes(outValue);
                                }
                                // Text shorter than the field is zero-padded by the zeroed
                                // unmarshal, and longer text leaves the field's current bytes in
                                // place.
                                if (byA.Length <= abyAdd.Length)
                                {
                                    byA.CopyTo(abyAdd, 0);
                                }
                                memData.Write(abyAdd, 0, abyAdd.Length);



                            }
                        }
                    }
                    if (intDynamicFieldIdx > -1)
                    {
                        // Same rule as the other overload: the byte count is the JSON value this
                        // member just wrote, so the member has to be one of the integer fields.
                        Int32 intDynamicLen = Convert.ToInt32(dtBody1[k.Name].ToString());
                        byte[] abyDynamicAdd = new byte[intDynamicLen];

                        // The text key comes from the attribute's ToString, as in the other
                        // overload.
                        string outValue = dtBody1[attributes[intDynamicFieldIdx].ToString()].ToString();
                        if (attributes.Length > 0 && intTextEncodingIdx > -1 && attributes[intTextEncodingIdx].ToString() == "UTF16")
                        {
                            abyDynamicAdd = Encoding.Unicode.GetBytes(outValue);
                        }
                        else
                        {
                            abyDynamicAdd = Encoding.UTF8.GetBytes(outValue);
                        }
                        memData.Write(abyDynamicAdd, 0, abyDynamicAdd.Length);
                    }
                }
                // With an empty child name no count is written, so a layout with a uintCount field
                // but no ChildStructIn type sends no bytes for it.
                if (strAChildStructName != "")
                {
                    // For example, three rows under "Orders" append 00 00 00 03. A missing key
                    // throws, and a value that is not an array makes rows null, which also throws.
                    Object[] rows = aryAJsStruct[strAChildStructName] as Object[];
                    Int32 intCount = rows.Length;
                    byte[] bCount = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(intCount));
                    memData.Write(bCount, 0, bCount.Length);
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return "";
        }
        /// <summary>
        /// Builds the JSON members of one struct that has already been unmarshalled, as
        /// "name":value pairs without surrounding braces. Integers are swapped from network order,
        /// date and time structs are formatted as text, and text fields are decoded from abyByte. A
        /// DynamicField member makes it read that many extra bytes from memData, which the caller
        /// has positioned just past the fixed struct. The caller wraps the result and joins it with
        /// other parts.
        /// </summary>
        private string MemoryToJsonData(Object objRP1, ref MemoryStream memData)
        {
            string szDispVcl = "";
            string szJson = "";
            try
            {
                StringBuilder strJson = new StringBuilder();

                foreach (System.Reflection.MemberInfo k in objRP1.GetType().GetMembers())
                {
                    object[] attributes = k.GetCustomAttributes(true);
                    int intTextEncodingIdx = -1;
                    int intDynamicFieldIdx = -1;

                    for (int i = 0; i < attributes.Length; i++)
                    {
                        if (attributes[i].GetType().Name == "TextEncoding")
                        {
                            intTextEncodingIdx = i;
                        }
                        if (attributes[i].GetType().Name == "DynamicField")
                        {
                            intDynamicFieldIdx = i;
                        }

                    }

                    string str = k.Name;

                    var field = objRP1.GetType().GetField(str);
                    if (field == null)
                        continue;

                    if (IsLengthField(str))
                    {
                        if (str.Contains("byt"))
                        {
                            Convert.ToUInt32(objRP1.GetType().GetField(str).GetValue(objRP1));
                        }
                        else
                        {
                            IPAddress.NetworkToHostOrder(unchecked((Int32)Convert.ToInt64(objRP1.GetType().GetField(str).GetValue(objRP1))));
                        }

                    }

                    if (field.FieldType.BaseType == typeof(System.ValueType)) //如果不是值類型則略過
                    {

                        // For these four names, compared case-insensitively, the field's bytes are
                        // never decoded into the reply.
                        if (str.ToLower().Equals("arychrpwd")
                            || str.ToLower().Equals("arychrnewpwd")
                            || str.ToLower().Equals("arychrpincode")
                            || str.ToLower().Equals("arychrnewpincode"))
                        {
                            szDispVcl = "".PadRight(szDispVcl.Length, '*');
                        }
                        else
                        {
                            // Each value built below ends with a comma: numbers are bare, text and
                            // dates are quoted.
                            szDispVcl = "";
                            string szLabelName = k.Name;
                            if (field.FieldType == typeof(char))
                            {
                                szDispVcl = "char type";
                            }
                            else if (field.FieldType == typeof(byte)
                                || field.FieldType == typeof(SByte))
                            {
                                // Single bytes need no swap, so a stored 7 prints as 7.
                                byte bytA = Convert.ToByte(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());
                                szDispVcl = bytA.ToString() + ",";
                            }
                            else if (field.FieldType == typeof(Int16))
                            {
                                Int16 uA = Convert.ToInt16(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());

                                // For example, wire bytes 01 02 read on a little-endian host give
                                // 513, and NetworkToHostOrder turns that back into 258.
                                szDispVcl = IPAddress.NetworkToHostOrder(uA).ToString() + ",";
                            }
                            else if (field.FieldType == typeof(UInt16))
                            {

                                UInt16 uA = Convert.ToUInt16(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());
                                szDispVcl = IPAddress.NetworkToHostOrder((Int16)uA).ToString() + ",";

                            }
                            else if (field.FieldType == typeof(Int32))
                            {
                                int iA = Convert.ToInt32(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());
                                // The same swap for 32 bits: 00 00 01 02 on the wire prints as
                                // 258.
                                szDispVcl = IPAddress.NetworkToHostOrder(iA).ToString() + ",";
                            }
                            else if (field.FieldType == typeof(UInt32))
                            {
                                UInt32 iA = Convert.ToUInt32(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());
                                szDispVcl = IPAddress.NetworkToHostOrder((Int32)iA).ToString() + ",";
                            }
                            else if (field.FieldType == typeof(Int64))
                            {
                                // Eight-byte values are swapped the same way, so 00 00 00 00 00 00
                                // 01 02 prints as 258.
                                Int64 iA = Convert.ToInt64(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());

                                szDispVcl = IPAddress.NetworkToHostOrder(iA).ToString() + ",";
                            }
                            else if (field.FieldType == typeof(UInt64))
                            {
                                UInt64 uA = Convert.ToUInt64(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());
                                szDispVcl = IPAddress.NetworkToHostOrder((Int64)uA).ToString() + ",";

                            }
                            else
                            {
                                // The remaining value types are date and time structs chosen by
                                // type name, or text fields with an abyByte array, as in
                                // JsonToMemoryData.
                                string szFieldName = k.Name;

                                string szFieldType = field.FieldType.Name;
                                bool blnDateTime = false;
                                if (szFieldType.Contains("TKGI"))
                                {
                                    if (szFieldType.Contains("Date") || szFieldType.Contains("Time"))
                                    {
                                        if (szFieldType.Equals("TKGIDateTime"))
                                        {
                                            szDispVcl = "";

                                            // TKGIDateTime holds an sttDate and an sttTime struct.
                                            // The year is swapped from network order: 2024 arrives
                                            // as 07 E8, reads as 59399 on a little-endian host,
                                            // and the Int16 swap gives 2024 again.
                                            var fieldInfo = objRP1.GetType().GetField(szFieldName).GetValue(objRP1).GetType().GetField("sttDate");
                                            var objData = fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1));
                                            UInt16 ushiYear = Convert.ToUInt16(fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ushiYear").GetValue(objData));
                                            szDispVcl = IPAddress.NetworkToHostOrder((Int16)ushiYear).ToString().PadLeft(4, '0') + "/"
                                                + fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytMon").GetValue(objData).ToString().PadLeft(2, '0') + "/"
                                                + fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytDay").GetValue(objData).ToString().PadLeft(2, '0');
                                            var timeInfo = objRP1.GetType().GetField(szFieldName).GetValue(objRP1).GetType().GetField("sttTime");
                                            var timeData = timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1));
                                            UInt16 ushiMSec = Convert.ToUInt16(timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ushiMSec").GetValue(timeData));
                                            // Produces text such as "2024/05/09 14:30:07.045".
                                            // Hour and minute are printed without padding, seconds
                                            // to two digits, and milliseconds to three digits
                                            // without a byte swap.
                                            szDispVcl = szDispVcl + " " + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytHour").GetValue(timeData) + ":"
                                            + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytMin").GetValue(timeData) + ":"
                                            + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytSec").GetValue(timeData).ToString().PadLeft(2, '0') + "."
                                            + ushiMSec.ToString().PadLeft(3, '0');

                                        }
                                        else if (szFieldType.Equals("TKGITime"))
                                        {
                                            // TKGITime prints hh:mm:ss.fff with every part padded,
                                            // e.g. 09:05:07.045.
                                            var fieldInfo = objRP1.GetType().GetField(szFieldName);
                                            var objData = fieldInfo.GetValue(objRP1);
                                            UInt16 ushiMSec = Convert.ToUInt16(fieldInfo.GetValue(objRP1).GetType().GetField("ushiMSec").GetValue(objData));
                                            szDispVcl = fieldInfo.GetValue(objRP1).GetType().GetField("ubytHour").GetValue(objData).ToString().PadLeft(2, '0') + ":"
                                            + fieldInfo.GetValue(objRP1).GetType().GetField("ubytMin").GetValue(objData).ToString().PadLeft(2, '0') + ":"
                                            + fieldInfo.GetValue(objRP1).GetType().GetField("ubytSec").GetValue(objData).ToString().PadLeft(2, '0') + "."
                                            + ushiMSec.ToString().PadLeft(3, '0');
                                        }
                                        else if (szFieldType.Equals("TKGIDate"))
                                        {
                                            // TKGIDate prints yyyy/MM/dd, e.g. 2024/05/09.
                                            var fieldInfo = objRP1.GetType().GetField(szFieldName);
                                            var objData = fieldInfo.GetValue(objRP1);

                                            UInt16 ushiYear = Convert.ToUInt16(fieldInfo.GetValue(objRP1).GetType().GetField("ushiYear").GetValue(objData));
                                            szDispVcl = IPAddress.NetworkToHostOrder((Int16)ushiYear).ToString().PadLeft(4, '0') + "/"
                                                + fieldInfo.GetValue(objRP1).GetType().GetField("ubytMon").GetValue(objData).ToString().PadLeft(2, '0') + "/"
                                                + fieldInfo.GetValue(objRP1).GetType().GetField("ubytDay").GetValue(objData).ToString().PadLeft(2, '0');

                                        }
                                        else
                                        if (szFieldType.Equals("TKGIShortTime"))
                                        {
                                            // TKGIShortTime prints hh:mm:ss with two digits each,
                                            // e.g. 14:30:07.
                                            var fieldInfo = objRP1.GetType().GetField(szFieldName);
                                            var objData = fieldInfo.GetValue(objRP1);

                                            szDispVcl = fieldInfo.GetValue(objRP1).GetType().GetField("ubytHour").GetValue(objData).ToString().PadLeft(2, '0') + ":"
                                                + fieldInfo.GetValue(objRP1).GetType().GetField("ubytMin").GetValue(objData).ToString().PadLeft(2, '0') + ":"
                                                + fieldInfo.GetValue(objRP1).GetType().GetField("ubytSec").GetValue(objData).ToString().PadLeft(2, '0');

                                        }
                                        else
                                        if (szFieldType.Equals("TKGIShortDateTime"))
                                        {

                                            szDispVcl = "";

                                            // TKGIShortDateTime reads sttDate and sttShortTime.
                                            // Month and day are not padded here, so the same date
                                            // prints as 2024/5/9 14:30:07.
                                            var fieldInfo = objRP1.GetType().GetField(szFieldName).GetValue(objRP1).GetType().GetField("sttDate");
                                            var objData = fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1));
                                            UInt16 ushiYear = Convert.ToUInt16(fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ushiYear").GetValue(objData));
                                            szDispVcl = IPAddress.NetworkToHostOrder((Int16)ushiYear).ToString().PadLeft(4, '0') + "/"
                                                + fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytMon").GetValue(objData) + "/"
                                                + fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytDay").GetValue(objData);

                                            var timeInfo = objRP1.GetType().GetField(szFieldName).GetValue(objRP1).GetType().GetField("sttShortTime");
                                            var timeData = timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1));

                                            szDispVcl = szDispVcl + " " + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytHour").GetValue(timeData).ToString().PadLeft(2, '0') + ":"
                                            + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytMin").GetValue(timeData).ToString().PadLeft(2, '0') + ":"
                                            + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytSec").GetValue(timeData).ToString().PadLeft(2, '0');
                                        }
                                        // Quotes the date text. A TKGI type with Date or Time in
                                        // its name but none of these five names prints as an empty
                                        // string.
                                        szDispVcl = "\"" + szDispVcl + "\",";
                                        blnDateTime = true;
                                    }
                                }
                                if (!blnDateTime)
                                {
                                    var fieldValue = objRP1.GetType().GetField(szFieldName);
                                    var objData1 = fieldValue.GetValue(objRP1);
                                    byte[] abyAdd = (byte[])fieldValue.GetValue(objRP1).GetType().GetField("abyByte").GetValue(objData1);
                                    // UTF-16 text is decoded from the raw abyByte bytes with NULs
                                    // dropped, so "AB" stored as 41 00 42 00 00 00 prints as "AB".
                                    if (attributes.Length > 0 && intTextEncodingIdx > -1 && attributes[intTextEncodingIdx].ToString() == "UTF16")
                                    {
                                        szDispVcl = Encoding.Unicode.GetString((byte[])fieldValue.GetValue(objRP1).GetType().GetField("abyByte").GetValue(objData1)).Replace("\0", "");
                                    }
                                    else
                                    {
                                        // Non-UTF16 text relies on the field struct's ToString()
                                        // to give its text. Embedded NULs are removed; quotes and
                                        // backslashes are escaped below.
                                        szDispVcl = objRP1.GetType().GetField(szFieldName).GetValue(objRP1).ToString().Replace("\0", "");
                                    }
                                    szDispVcl = "\"" + szDispVcl.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",";
                                }
                            }
                            // The key is the member's own name.
                            strJson.Append("\"" + str + "\":")
                            .Append(szDispVcl);
                            if (intDynamicFieldIdx > -1)
                            {
                                // The dynamic length is the number just printed for this member,
                                // with its comma removed: "12," reads 12 bytes from memData. The
                                // member must therefore be an integer, since quoted text would
                                // fail to parse.
                                byte[] abyDynamic = new byte[System.Convert.ToInt32(szDispVcl.Replace(",", ""))];
                                memData.Read(abyDynamic, 0, abyDynamic.Length);

                                string outValue = "";
                                if (attributes.Length > 0 && intTextEncodingIdx > -1 && attributes[intTextEncodingIdx].ToString() == "UTF16")
                                {
                                    outValue = Encoding.Unicode.GetString(abyDynamic).Replace("\0", "").Trim();
                                }
                                else
                                {
                                    outValue = Encoding.UTF8.GetString(abyDynamic).Replace("\0", "").Trim();
                                }
                                // Adds the text under the attribute's name after the member
                                // itself, with NULs removed and surrounding whitespace trimmed.
                                strJson.Append("\"" + attributes[intDynamicFieldIdx].ToString() + "\":")
                                .Append("\"" + outValue.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",");
                            }
                        }
                    }

                }

                szJson = strJson.ToString();
                // Removes the comma left by the last field, a dynamic text value included.
                if (strJson.ToString() != "" && strJson.ToString().EndsWith(","))
                {
                    szJson = strJson.ToString().Substring(0, strJson.ToString().Length - 1);
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return szJson;
        }

        /// <summary>
        /// Decodes like the other overload, except that a field named exactly uintCount is neither
        /// decoded nor written. In GetJsonResult replies the row count therefore shows only as the
        /// length of the child array.
        /// </summary>
        private string MemoryToJsonData(Object objRP1, string strAChildStructName, ref MemoryStream memData)
        {
            string szDispVcl = "";
            string szJson = "";
            try
            {
                StringBuilder strJson = new StringBuilder();

                foreach (System.Reflection.MemberInfo k in objRP1.GetType().GetMembers())
                {
                    object[] attributes = k.GetCustomAttributes(true);
                    int intTextEncodingIdx = -1;
                    int intDynamicFieldIdx = -1;

                    for (int i = 0; i < attributes.Length; i++)
                    {
                        if (attributes[i].GetType().Name == "TextEncoding")
                        {
                            intTextEncodingIdx = i;
                        }
                        if (attributes[i].GetType().Name == "DynamicField")
                        {
                            intDynamicFieldIdx = i;
                        }

                    }

                    string str = k.Name;

                    var field = objRP1.GetType().GetField(str);
                    if (field == null)
                        continue;

                    if (IsLengthField(str))
                    {
                        if (str.Contains("byt"))
                        {
                            Convert.ToUInt32(objRP1.GetType().GetField(str).GetValue(objRP1));
                        }
                        else
                        {
                            IPAddress.NetworkToHostOrder(unchecked((Int32)Convert.ToInt64(objRP1.GetType().GetField(str).GetValue(objRP1))));
                        }

                    }

                    if (field.FieldType.BaseType == typeof(System.ValueType)) //如果不是值類型則略過
                    {

                        if (str.ToLower().Equals("arychrpwd")
                            || str.ToLower().Equals("arychrnewpwd")
                            || str.ToLower().Equals("arychrpincode")
                            || str.ToLower().Equals("arychrnewpincode"))
                        {
                            szDispVcl = "".PadRight(szDispVcl.Length, '*');
                        }
                        else
                        {
                            szDispVcl = "";
                            string szLabelName = k.Name;
                            if (field.FieldType == typeof(char))
                            {
                                szDispVcl = "char type";
                            }
                            else if (field.FieldType == typeof(byte)
                                || field.FieldType == typeof(SByte))
                            {
                                byte bytA = Convert.ToByte(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());
                                szDispVcl = bytA.ToString() + ",";
                            }
                            else if (field.FieldType == typeof(Int16))
                            {
                                Int16 uA = Convert.ToInt16(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());

                                szDispVcl = IPAddress.NetworkToHostOrder(uA).ToString() + ",";
                            }
                            else if (field.FieldType == typeof(UInt16))
                            {

                                UInt16 uA = Convert.ToUInt16(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());
                                szDispVcl = IPAddress.NetworkToHostOrder((Int16)uA).ToString() + ",";

                            }
                            else if (field.FieldType == typeof(Int32))
                            {
                                int iA = Convert.ToInt32(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());
                                szDispVcl = IPAddress.NetworkToHostOrder(iA).ToString() + ",";
                            }
                            else if (field.FieldType == typeof(UInt32))
                            {
                                // For uintCount the value stays empty here, and the check before
                                // appending keeps the key out of the output as well.
                                if (szLabelName != "uintCount")
                                {
                                    UInt32 iA = Convert.ToUInt32(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());
                                    szDispVcl = IPAddress.NetworkToHostOrder((Int32)iA).ToString() + ",";
                                }
                            }
                            else if (field.FieldType == typeof(Int64))
                            {
                                Int64 iA = Convert.ToInt64(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());

                                szDispVcl = IPAddress.NetworkToHostOrder(iA).ToString() + ",";
                            }
                            else if (field.FieldType == typeof(UInt64))
                            {
                                UInt64 uA = Convert.ToUInt64(objRP1.GetType().GetField(szLabelName).GetValue(objRP1).ToString());
                                szDispVcl = IPAddress.NetworkToHostOrder((Int64)uA).ToString() + ",";

                            }
                            else
                            {
                                string szFieldName = k.Name;

                                string szFieldType = field.FieldType.Name;
                                bool blnDateTime = false;
                                if (szFieldType.Contains("TKGI"))
                                {
                                    if (szFieldType.Contains("Date") || szFieldType.Contains("Time"))
                                    {
                                        if (szFieldType.Equals("TKGIDateTime"))
                                        {
                                            szDispVcl = "";

                                            var fieldInfo = objRP1.GetType().GetField(szFieldName).GetValue(objRP1).GetType().GetField("sttDate");
                                            var objData = fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1));
                                            UInt16 ushiYear = Convert.ToUInt16(fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ushiYear").GetValue(objData));
                                            szDispVcl = IPAddress.NetworkToHostOrder((Int16)ushiYear).ToString().PadLeft(4, '0') + "/"
                                                + fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytMon").GetValue(objData).ToString().PadLeft(2, '0') + "/"
                                                + fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytDay").GetValue(objData).ToString().PadLeft(2, '0');
                                            var timeInfo = objRP1.GetType().GetField(szFieldName).GetValue(objRP1).GetType().GetField("sttTime");
                                            var timeData = timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1));
                                            UInt16 ushiMSec = Convert.ToUInt16(timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ushiMSec").GetValue(timeData));
                                            szDispVcl = szDispVcl + " " + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytHour").GetValue(timeData) + ":"
                                            + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytMin").GetValue(timeData) + ":"
                                            + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytSec").GetValue(timeData).ToString().PadLeft(2, '0') + "."
                                            + ushiMSec.ToString().PadLeft(3, '0');

                                        }
                                        else if (szFieldType.Equals("TKGITime"))
                                        {
                                            var fieldInfo = objRP1.GetType().GetField(szFieldName);
                                            var objData = fieldInfo.GetValue(objRP1);
                                            UInt16 ushiMSec = Convert.ToUInt16(fieldInfo.GetValue(objRP1).GetType().GetField("ushiMSec").GetValue(objData));
                                            szDispVcl = fieldInfo.GetValue(objRP1).GetType().GetField("ubytHour").GetValue(objData).ToString().PadLeft(2, '0') + ":"
                                            + fieldInfo.GetValue(objRP1).GetType().GetField("ubytMin").GetValue(objData).ToString().PadLeft(2, '0') + ":"
                                            + fieldInfo.GetValue(objRP1).GetType().GetField("ubytSec").GetValue(objData).ToString().PadLeft(2, '0') + "."
                                            + ushiMSec.ToString().PadLeft(3, '0');
                                        }
                                        else if (szFieldType.Equals("TKGIDate"))
                                        {
                                            var fieldInfo = objRP1.GetType().GetField(szFieldName);
                                            var objData = fieldInfo.GetValue(objRP1);

                                            UInt16 ushiYear = Convert.ToUInt16(fieldInfo.GetValue(objRP1).GetType().GetField("ushiYear").GetValue(objData));
                                            szDispVcl = IPAddress.NetworkToHostOrder((Int16)ushiYear).ToString().PadLeft(4, '0') + "/"
                                                + fieldInfo.GetValue(objRP1).GetType().GetField("ubytMon").GetValue(objData).ToString().PadLeft(2, '0') + "/"
                                                + fieldInfo.GetValue(objRP1).GetType().GetField("ubytDay").GetValue(objData).ToString().PadLeft(2, '0');

                                        }
                                        else
                                        if (szFieldType.Equals("TKGIShortTime"))
                                        {
                                            var fieldInfo = objRP1.GetType().GetField(szFieldName);
                                            var objData = fieldInfo.GetValue(objRP1);

                                            szDispVcl = fieldInfo.GetValue(objRP1).GetType().GetField("ubytHour").GetValue(objData).ToString().PadLeft(2, '0') + ":"
                                                + fieldInfo.GetValue(objRP1).GetType().GetField("ubytMin").GetValue(objData).ToString().PadLeft(2, '0') + ":"
                                                + fieldInfo.GetValue(objRP1).GetType().GetField("ubytSec").GetValue(objData).ToString().PadLeft(2, '0');

                                        }
                                        else
                                        if (szFieldType.Equals("TKGIShortDateTime"))
                                        {

                                            szDispVcl = "";

                                            var fieldInfo = objRP1.GetType().GetField(szFieldName).GetValue(objRP1).GetType().GetField("sttDate");
                                            var objData = fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1));
                                            UInt16 ushiYear = Convert.ToUInt16(fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ushiYear").GetValue(objData));
                                            szDispVcl = IPAddress.NetworkToHostOrder((Int16)ushiYear).ToString().PadLeft(4, '0') + "/"
                                                + fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytMon").GetValue(objData) + "/"
                                                + fieldInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytDay").GetValue(objData);

                                            var timeInfo = objRP1.GetType().GetField(szFieldName).GetValue(objRP1).GetType().GetField("sttShortTime");
                                            var timeData = timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1));

                                            szDispVcl = szDispVcl + " " + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytHour").GetValue(timeData).ToString().PadLeft(2, '0') + ":"
                                            + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytMin").GetValue(timeData).ToString().PadLeft(2, '0') + ":"
                                            + timeInfo.GetValue(objRP1.GetType().GetField(szFieldName).GetValue(objRP1)).GetType().GetField("ubytSec").GetValue(timeData).ToString().PadLeft(2, '0');
                                        }
                                        szDispVcl = "\"" + szDispVcl + "\",";
                                        blnDateTime = true;
                                    }
                                }
                                if (!blnDateTime)
                                {
                                    var fieldValue = objRP1.GetType().GetField(szFieldName);
                                    var objData1 = fieldValue.GetValue(objRP1);
                                    byte[] abyAdd = (byte[])fieldValue.GetValue(objRP1).GetType().GetField("abyByte").GetValue(objData1);
                                    if (attributes.Length > 0 && intTextEncodingIdx > -1 && attributes[intTextEncodingIdx].ToString() == "UTF16")
                                    {
                                        szDispVcl = Encoding.Unicode.GetString((byte[])fieldValue.GetValue(objRP1).GetType().GetField("abyByte").GetValue(objData1)).Replace("\0", "");
                                    }
                                    else
                                    {
                                        szDispVcl = objRP1.GetType().GetField(szFieldName).GetValue(objRP1).ToString().Replace("\0", "");
                                    }
                                    szDispVcl = "\"" + szDispVcl.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",";
                                }
                            }
                            // Only the exact name uintCount is dropped; a field named intCount,
                            // for example, still appears.
                            if (str != "uintCount")
                            {
                                strJson.Append("\"" + str + "\":")
                                .Append(szDispVcl);
                            }
                            // Dynamic text is read and printed exactly as in the other overload,
                            // from the stream position just past the fixed struct.
                            if (intDynamicFieldIdx > -1)
                            {
                                byte[] abyDynamic = new byte[System.Convert.ToInt32(szDispVcl.Replace(",", ""))];
                                memData.Read(abyDynamic, 0, abyDynamic.Length);

                                string outValue = "";
                                if (attributes.Length > 0 && intTextEncodingIdx > -1 && attributes[intTextEncodingIdx].ToString() == "UTF16")
                                {
                                    outValue = Encoding.Unicode.GetString(abyDynamic).Replace("\0", "").Trim();
                                }
                                else
                                {
                                    outValue = Encoding.UTF8.GetString(abyDynamic).Replace("\0", "").Trim();
                                }
                                strJson.Append("\"" + attributes[intDynamicFieldIdx].ToString() + "\":")
                                .Append("\"" + outValue.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",");
                            }
                        }
                    }

                }

                szJson = strJson.ToString();
                // The comma left by the last field is removed, as in the other overload.
                if (strJson.ToString() != "" && strJson.ToString().EndsWith(","))
                {
                    szJson = strJson.ToString().Substring(0, strJson.ToString().Length - 1);
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return szJson;
        }

        /// <summary>
        /// Marks fields whose value is a row count. The match is by substring, so uintCount and
        /// intCount_Sum both match through "intCount", as would a name like intCountTotal. Callers
        /// read count names containing "byt" without a byte swap and all others as 32-bit
        /// big-endian.
        /// </summary>
        private bool IsLengthField(string strRFieldName)
        {
            return strRFieldName.Contains("intCount")
                || strRFieldName.Contains("intGrandCount")
                || strRFieldName.Contains("intSubCount")
                || strRFieldName.Contains("ubytRestCount")
                || strRFieldName.Contains("intDataCount")
                || strRFieldName.Contains("intTickDataCount")
                || strRFieldName.Contains("intKLineCount")
                || strRFieldName.Contains("intCount_BigLot")
                || strRFieldName.Contains("intCount_Sum")
                || strRFieldName.Contains("intDateCount")
                || strRFieldName.Contains("intStopCount")
                || strRFieldName.Contains("intSearchCount")
                || strRFieldName.Contains("intKindCount")
                || strRFieldName.Contains("intSymbolCount")
                || strRFieldName.Contains("intAttachCount")
                || strRFieldName.Contains("uintTradeDayCount")
                || strRFieldName.Contains("uintKLineCount");
        }
    }
}
