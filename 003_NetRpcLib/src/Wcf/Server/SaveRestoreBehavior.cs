using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Xml;
using System.IO;

/// <summary>
/// This service behavior will get attached to the service via
/// the applyDispatchBehavior method of the interface implementation.
/// Its method(s) will inturn attach instances of SaveRestoreExtension
/// to the dispatchRuntime of the endpoints of the service.
/// </summary>

namespace NetRpcLib.Wcf.Server 
{
    // To identify the operation for which the extension applies, we have to use 
    // a different approach where we look at the method info for the methods on the 
    // service contract implementation.  
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveRestoreAbleAttribute : Attribute, IServiceBehavior
    {
        // function used to satisfy interface contract only.
        public void AddBindingParameters(ServiceDescription description, 
            ServiceHostBase serviceHostBase, 
            System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, 
            BindingParameterCollection parameters)
        {
        }

        // This method is used to attach the message inspector to
        // the dispatchRuntime property of each endpoint. 
        public void ApplyDispatchBehavior(ServiceDescription description, 
            ServiceHostBase serviceHostBase)
        {
            // The map goes from the request body wrapper name to the operation. If two endpoints
            // share a contract, or two operations share a wrapper, only the first one found is
            // kept; later duplicates are skipped, not added.
            Dictionary<XmlQualifiedName, OperationDescription> dispatchDictionary = 
                new Dictionary<XmlQualifiedName, OperationDescription>();

            foreach (ServiceEndpoint ep in serviceHostBase.Description.Endpoints)
            {
                foreach (OperationDescription opDesc in ep.Contract.Operations)
                {
                    // Here we return an object that describes the data inside <soap:Body>
                    // for this operation. This even works with the MessageContracts.
                    XmlQualifiedName bodyName = 
                        new XmlQualifiedName(opDesc.Messages[0].Body.WrapperName, 
                        opDesc.Messages[0].Body.WrapperNamespace);

                    // The check avoids the exception Dictionary.Add throws on a duplicate key.
                    if (!dispatchDictionary.ContainsKey(bodyName))
                        dispatchDictionary.Add(bodyName, opDesc);
                }
            }

            // Creating the instance of the message inspector, passing in the map
            // containing all the important operation information
            SaveRestoreExtension extension = new SaveRestoreExtension(dispatchDictionary);

            // add the extension object to the list of interceptors of each endpoint
            // Notice that we're not doing any filtering here and simply adding the 
            // interceptor to every endpoint
            foreach (ChannelDispatcherBase channelDispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                // This assumes every dispatcher on the host is a ChannelDispatcher. If one is not,
                // the "as" cast gives null and the loop throws.
                foreach (EndpointDispatcher endPointDispatcher in (channelDispatcherBase as ChannelDispatcher).Endpoints)
                {
                    // adding message inspector object to the message
                    // inspector collection of the dispatch runtime
                    endPointDispatcher.DispatchRuntime.MessageInspectors.Add(extension);
                }
            }
        }

        // function used to satisfy interface contract only.
        public void Validate(ServiceDescription description, ServiceHostBase serviceHostBase) 
        {
        }
    }
    
    
    /// <summary>
    ///  Custom IDispatchMessageInspector classes gives developers 
    ///  the ability to inspect and possibly modify messages 
    ///  after they are received by the service before they are executed.
    /// </summary>
    public class SaveRestoreExtension : IDispatchMessageInspector
    {
        private Dictionary<XmlQualifiedName, OperationDescription> mDispatchDictionary;

        /// <summary>
        /// The key in the dictionary is an XMLQualifiedName which we
        /// create from the XmlReader whenever a message is receieved
        /// by AfterReceiveRequest.  
        /// </summary>
        public SaveRestoreExtension(Dictionary<XmlQualifiedName, 
            OperationDescription> dispatchDictionary)
        {
            mDispatchDictionary = dispatchDictionary;
        }

        /// <summary>
        /// Stores incoming operation messages in the restore log.
        /// </summary>
        /// <remarks>The things that really matter here is
        /// the logic that pertains to checking whether the
        /// contents of the body tag in the incoming message
        /// matches up with an operation in the dispatch
        /// table, and logging the name of that operation and
        /// the message.
        /// </remarks>
        object IDispatchMessageInspector.AfterReceiveRequest(ref Message request, 
            IClientChannel channel, InstanceContext instanceContext)
        {          
            
            // Here we're copying the message since the one that
            // comes back has no body - it is overwritten and read
            // by the underlying windows implementation.

            // First copy the message properties to a buffer and then
            // create a copy.
            MessageBuffer buffer = request.CreateBufferedCopy(Int32.MaxValue);
            // The buffer is read three times: once here to find the body element, once for the log
            // and once to hand back to the pipeline. A message body can be read only once, so
            // every use needs its own CreateMessage call.
            XmlDictionaryReader reader = buffer.CreateMessage().GetReaderAtBodyContents();
            reader.MoveToContent();
            // The key is the wrapper element of the body, which holds the local name and
            // namespace. It must match how ApplyDispatchBehavior built the dictionary keys from
            // Messages[0].Body, or no operation will ever be logged.
            XmlQualifiedName bodyName = new XmlQualifiedName(reader.LocalName, 
                reader.NamespaceURI);
            

            // If the message is an operation that we are looking for,
            // call an operation to store it in the server restore logfile.
            if (mDispatchDictionary.ContainsKey(bodyName) && 
                !bodyName.Name.Contains("restartDebrief"))
            {
                // The entry logged is the operation name from the contract, not the wire element
                // name. The two can differ when the contract renames the wrapper.
                string opName = mDispatchDictionary[bodyName].Name;
                LogMessageToFile(opName, buffer.CreateMessage());
            }

            // A hack is needed since the message throws an error
            // if we try to create or replicate a new message using
            // the request. Thus it is best to store the copy of the
            // message back into the reference. 
            request = buffer.CreateMessage();

            // No correlation state is needed because BeforeSendReply does nothing.
            return null;
        }


        /// <summary>
        /// An implementation of IDispatchMessageInspector requires
        /// BeforeSendReply.  We do not need it for our implementation
        /// of a fast log file, material to be overwritten at a high
        /// rate, and slow transfers over the network does not matter
        /// here since this file is not used in normal situations. 
        /// </summary>
        void IDispatchMessageInspector.BeforeSendReply(ref Message reply, 
            object correlationState)
        {
        }

        /// <summary>
        /// This method copies the important piece of information from a
        /// message into the log file, i.e. the operation contents.
        /// </summary>
        private void LogMessageToFile(string aOperationName, Message message)
        {
            MemoryStream ms = new MemoryStream();
            XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(ms);
            message.WriteBody(writer);
            writer.Flush();

            // The text writer writes UTF-8 by default, so decoding as UTF-8 gives back the same
            // XML text.
            StringReader sr = new StringReader(Encoding.UTF8.GetString(ms.ToArray()));

            XmlReader xr = XmlReader.Create(sr);

            // Since the output from the stream writer will include
            // so much more that we need, we need to read a little extra
            // here to avoid capturing unwanted information. 
            xr.ReadStartElement();
            string output = xr.ReadOuterXml();
            sr.Close();
            
            // Write to file
            SaveRestore.PlaybackManagerRef pmRef = SaveRestore.PlaybackManagerRef.sGet();
            pmRef.doLock();
            try
            {
                pmRef.storeEvent(SaveRestore.PlaybackManagerRef.PlaybackSource.CONTROLSERVER, aOperationName, output);
            }
            finally
            {
                pmRef.doUnlock();
            }
        }
    }
}
