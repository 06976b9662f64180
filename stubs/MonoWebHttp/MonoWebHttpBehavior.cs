// Stand-in for the parts of .NET Framework's webHttp endpoint behavior that Mono's System.ServiceModel.Web lacks,
// so that the WCF REST layer (020) runs under mono as it ran on the .NET Framework:
//  - operations marked [XmlSerializerFormat] read their body and write their reply with XmlSerializer (Mono's web
//    formatter always uses DataContractSerializer, so <places_request> bodies fail and replies change shape);
//  - wrapped JSON requests ({"name": value, ...}) are read parameter by parameter (Mono's reader fails on them);
//  - a fault leaves as an <error> reply with the HTTP status the error handler set (Mono cannot write a SOAP fault
//    on a web endpoint and sends an empty 200);
//  - the request's URI template match is there for every operation and carries the operation's name
//    (UriTemplateMatch.Data), as with the .NET Framework's operation selector;
//  - task-returning operations (Task, Task<T>) finish before the reply and reply with the task's result (Mono calls
//    them as plain methods and tries to serialize the Task itself).
// Everything else (streams, DataContract XML and JSON bodies and replies, URI templates) stays with Mono's own webHttp.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Fentevo.Stubs.MonoWebHttp
{
    /// <summary>
    /// webHttp with XmlSerializer operations, wrapped JSON requests and web faults (see the file's head).
    /// </summary>
    public class MonoWebHttpBehavior : WebHttpBehavior
    {
        /// <summary>
        /// Reads a bare request of several parameters as a wrapped one, as the script-enabled JSON endpoints of the
        /// .NET Framework did (json/&lt;method&gt;: {"param": value, ...}).
        /// </summary>
        public bool WrapBareRequests { get; set; }

        public override void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // the reply of a task-returning operation is the task's result: described before the formatters are made
            List<OperationDescription> taskOperations = endpoint.Contract.Operations.Where(o => IsTask(Method(o)?.ReturnType)).ToList();
            foreach (OperationDescription operation in taskOperations)
            {
                MessagePartDescription returnValue = operation.Messages.Count > 1 ? operation.Messages[1].Body.ReturnValue : null;
                if (returnValue != null)
                    returnValue.Type = TaskResultType(Method(operation).ReturnType) ?? typeof(void);
            }

            base.ApplyDispatchBehavior(endpoint, endpointDispatcher);

            foreach (OperationDescription operation in taskOperations)
            {
                DispatchOperation dispatch = endpointDispatcher.DispatchRuntime.Operations.FirstOrDefault(d => d.Name == operation.Name);
                if (dispatch != null && dispatch.Invoker != null)
                    dispatch.Invoker = new TaskResultInvoker(dispatch.Invoker, TaskResultType(Method(operation).ReturnType));
            }

            // an address no operation's template matches: 404 with an empty body (Mono's own invoker throws, and the
            // reply goes out as an empty 200)
            DispatchOperation unhandled = endpointDispatcher.DispatchRuntime.UnhandledDispatchOperation;
            if (unhandled != null && unhandled.Invoker != null)
            {
                unhandled.Invoker = new NotFoundInvoker(unhandled.Invoker);
            }
        }

        internal static bool IsTask(Type type)
        {
            return type != null && typeof(System.Threading.Tasks.Task).IsAssignableFrom(type);
        }

        /// <summary>
        /// T of Task&lt;T&gt;; null for Task.
        /// </summary>
        internal static Type TaskResultType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Threading.Tasks.Task<>) ? type.GetGenericArguments()[0] : null;
        }

        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            IDispatchMessageFormatter inner = base.GetRequestDispatchFormatter(operationDescription, endpoint);
            return new RequestFormatter(operationDescription, endpoint, inner, WrapBareRequests);
        }

        protected override IDispatchMessageFormatter GetReplyDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            IDispatchMessageFormatter inner = base.GetReplyDispatchFormatter(operationDescription, endpoint);
            return IsXmlSerializer(operationDescription) && ReplyType(operationDescription) != null
                ? new XmlReplyFormatter(operationDescription, inner)
                : inner;
        }

        public override void Validate(ServiceEndpoint endpoint)
        {
            // Mono refuses bare operations with several body parameters; the request formatter reads them wrapped.
            if (!WrapBareRequests)
                base.Validate(endpoint);
        }

        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            base.AddServerErrorHandlers(endpoint, endpointDispatcher);
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new WebFaultWriter());
        }

        internal static bool IsXmlSerializer(OperationDescription operation)
        {
            return operation.Behaviors.Find<XmlSerializerOperationBehavior>() != null
                || Method(operation)?.GetCustomAttributes(typeof(XmlSerializerFormatAttribute), true).Length > 0;
        }

        /// <summary>
        /// The type of the reply's body, or null when the operation returns nothing or a stream.
        /// </summary>
        internal static Type ReplyType(OperationDescription operation)
        {
            Type type = Method(operation)?.ReturnType;
            if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Threading.Tasks.Task<>))
                type = type.GetGenericArguments()[0];
            if (type == null || type == typeof(void) || type == typeof(System.Threading.Tasks.Task) || typeof(Stream).IsAssignableFrom(type) || typeof(Message).IsAssignableFrom(type))
                return null;
            return type;
        }

        /// <summary>
        /// The contract method of the operation (Mono describes task-returning methods as SyncMethod and has no TaskMethod).
        /// </summary>
        internal static System.Reflection.MethodInfo Method(OperationDescription operation)
        {
            if (operation.SyncMethod != null)
                return operation.SyncMethod;
            try
            {
                return operation.TaskMethod;
            }
            catch (NotImplementedException)
            {
                return null;
            }
        }

        internal static XmlSerializer Serializer(Type type)
        {
            return serializers.GetOrAdd(type, t => new XmlSerializer(t));
        }

        private static readonly ConcurrentDictionary<Type, XmlSerializer> serializers = new ConcurrentDictionary<Type, XmlSerializer>();
    }

    /// <summary>
    /// Calls a task-returning operation, waits for its task and gives the task's result (null for a Task) as the
    /// operation's result; the task's exception is thrown as the operation's (in a TargetInvocationException, as
    /// from a synchronous method).
    /// </summary>
    internal class TaskResultInvoker : IOperationInvoker
    {
        private readonly IOperationInvoker inner;
        private readonly Type resultType;

        /// <param name="resultType">T of the declared Task&lt;T&gt;; null for a declared Task (whose runtime type may still be a Task&lt;...&gt;)</param>
        public TaskResultInvoker(IOperationInvoker inner, Type resultType)
        {
            this.inner = inner;
            this.resultType = resultType;
        }

        public object[] AllocateInputs()
        {
            return inner.AllocateInputs();
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            object result = inner.Invoke(instance, inputs, out outputs);
            System.Threading.Tasks.Task task = result as System.Threading.Tasks.Task;
            if (task == null)
                return result;
            try
            {
                task.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                // wrapped as a synchronous method's exception is: Mono replies with the error handlers' fault only then
                throw new System.Reflection.TargetInvocationException(e);
            }
            return resultType == null ? null : task.GetType().GetProperty("Result").GetValue(task, null);
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            return inner.InvokeBegin(instance, inputs, callback, state);
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            return inner.InvokeEnd(instance, out outputs, result);
        }

        public bool IsSynchronous
        {
            get { return inner.IsSynchronous; }
        }
    }

    /// <summary>
    /// The invoker of the unhandled operation (no template matched): replies 404 without a body.
    /// </summary>
    internal class NotFoundInvoker : IOperationInvoker
    {
        private readonly IOperationInvoker inner;

        public NotFoundInvoker(IOperationInvoker inner)
        {
            this.inner = inner;
        }

        public object[] AllocateInputs()
        {
            return inner.AllocateInputs();
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            // the unhandled operation does not serialize its reply: the result is the reply message
            outputs = new object[0];
            if (WebOperationContext.Current != null)
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotFound;
            Message reply = Message.CreateMessage(OperationContext.Current?.IncomingMessageVersion ?? MessageVersion.None, (string)null);
            reply.Properties.Add(HttpResponseMessageProperty.Name, new HttpResponseMessageProperty { StatusCode = HttpStatusCode.NotFound, SuppressEntityBody = true });
            return reply;
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            return inner.InvokeBegin(instance, inputs, callback, state);
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            return inner.InvokeEnd(instance, out outputs, result);
        }

        public bool IsSynchronous
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Reads XmlSerializer bodies and wrapped JSON bodies; hands everything else to Mono's formatter.
    /// </summary>
    internal class RequestFormatter : IDispatchMessageFormatter
    {
        private readonly OperationDescription operation;
        private readonly IDispatchMessageFormatter inner;
        private readonly bool xmlSerializer;
        private readonly bool wrapped;
        private readonly HashSet<string> templateVariables;
        private readonly List<MessagePartDescription> parts;
        private readonly ServiceEndpoint endpoint;
        private readonly UriTemplate uriTemplate;

        public RequestFormatter(OperationDescription operation, ServiceEndpoint endpoint, IDispatchMessageFormatter inner, bool wrapBareRequests)
        {
            this.operation = operation;
            this.endpoint = endpoint;
            this.inner = inner;
            xmlSerializer = MonoWebHttpBehavior.IsXmlSerializer(operation);
            parts = operation.Messages[0].Body.Parts.OrderBy(p => p.Index).ToList();

            WebInvokeAttribute invoke = operation.Behaviors.Find<WebInvokeAttribute>();
            WebGetAttribute get = operation.Behaviors.Find<WebGetAttribute>();
            WebMessageBodyStyle style = invoke?.BodyStyle ?? get?.BodyStyle ?? WebMessageBodyStyle.Bare;
            string template = invoke?.UriTemplate ?? get?.UriTemplate ?? operation.Name;
            uriTemplate = new UriTemplate(template);
            templateVariables = new HashSet<string>(uriTemplate.PathSegmentVariableNames.Concat(uriTemplate.QueryValueVariableNames), StringComparer.OrdinalIgnoreCase);

            int bodyParts = parts.Count(p => !templateVariables.Contains(p.Name));
            wrapped = style == WebMessageBodyStyle.Wrapped || style == WebMessageBodyStyle.WrappedRequest
                || (wrapBareRequests && style == WebMessageBodyStyle.Bare && bodyParts > 0 && !IsStream(parts));
        }

        /// <summary>
        /// The request's URI template match, as the .NET Framework's operation selector leaves it for the operation:
        /// Mono's formatter makes it only when it reads the request itself, and with no operation name in Data
        /// (020's ServiceBase reads both).
        /// </summary>
        private void Select(Message message)
        {
            IncomingWebRequestContext request = WebOperationContext.Current?.IncomingRequest;
            if (request == null)
                return;
            if (request.UriTemplateMatch == null && message.Headers.To != null)
                request.UriTemplateMatch = uriTemplate.Match(endpoint.Address.Uri, message.Headers.To);
            if (request.UriTemplateMatch != null && request.UriTemplateMatch.Data == null)
                request.UriTemplateMatch.Data = operation.Name;
        }

        private static bool IsStream(List<MessagePartDescription> parts)
        {
            return parts.Any(p => typeof(Stream).IsAssignableFrom(p.Type));
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            WebContentFormat format = BodyFormat(message);
            bool mine = !IsStream(parts) && ((format == WebContentFormat.Xml && xmlSerializer) || (format == WebContentFormat.Json && wrapped));
            if (!mine)
            {
                inner.DeserializeRequest(message, parameters);
                Select(message);
                return;
            }
            Select(message);

            UriTemplateMatch match = WebOperationContext.Current?.IncomingRequest.UriTemplateMatch;
            QueryStringConverter converter = new QueryStringConverter();
            List<MessagePartDescription> bodyParts = new List<MessagePartDescription>();
            foreach (MessagePartDescription part in parts)
            {
                if (templateVariables.Contains(part.Name))
                {
                    string value = match?.BoundVariables[part.Name] ?? match?.QueryParameters[part.Name];
                    parameters[part.Index] = value == null ? Default(part.Type) : converter.ConvertStringToValue(value, part.Type);
                }
                else
                {
                    parameters[part.Index] = Default(part.Type);
                    bodyParts.Add(part);
                }
            }
            if (bodyParts.Count == 0 || message.IsEmpty)
                return;

            using (XmlDictionaryReader reader = message.GetReaderAtBodyContents())
            {
                if (!wrapped)
                {
                    MessagePartDescription part = bodyParts[0];
                    parameters[part.Index] = format == WebContentFormat.Xml
                        ? MonoWebHttpBehavior.Serializer(part.Type).Deserialize(reader)
                        : new DataContractJsonSerializer(part.Type).ReadObject(reader);
                    return;
                }

                // a wrapper element (XML: the operation's name; JSON: the root object) holding one element per parameter
                reader.MoveToContent();
                if (reader.IsEmptyElement)
                    return;
                reader.ReadStartElement();
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    MessagePartDescription part = bodyParts.FirstOrDefault(p => string.Equals(p.Name, reader.LocalName, StringComparison.OrdinalIgnoreCase));
                    if (part == null)
                    {
                        reader.Skip();
                        continue;
                    }
                    if (format == WebContentFormat.Xml)
                    {
                        XmlSerializer serializer = new XmlSerializer(part.Type, new XmlRootAttribute(reader.LocalName) { Namespace = reader.NamespaceURI });
                        parameters[part.Index] = serializer.Deserialize(reader.ReadSubtree());
                        reader.Skip();
                    }
                    else
                    {
                        parameters[part.Index] = new DataContractJsonSerializer(part.Type, reader.LocalName).ReadObject(reader);
                    }
                }
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return inner.SerializeReply(messageVersion, parameters, result);
        }

        private static WebContentFormat BodyFormat(Message message)
        {
            object property;
            if (message.Properties.TryGetValue(WebBodyFormatMessageProperty.Name, out property) && property is WebBodyFormatMessageProperty)
                return ((WebBodyFormatMessageProperty)property).Format;
            return WebContentFormat.Default;
        }

        private static object Default(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>
    /// Writes an XmlSerializer operation's reply with XmlSerializer.
    /// </summary>
    internal class XmlReplyFormatter : IDispatchMessageFormatter
    {
        private readonly Type replyType;
        private readonly IDispatchMessageFormatter inner;

        public XmlReplyFormatter(OperationDescription operation, IDispatchMessageFormatter inner)
        {
            replyType = MonoWebHttpBehavior.ReplyType(operation);
            this.inner = inner;
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            inner.DeserializeRequest(message, parameters);
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            Message reply = Message.CreateMessage(messageVersion, (string)null, new XmlSerializerBodyWriter(result, replyType));
            reply.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Xml));
            OutgoingWebResponseContext response = WebOperationContext.Current?.OutgoingResponse;
            if (response != null && string.IsNullOrEmpty(response.ContentType))
                response.ContentType = "application/xml; charset=utf-8";
            return reply;
        }

        private class XmlSerializerBodyWriter : BodyWriter
        {
            private readonly object value;
            private readonly Type type;

            public XmlSerializerBodyWriter(object value, Type type) : base(true)
            {
                this.value = value;
                this.type = value?.GetType() ?? type;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                MonoWebHttpBehavior.Serializer(type).Serialize(writer, value);
            }
        }
    }

    /// <summary>
    /// Replaces the SOAP fault that an error handler built with an &lt;error&gt; reply of the fault's code and reason; the HTTP
    /// status stays the one the handler set (500 unless it chose another).
    /// </summary>
    internal class WebFaultWriter : IErrorHandler
    {
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            Exception cause = error is System.Reflection.TargetInvocationException && error.InnerException != null ? error.InnerException : error;
            string text = cause.GetType().Name + ": " + cause.Message;
            if (fault != null && fault.IsFault)
            {
                try
                {
                    MessageFault messageFault = MessageFault.CreateFault(fault, int.MaxValue);
                    text = messageFault.Code.Name + ": " + messageFault.Reason.GetMatchingTranslation().Text;
                }
                catch (Exception)
                {
                    // the fault's own text could not be read; the exception's message stands
                }
            }
            else if (fault != null)
            {
                return;
            }

            // Mono hands the error handlers a new web context, so a status the operation set is not seen here; a
            // handler's error status is kept, anything else becomes 500
            OutgoingWebResponseContext response = WebOperationContext.Current?.OutgoingResponse;
            HttpStatusCode status = response != null && (int)response.StatusCode >= 400 ? response.StatusCode : HttpStatusCode.InternalServerError;
            fault = Message.CreateMessage(version, (string)null, new ErrorBodyWriter(text));
            fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Xml));
            HttpResponseMessageProperty http = new HttpResponseMessageProperty { StatusCode = status };
            http.Headers[HttpResponseHeader.ContentType] = "application/xml; charset=utf-8";
            fault.Properties.Add(HttpResponseMessageProperty.Name, http);
        }

        /// <summary>
        /// The reply body of a fault: &lt;error&gt;code: reason&lt;/error&gt;.
        /// </summary>
        private class ErrorBodyWriter : BodyWriter
        {
            private readonly string text;

            public ErrorBodyWriter(string text) : base(true)
            {
                this.text = text;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteElementString("error", text);
            }
        }

        public bool HandleError(Exception error)
        {
            return false;
        }
    }

    /// <summary>
    /// The configuration element of the behavior (behaviorExtensions): &lt;codeksWebHttp wrapBareRequests="true" /&gt;.
    /// </summary>
    public class MonoWebHttpElement : BehaviorExtensionElement
    {
        [ConfigurationProperty("wrapBareRequests", DefaultValue = false)]
        public bool WrapBareRequests
        {
            get { return (bool)this["wrapBareRequests"]; }
            set { this["wrapBareRequests"] = value; }
        }

        [ConfigurationProperty("defaultOutgoingResponseFormat", DefaultValue = WebMessageFormat.Xml)]
        public WebMessageFormat DefaultOutgoingResponseFormat
        {
            get { return (WebMessageFormat)this["defaultOutgoingResponseFormat"]; }
            set { this["defaultOutgoingResponseFormat"] = value; }
        }

        public override Type BehaviorType
        {
            get { return typeof(MonoWebHttpBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new MonoWebHttpBehavior
            {
                WrapBareRequests = WrapBareRequests,
                DefaultOutgoingResponseFormat = DefaultOutgoingResponseFormat,
            };
        }
    }
}
