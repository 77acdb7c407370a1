/*
 * Two WCF data contracts that each carry only a message string, one described as telling a client
 * to retry later. Neither derives from Exception, so both are plain payloads.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;

namespace NetRpcLib.Wcf
{
    /// <summary>
    /// Thrown when control server is busy to let client retry later
    /// </summary>
    [DataContract]
    public class InvalidStateRetryException
    {
        private String mMessage;
        public InvalidStateRetryException(string message)
        {
            mMessage = message;
        }

        /// <summary>
        /// DataContractSerializer needs both get and set on a DataMember property, so the setter
        /// stays even though the constructor fills the field.
        /// </summary>
        [DataMember]
        public string Message
        {
            get { return mMessage; }
            set { mMessage = value; }
        }
    }

    [DataContract]
    public class InvalidStateForgetException
    {
        private String mMessage;
        public InvalidStateForgetException(string message)
        {
            mMessage = message;
        }

        [DataMember]
        public string Message
        {
            get { return mMessage; }
            set { mMessage = value; }
        }
    }
}
