/*
 * Intercepts messages in the WCF dispatcher, either to build an HTML page of request and reply
 * examples or to log message payloads. When the GenerateDoc setting is present and not "NO",
 * AfterReceiveRequest stores the request text in a DocItem keyed by URL path and returns it as
 * correlation state, and BeforeSendReply adds the reply text and rewrites that path's section of
 * the HTML file the setting names. Otherwise both methods log message text when the XML log level
 * is above 5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.IO;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Logger;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Security;
using Message = System.ServiceModel.Channels.Message;

namespace Fentevo.Rest
{
    /// <summary>
    /// Holds the latest request and reply text for one URL path; one instance per path is reused,
    /// so each call overwrites the previous example.
    /// </summary>
    class DocItem
    {
        public string Request;
        public string Response;
        public string Url;
    }

    /// <summary>
    /// Class used for logging all the communication betwen the web service and the 
    /// hub client
    /// </summary>
    public class Inspector : IDispatchMessageInspector
    {
        /// <summary>
        /// Keeps the messages for the inspector
        /// </summary>
        public string Request { get; set; }
        public string Response { get; set; }

        IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Caches the GenerateDoc setting, which is also the path of the HTML file read and written
        /// below; null means it has not been read yet.
        /// </summary>
        string GenerateDoc = null;
        /// <summary>
        /// Maps URL path to its DocItem and also serves as the lock around dictionary access and
        /// the file rewrite.
        /// </summary>
        Dictionary<string, DocItem> DocDict = new Dictionary<string, DocItem>();

        /// <summary>
        /// Reads the setting once per Inspector and stores "NO" when it is absent, so later calls
        /// skip the configuration lookup; any other value turns documentation mode on.
        /// </summary>
        private bool IsGenerateDocOn()
        {
            if (GenerateDoc == null)
            {
                GenerateDoc = ConfigurationManager.AppSettings["GenerateDoc"];
                if (GenerateDoc == null)
                    GenerateDoc = "NO";
            }
            return GenerateDoc != "NO";
        }

        /// <summary>
        /// Implements the AfterReceiveRequest method from the IDispatchMessageInspector interface
        /// </summary>
        /// <param name="request">The received message.</param>
        /// <param name="channel">The incoming channel.</param>
        /// <param name="instanceContext">The current service instance.</param>
        /// <returns>The correlationState that enables you to match RequestReceived events to SendingReply events.
        /// If the correlationState object is unnecessary, return a null Object reference.
        /// </returns>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            if (IsGenerateDocOn())
            {
                // Only the path of the To address is used, so requests to one path with different
                // query strings share a DocItem.
                string AbsolutePath = request.Headers.To.AbsolutePath;
                lock (DocDict)
                {
                if (DocDict.ContainsKey(AbsolutePath))
                {
                    DocDict[AbsolutePath].Request = request.ToString();
                }
                else
                {
                    DocItem item = new DocItem();
                    item.Request = request.ToString();
                    item.Url = AbsolutePath;
                    DocDict[AbsolutePath] = item;
                }
                // Returning the DocItem as correlation state hands BeforeSendReply the entry for
                // this request.
                return DocDict[AbsolutePath];
                }
            }
            else
            {
                //check if log level is set to log payload
                if (log.GetXMLLogLevel() > 5)
                {
                    if (request != null)
                    {
                        this.Request = request.ToString();
                        log.LogMessage(FentevoLib.Logger.Message.EX5005, Request, "");
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Implements the BeforeSendReply method from the IDispatchMessageInspector interface.
        /// </summary>
        /// <param name="reply">The message to be sent.</param>
        /// <param name="correlationState">The correlation object returned from the AfterReceiveRequest method.</param>
        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // msg and rep start null so the logging step can reuse the copy made in the
            // documentation step instead of buffering the reply twice.
            MessageBuffer msg = null;
            Message rep = null;
            if (IsGenerateDocOn())
            {
                if (correlationState != null)
                {
                    DocItem item = correlationState as DocItem;
                    // CreateBufferedCopy reads the original reply, which then cannot be sent; rep
                    // is a fresh message from the buffer and replaces reply at the end.
                    // int.MaxValue sets no size limit.
                    msg = reply.CreateBufferedCopy(int.MaxValue);
                    rep = msg.CreateMessage();
                    item.Response = rep.ToString();
                    bool bis = false;
                    // Replies whose text starts with "<Binary>" stay out of the HTML file, though
                    // their text is still stored on the DocItem.
                    if (item.Response.IndexOf("<Binary>") == 0)
                        bis = true;
                    if (!bis)
                    {
                        lock (DocDict)
                        {
                            string content = null;
                            try
                            {
                                // When the file cannot be read, the fallback page below becomes
                                // the starting content and is written to the path at the end.
                                content = File.ReadAllText(GenerateDoc);
                            }
                            catch (Exception)
                            {
                                content = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">" +
                                    "<html><head><title>Codeks Service Documentation</title></head>" +
                                    "<body>" +
                                    "<h1>Codeks Service API Documentation</h1>" +
                                    "<p>Autogenerated with GenerateDoc setting in Codeks Service config. " +
                                    "Examples are auto-generated and will be overwritten, everything can be edited.</p></body></html>";

                            }

                            string begin = "{BEGIN:" + item.Url + "}";
                            string end = "{END:" + item.Url + "}";
                            string regexp = begin + "(.*?)" + end;
                            // Escapes braces, colons and slashes so the markers match literally.
                            // Example: Url "/users" gives the pattern
                            // \{BEGIN\:\/users\}(.*?)\{END\:\/users\}; Singleline lets the lazy
                            // group span lines up to the first END marker.
                            regexp = regexp.Replace("{", "\\{").Replace("}", "\\}").Replace(":", "\\:").Replace("_", "_").Replace("/", "\\/");
                            Regex regex = new Regex(regexp, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                            var found = regex.Match(content);
                            if (!found.Success)
                            {
                                string sectionhtml = "<h2>" + item.Url + "</h2><h3>Description</h3><p>Description of " + item.Url + "</p>" +
                                    "<h3>Example:</h3>" + begin + "<br />" + end;
                                content = content.Replace("</body>", sectionhtml + "\n</body>");
                            }
                            // The example is wrapped in the same markers, so the next reply on
                            // this path replaces it while edited text outside the markers is kept;
                            // SecurityElement.Escape makes the XML show as text.
                            string exampleHtml = begin + "\n<pre class=\"xml\">Url:\n" + item.Url + "\n\nRequest:\n\n" +
                                SecurityElement.Escape(item.Request) + "\n\nResponse:\n\n" + SecurityElement.Escape(item.Response) + "</pre>\n" + end + "\n\n";
                            content = regex.Replace(content, exampleHtml);
                            File.WriteAllText(GenerateDoc, content);
                        }
                    }
                }
            }
            //extract only log level is set to payload 
            if (log.GetXMLLogLevel() > 5)
            {
                if (reply != null)
                {
                    if (msg == null)
                        msg = reply.CreateBufferedCopy(int.MaxValue);
                    if (rep == null)
                        rep = msg.CreateMessage();

                    string reqStr = rep.ToString();
                    bool bin = false;
                    if (reqStr.IndexOf("<Binary>") == 0)
                        bin = true;
                    if (!bin)
                    {
                        log.LogMessage(FentevoLib.Logger.Message.EX5005, reqStr, "");

                    }
                    reply = rep;
                }
            }
            // Covers documentation mode with payload logging off: the copy made there must still
            // replace the consumed reply.
            if (rep != null && reply != rep)
                reply = rep;

        }
    }
}
