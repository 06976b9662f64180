/*
 * Base for service responses. It holds a numeric Status, where StatusSuccess is 0, a Message with
 * a Translated flag, and optional ordered MessageToTranslate parts. Every SetMessage helper
 * funnels into the three-argument overload, which writes all three fields and returns whether the
 * status is 0. That return value lets a call double as a success test. Derived responses declare
 * their own negative codes, and several reuse -1, -2 or -3 with other meanings, so a number is
 * only meaningful together with its response type.
 */
using Fentevo.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
    /// <summary>
    /// One part of a client message: a keyword text, whether it is already translated, and its
    /// position.
    /// </summary>
    public class MessageToTranslate
    {
        [XmlAttribute("KeywordText")]
        [DataMember]
        public string KeywordText;

        [XmlAttribute("translated")]
        [DataMember]
        public bool Translated;

        [XmlAttribute("order")]
        [DataMember]
        public int Order;

        public MessageToTranslate()
        {
            KeywordText = "";
            Translated = false;
            Order = 1;
        }
        /// <summary>
        /// paramOrder defaults to 0, which AddMessagePart replaces with the next position. The
        /// parameterless constructor starts at 1 instead.
        /// </summary>
        public MessageToTranslate(string messageKeyword, bool isTranslated = false, int paramOrder = 0)
        {
            this.KeywordText = messageKeyword;
            this.Translated = isTranslated;
            this.Order = paramOrder;
        }
    }


    [DataContract]
    public class ServiceResponseBase : IServiceResponse
    {
        public const int StatusSuccess = 0;
        public const int StatusInvalidSession = -1;
        public const int UnexpectedError = -2;
        //Fentevo API
        public const int StatusInvalidLicense = -3;

        /// <summary>
        /// A response left untouched reports success with "Success" and Translated true.
        /// ClientMessage stays null until the first part is added.
        /// </summary>
        public ServiceResponseBase()
        {
            this.Status = StatusSuccess;
            this.Message = "Success";
            this.Translated = true;
        }


        /// <summary>
        /// XmlArray wraps the parts in one clientmessage element, each item under the default
        /// element name MessageToTranslate. A null list is left out.
        /// </summary>
        [XmlArray("clientmessage")]
        [DataMember]
        public List<MessageToTranslate> ClientMessage { get; set; }


        [XmlElement("status")]
        [DataMember]
        public int Status { get; set; }

        [XmlElement("message")]
        [DataMember]
        public string Message { get; set; }

        [XmlElement("translated")]
        [DataMember]
        public bool Translated { get; set; }

        [XmlElement]
        [DataMember]
        public bool WithoutTrailingSpace { get; set; }

        [DataMember]
        public bool ConfirmationNeeded { get; set; }

        /// <summary>
        /// The list is created on first use. An Order of 0 becomes Count + 1, so with two parts
        /// already present the new part gets 3. Non-zero orders are kept as given, so gaps and
        /// duplicates can occur. A null part throws.
        /// </summary>
        public void AddMessagePart(MessageToTranslate messagePart)
        {
            if (this.ClientMessage == null) 
                this.ClientMessage = new List<MessageToTranslate>();

            if (messagePart.Order == 0)
            {
                messagePart.Order = ClientMessage.Count() + 1;
            }
            this.ClientMessage.Add(messagePart);
        }

        /// <summary>
        /// Returns true only for StatusSuccess, so any negative code yields false.
        /// </summary>
        public bool SetMessage(int status, string message, bool translated)
        {
            this.Status = status;
            this.Message = message;
            this.Translated = translated;
            return status == ServiceResponseBase.StatusSuccess;
        }

        public bool SetMessage(int status, string message)
        {
            return this.SetMessage(status, message, true);
        }

        public bool SetMessageSuccess()
        {
            return this.SetMessage(ServiceResponseBase.StatusSuccess, "Success");
        }

        /// <summary>
        /// The code is passed in because it differs by type: -1 in this base, -2 in
        /// ReservationsResponse.
        /// </summary>
        public bool SetMessageInvalidSession(int status)
        {
            return this.SetMessage(status, "Invalid session");
        }

        /// <summary>
        /// Takes the code for the same reason: the base uses -3, while several derived responses
        /// use -2.
        /// </summary>
        public bool SetMessageInvalidLicense(int status)
        {
            return this.SetMessage(status, "Invalid license");
        }

        #region DataException HANDLING/MESSAGES

        /// <summary>
        /// Sets the message insufficient rights.
        /// </summary>
        /// <param name="status">Status number.</param>
        /// <param name="type">The type/object.</param>
        /// <param name="action">The action.</param>
        /// <param name="id">The id of the object.</param>
        public bool SetMessageInsufficientRights(int status, string type, string action, string id)
        {
            // For example, status, "User", "edit" and "5" produce "User does not have required
            // right edit on object User [5]".
            return this.SetMessage(status, "User does not have required right " + action + " on object " + type + " [" + id + "]");
        }
        /// <summary>
        /// Sets the message object not found.
        /// </summary>
        /// <param name="status">Status number.</param>
        /// <param name="type">The type/object.</param>
        /// <param name="id">The id of the object.</param>
        public bool SetMessageObjectNotFound(int status, string type, int? id)
        {
            // A null id concatenates as empty text, so "User" and null give "User [] not found".
            return this.SetMessage(status, type + " [" + id + "] not found");
        }

        /// <summary>
        /// Sets the message argument out of range.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="actualValue">The actual value.</param>
        public bool SetMessageArgumentOutOfRange(int status, string paramName, object actualValue)
        {
            // For example, "Limit" with 500 gives "Limit [500] out of range"; a null value leaves
            // the brackets empty.
            return this.SetMessage(status, paramName + " [" + actualValue + "] out of range");
        }
        #endregion
    }
}
