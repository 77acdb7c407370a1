using System;

namespace NetCommonLib
{
    /// <summary>
    /// An exception as it is sent to the server: where and when it happened, its type, message
    /// and stack trace.
    /// </summary>
    [Serializable]
    public class ExceptionData
    {
        public string mMachineName;
        public DateTime mTime;
        public string mType;
        public string mMessage;
        public string mStackTrace;

        public ExceptionData()
        {
        }

        public ExceptionData(Exception aException)
        {
            mMachineName = Environment.MachineName;
            mTime = DateTime.UtcNow;
            mType = aException.GetType().FullName;
            mMessage = aException.Message;
            mStackTrace = aException.StackTrace;
        }
    }
}
