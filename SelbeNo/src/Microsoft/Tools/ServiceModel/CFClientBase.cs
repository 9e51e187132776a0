using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Xml;
using System.Xml.Serialization;

namespace SelbeNo.Microsoft.Tools.ServiceModel
{
    /// <summary>
    /// Base of the generated WCF client. Each operation goes out as one SOAP message, encoded by
    /// the binding's message encoder, with the request class (serialized by XmlSerializer) as its
    /// body; the reply body is read back into the response class. The message is posted with
    /// HttpWebRequest rather than through the binding's HTTP channel, because under Mono that
    /// channel ignores the send timeout. Every failure reaches the caller as a CFFaultException.
    /// </summary>
    public class CFClientBase<TChannel> where TChannel : class
    {
        private readonly Binding binding;
        private readonly EndpointAddress remoteAddress;
        private readonly BindingParameterCollection parameters = new BindingParameterCollection();
        private MessageEncoder encoder;

        protected CFClientBase(Binding binding, EndpointAddress remoteAddress)
        {
            this.binding = binding;
            this.remoteAddress = remoteAddress;
        }

        /// <summary>
        /// Binding parameters of the generated client: only a binding with message security gets
        /// any (its protection requirements), and such a binding is never built here.
        /// </summary>
        protected BindingParameterCollection Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// Posts the request to the endpoint with info.Action as its SOAP action, within the
        /// binding's send timeout, and returns the reply body as TResp, or null when the reply
        /// body is empty. The message classes are the operation's wrapper elements themselves, so
        /// a wrapped request or response is serialized as a whole. A SOAP fault (sent with an
        /// error status) becomes a CFFaultException with the fault's reason.
        /// </summary>
        protected TResp Invoke<TReq, TResp>(CFInvokeInfo info, TReq request)
        {
            try
            {
                if (encoder == null)
                    encoder = binding.CreateBindingElements().Find<MessageEncodingBindingElement>().CreateMessageEncoderFactory().Encoder;
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(remoteAddress.Uri);
                webRequest.Method = "POST";
                webRequest.ContentType = encoder.ContentType;
                webRequest.Headers["SOAPAction"] = "\"" + info.Action + "\"";
                webRequest.Timeout = (int)binding.SendTimeout.TotalMilliseconds;
                // The action travels in the SOAPAction header only, as a SOAP 1.1 HTTP channel
                // sends it, so the message itself is created without one.
                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    encoder.WriteMessage(Message.CreateMessage(binding.MessageVersion, null, new XmlSerializerBodyWriter(request)), requestStream);
                }
                WebResponse webResponse;
                try
                {
                    webResponse = webRequest.GetResponse();
                }
                catch (WebException ex)
                {
                    // A fault comes back with an error status and a SOAP body; any other error
                    // reply goes on as the WebException.
                    if (ex.Response == null || !encoder.IsContentTypeSupported(ex.Response.ContentType)) throw;
                    webResponse = ex.Response;
                }
                using (webResponse)
                {
                    Message reply = encoder.ReadMessage(webResponse.GetResponseStream(), int.MaxValue, webResponse.ContentType);
                    if (reply.IsFault)
                        throw new CFFaultException(MessageFault.CreateFault(reply, int.MaxValue).Reason.ToString());
                    if (reply.IsEmpty)
                        return default(TResp);
                    using (XmlDictionaryReader reader = reply.GetReaderAtBodyContents())
                    {
                        return (TResp)new XmlSerializer(typeof(TResp)).Deserialize(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is CFFaultException) throw;
                // An unreachable server, a timeout, an HTTP error or an unreadable reply is
                // reported like a fault, since the callers only catch CFFaultException.
                throw new CFFaultException(ex.Message);
            }
        }

        /// <summary>
        /// True when the binding secures its messages, which is when the protection requirements
        /// of the operations have to be added to Parameters.
        /// </summary>
        public static bool IsSecureMessageBinding(Binding binding)
        {
            return binding.CreateBindingElements().Find<SecurityBindingElement>() != null;
        }

        /// <summary>
        /// Marks the body of the messages with the given action ("*" for all) as protected or not
        /// in one list (signature or encryption, incoming or outgoing) of the requirements.
        /// </summary>
        public static void ApplyProtection(string action, ScopedMessagePartSpecification scopedMessagePartSpecification, bool protection)
        {
            if (protection)
                scopedMessagePartSpecification.AddParts(new MessagePartSpecification(true), action);
            else
                scopedMessagePartSpecification.AddParts(MessagePartSpecification.NoParts, action);
        }

        /// <summary>
        /// How one operation goes on the wire: its action, the action of its reply, and whether
        /// the request and the response are wrapped in the operation's element. Invoke sends the
        /// Action; a SOAP 1.1 reply carries no action, and every operation here is wrapped.
        /// </summary>
        protected class CFInvokeInfo
        {
            public string Action;
            public string ReplyAction;
            public bool RequestIsWrapped;
            public bool ResponseIsWrapped;
        }

        /// <summary>
        /// Writes the request object as the message body.
        /// </summary>
        private class XmlSerializerBodyWriter : BodyWriter
        {
            private readonly object body;

            public XmlSerializerBodyWriter(object body) : base(true)
            {
                this.body = body;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                new XmlSerializer(body.GetType()).Serialize(writer, body);
            }
        }
    }
}
