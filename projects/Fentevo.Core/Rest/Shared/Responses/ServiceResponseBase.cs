/*
 * Holds the status, message and translation fields that every service response shares, serialized
 * both as XML and as a data contract, plus helpers that set them. A new response starts as
 * success. The SetMessage overloads overwrite status, message and Translated together and return
 * whether the status is success, so a caller can return that result directly. Client messages are
 * built part by part through AddMessagePart, which numbers parts that have no order by their
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;           
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Text.Json;

namespace Fentevo.Rest.Shared.Responses
{
	[DataContract]
	public class ServiceResponseBase : IServiceResponse
	{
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

		public const int StatusSuccess = 0;

		public const int StatusInvalidSession = -1;

		//Generic unexpected error
		public const int UnexpectedError = -2;

		public const int StatusInvalidLicense = -3;

		public const int InsufficientRights = -4;

		public const int ObjectNotFound = -5;

		public const int ArgumentOutOfRange = -6;

		//Login and two-factor authentication: a failed step, and a code or request that does not match
		public const int ReturnCodeError = -2;

		/// <summary>
		/// Shares -5 with ObjectNotFound, so read it in the context of a login step.
		/// </summary>
		public const int ReturnCodeAuthenticationError = -5;


		public ServiceResponseBase()
		{
			this.Status = StatusSuccess;
			this.Message = "Success";
			this.Translated = true;
		}


		public void AddMessagePart(MessageToTranslate messagePart)
		{
			// The list is created on first use, so ClientMessage stays null on a response that
			// never receives a part.
			if (this.ClientMessage == null) this.ClientMessage = new List<MessageToTranslate>();
			// An order of 0 means unset, and such a part gets count+1: with two parts already in
			// the list, it gets 3. A part with its own order keeps it, even if that order
			// duplicates an existing one.
			if (messagePart.Order==0)
			{
				messagePart.Order = this.ClientMessage.Count() + 1;
			}
			this.ClientMessage.Add(messagePart);
		}


		/// <summary>
		/// Basic message to client
		/// </summary>
		/// <param name="status"></param>
		/// <param name="message"></param>
		/// <param name="translated"></param>
		/// <returns> True if status == 0 </returns>
		public bool SetMessage(int status, string message, bool translated)
		{
			this.Status = status;
			this.Message = message;
			this.Translated = translated;

			// Only the status decides the result: a success status with any message still returns
			// true.
			return status == StatusSuccess;
		}
        /// <summary>
        /// Basic message to client
        /// </summary>
        /// <param name="status"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SetMessage(int status, string message)
        {
            // Translated defaults to true here. SetMessageInvalidLicense is the only helper shown
            // that passes false.
            return SetMessage(status, message, true);
        }

		public bool SetMessageSuccess()
		{
			return SetMessage(StatusSuccess, "Success");
		}


		/// <summary>
		/// Takes the status from the caller so a subclass can pass its own code. For example,
		/// ReservationsResponse.StatusInvalidSession is -2, while this class uses -1.
		/// </summary>
		public bool SetMessageInvalidSession(int status)
		{
			return SetMessage(status, "Invalid session");
		}

		public bool SetMessageInvalidLicense(int status)
		{
			return SetMessage(status, "csm_you_do_not_have_license_for_this_product", false);
		}

		public bool SetMessageInsufficientRights(int status, string type, string action, string id)
		{
			return SetMessage(status, $"User does not have required right {action} on object {type} [{id}]");
		}

		/// <summary>
		/// A null id leaves the brackets empty, as in "Place [] not found".
		/// </summary>
		public bool SetMessageObjectNotFound(int status, string type, int? id = null)
		{
			return SetMessage(status, $"{type} [{id}] not found");
		}

		/// <summary>
		/// actualValue is written with its string form, and null gives empty brackets.
		/// </summary>
		public bool SetMessageArgumentOutOfRange(int status, string paramName, Object actualValue)
		{
			return SetMessage(status, $"{paramName} [{actualValue}] out of range");
		}
	}


	/// <summary>
	/// One part of a client message: a keyword text, whether it is already translated, and its
	/// position among the parts.
	/// </summary>
	public class MessageToTranslate
	{
		[XmlAttribute("KeywordText")]
		[DataMember]
		public string KeywordText { get; set; }

		[XmlAttribute("translated")]
		[DataMember]
		public bool Translated { get; set; }

		[XmlAttribute("order")]
		[DataMember]
		public int Order { get; set; }


		/// <summary>
		/// The default order is 1, not 0, so AddMessagePart leaves a part built this way at 1
		/// instead of numbering it.
		/// </summary>
		public MessageToTranslate()
		{
			this.KeywordText = "";
			this.Translated = false;
			this.Order = 1;
		}

		/// <summary>
		/// paramOrder defaults to 0, which lets AddMessagePart assign the next position.
		/// </summary>
		public MessageToTranslate(string messageKeyword, bool isTranslated = false, int paramOrder = 0)
		{
			this.KeywordText = messageKeyword;
			this.Translated = isTranslated;
			this.Order = paramOrder;

		}
	}
}
