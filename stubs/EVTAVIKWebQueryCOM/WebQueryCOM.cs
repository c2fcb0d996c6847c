// Stand-in for EVTAVIKWebQueryCOM.WebQueryCOM, the maker's client for the back-end server behind the
// shared memory named by MainSMName (Global\OTS_RQRP). That server is not rebuilt here: this class is
// an echo back end that answers every request with the request's own body as ReplyData and ResultNo 0.
// It holds only the members that OTSWebQueryCOM calls.
using System;

namespace EVTAVIKWebQueryCOM
{
    public class WebQueryCOM : IDisposable
    {
        public int Timeout { get; set; }
        public string MainSMName { get; set; }
        public int ResultNo { get; private set; }
        public byte[] ReplyData { get; private set; }

        public bool WriteVariantWaitFor(int intVersion, string strSessionID, string strClientIP, string strChannel,
            uint uintFunID, uint uintJobID, byte bytKind, int intFlag, uint uintReqLen, byte[] abyAccount,
            string strPassword, byte[] abyReqData)
        {
            // The reply is the first uintReqLen bytes of the request body, as the request gave them.
            byte[] abyReply = new byte[uintReqLen];
            Array.Copy(abyReqData, abyReply, abyReply.Length);
            ReplyData = abyReply;
            ResultNo = 0;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
