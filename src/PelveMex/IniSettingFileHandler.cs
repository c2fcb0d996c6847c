/*
 * Reads and writes values in INI-format files through the Windows profile-string functions in
 * kernel32. ReadIniData and WriteIniData act only when the file already exists and swallow any
 * exception. GetKeys returns the key names of one section by splitting the NUL-separated list the
 * API writes into a caller-supplied char buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;                //  StringBuilder指定使用，要增加這行
using System.Runtime.InteropServices;
using System.IO;

namespace PelveMex
{
    /// <summary>
    /// Stateless helper: every member is static and each call passes the file path.
    /// </summary>
    class IniSettingFileHandler
    {
        //  宣告Win32 API函式，利用DllImport，要先增加 using System.Runtime.InteropServices;
         //DllImport 用於kernel32.dll 內的win32 的方法

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern long
            GetPrivateProfileStringW(string strSection
                                , string strKey
                                , string def
                                , [In, Out] char[] retVal
                                , int intSize
                                , string strFilePath);


        //  GetPrivateProfileString，讀INI檔的值
        [DllImport ("kernel32")]                                  //使用DllImport，要先增加 using System.Runtime.InteropServices;
        private static extern long  GetPrivateProfileString(string strSection,
                                                            string strKey,
                                                            string def,
                                                            StringBuilder retVal,
                                                             int intSize,
                                                            string strFilePath);


        /// <summary>
        /// Declared without CharSet, so strings are marshalled as ANSI, as in the
        /// GetPrivateProfileString declaration above.
        /// </summary>
        [DllImport ("kernel32")]
        private static extern long  WritePrivateProfileString(string strSection,
                                                              string strKey,
                                                              string val,
                                                             string strFilePath);


        //  讀取INI檔的內容
        public static string ReadIniData(string Section, string Key, string NoText, string iniFilePath)
        {

            // Stays empty if the file check or the API call throws, because the catch below leaves
            // it unchanged.
            string sIniData = "";

            try
            {
                if (File.Exists(iniFilePath))
                {
                    //  第一個參數是Section區域，第二個參數，為Key名稱
                    //  第三個參數，為若是ini檔沒有KEY值的時候，回傳值為何？
                    //  第四個，readINI 值後，給的是StringBuilder一個指標
                    //  第五個，為讀取檔字串的長度，
                    //  第六個，為INI檔檔名

                    StringBuilder temp = new StringBuilder(2048);
                    // Values longer than the 2048-character buffer are cut off by the API.
                    GetPrivateProfileString(Section, Key, NoText, temp, 2048, iniFilePath);
                    // Turns the escaped text \r\n stored in the file into a real line break, so
                    // "a\r\nb" in the file comes back as two lines.
                    sIniData = temp.ToString().Trim().Replace("\\r\\n", "\r\n");
                }
                else
                {
                    sIniData = string.Empty;
                }
            }
            catch (Exception)
            {
                
            }

            return sIniData;
        }

        //  寫入指定值入INI檔
        public static void WriteIniData(string Section, string Key, string NoText, string iniFilePath)
        {
            try
            {
                // A missing file is never created here; the write is silently skipped.
                if (File.Exists(iniFilePath))
                {
                    // The parameter named NoText is the value written under Key.
                    WritePrivateProfileString(Section, Key, NoText, iniFilePath);
                }
            }
            catch (Exception)
            {
                
            }
        }

        // 讀取Section區域裡某個種類的Key值集合
        public static List<String> GetKeys(string strCategory, string iniFilePath)
        {
            // A space-filled char array, so the API writes the key names into a buffer of ours and
            // not into a string.
            char[] sDKey = new string(' ', 32768).ToCharArray();

            // A null key asks the API for every key name in the section, each ending in NUL,
            // followed by one extra NUL.
            GetPrivateProfileStringW(strCategory, null, null, sDKey, 32768, iniFilePath);

            //轉字串
            string strKeys = new string(sDKey);

            //將取得的key值，轉成List<string>型態

            List<string> lstKeys = new List<string>(strKeys.Split('\0'));

            //移除最後兩個NULL值
            lstKeys.RemoveRange(lstKeys.Count - 2, 2);

            // For keys "a" and "b", the split gives "a", "b", "" and the leftover spaces, and
            // RemoveRange drops the last two.
            return lstKeys;
        }
    }
}
