/*
 * Acknowledges receipt of a message by carrying the id of the received message.
 */
namespace Fentevo.Models.Cloud;


public class ReceiptConfirmation
{
    public ReceiptConfirmation(String receivedMessageId)
    {
        ReceivedMessageId = receivedMessageId;
    }
    public String ReceivedMessageId { get; set; }

}
