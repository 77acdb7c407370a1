using System;

namespace NetCommonLib
{
    /// <summary>
    /// Hands reported exceptions to the server while the network is up. Initialize installs the
    /// handler that sends them and marks the network up; ReportNetworkException marks it down.
    /// </summary>
    public class ExceptionHandlingClient
    {
        private static readonly ExceptionHandlingClient sThis = new ExceptionHandlingClient();

        [ThreadStatic]
        private static bool sSending;

        private Func<ExceptionData, long> mHandler;
        private volatile bool mConnected;

        public static ExceptionHandlingClient sGet()
        {
            return sThis;
        }

        public void Initialize(Func<ExceptionData, long> aHandler)
        {
            mHandler = aHandler;
            mConnected = true;
        }

        public void ReportNetworkException()
        {
            mConnected = false;
        }

        public bool IsConnected()
        {
            return mConnected;
        }

        /// <summary>
        /// Sends the exception through the handler when connected. A failure while sending is not
        /// sent again (it would recur), and a failed send (-1) marks the network down.
        /// </summary>
        public void ReportException(Exception aException)
        {
            Func<ExceptionData, long> handler = mHandler;
            if (!mConnected || handler == null || sSending)
                return;
            sSending = true;
            try
            {
                if (handler(new ExceptionData(aException)) == -1)
                    ReportNetworkException();
            }
            finally
            {
                sSending = false;
            }
        }
    }
}
