namespace Fentevo.Models.Cloud;

using System;

/// <summary>
/// The request data object
/// </summary>
public class CloudRequest
{
	/// <summary>
	/// Id for logging purposes
	/// </summary>
	static int _messageIdCounter = 0;

	/// <summary>
	/// Determines whether FentevoService should confirm message receipt
	/// </summary>
	public bool RequiresReceiptConfirmation { get; set; } = false;
	/// <summary>
	/// Session token
	/// </summary>
	public string SessionToken { get; set; } = string.Empty;

	// CloudMessage V2 definition
	public CloudRequest()
	{
		// A process-wide counter, not thread-safe: parallel constructors may produce the same
		// MessageId. The id is used only for logging.
		int id = _messageIdCounter++;
		MessageId = id.ToString();
		// The round-trip "O" format keeps local offset and sub-second precision.
		Timestamp = DateTime.Now.ToString("O");  // Return a string that represents a date and time, formatted according to the representation specified by the formatSpecifier parameter. O - Roundtrip
	}
	/// <summary>
	/// Constructrs CloudRequest with network standard V2
	/// </summary>
	/// <param name="messageType"></param>
	/// <param name="messageThreadId"></param>
	/// <param name="messageSequence"></param>
	/// <param name="payload"></param>
	/// <param name="senderSignature"></param>
	/// <param name="requireReeiptConfirmation"></param>
	public CloudRequest(CloudMessageTypes messageType, string messageThreadId, int messageSequence, string payload,
		byte[] senderSignature = null, bool requireReeiptConfirmation = false)
		: this()
	{
		MessageType = messageType;
		MessageThreadId = messageThreadId;
		MessageSequence = messageSequence;
		Payload = payload;
		SenderSignature = senderSignature;
		RequiresReceiptConfirmation = requireReeiptConfirmation;
		// A thread id is generated when none is given, so every message has a thread.
		if (string.IsNullOrEmpty(MessageThreadId)) MessageThreadId = Guid.NewGuid().ToString();
	}


	// Implementation of CloudMessage version 2 structures - for backward compatibility
	public CloudMessageTypes MessageType { get; set; }	// MessageType
	public string MessageId { get; set; }  // twId
	public string MessageThreadId { get; set; }  // MessageThreadId
	public int MessageSequence { get; set; }  // MessageSequence
	public string Timestamp { get; set; }     // Timestamp
	public string Payload { get; set; }       // For older requests tain raw json, new request with signature contain payload (json serialized, signed too) here
	public byte[] PayloadBin { get; set; }    // for RpcToken purpose only, so far
	public string FeedbackTopic { get; set; } // When null or empty, IoTHub will create topic from TwinId + "_Feedback_" + Count
	public string ResponseTopic { get; set; } // newly suggested to replace FeedbackTpic
	public byte[] SenderSignature { get; set; }   // Signature: signed binary data (version, etc...) ContentType = application/bson");
	public string ReceiptConfirmationTopic { get; set; }
	public byte[] Key { get; set; }
}
