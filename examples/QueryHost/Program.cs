// Does the COM host's part and no more: creates LanvaRo.OTSWebQueryCOM, reads one JSON request from
// standard input, calls the entry point named by the first argument and prints the reply.
using System;

namespace QueryHost
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0 || (args[0] != "GetJsonResult" && args[0] != "GetWebQueryResult"))
            {
                Console.Error.WriteLine("usage: mono QueryHost.exe GetJsonResult|GetWebQueryResult < request.json");
                return 2;
            }
            LanvaRo.OTSWebQueryCOM objQuery = new LanvaRo.OTSWebQueryCOM();
            string strRequest = Console.In.ReadToEnd();
            if (args[0] == "GetJsonResult")
            {
                Console.WriteLine(objQuery.GetJsonResult(strRequest));
            }
            else
            {
                Console.WriteLine(objQuery.GetWebQueryResult(strRequest));
            }
            return 0;
        }
    }
}
