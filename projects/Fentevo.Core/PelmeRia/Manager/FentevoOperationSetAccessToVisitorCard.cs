/*
 * Copies access rights from a source card to a destination card through the controller. It also
 * passes a no-access card, an optional validity window and an optional lost flag, all left null by
 * default.
 */
using Fentevo;

namespace PelmeRia.Manager
{
    public class FentevoOperationSetAccessToVisitorCard : FentevoOperationBase
    {
        string SourceCard;
        string DestinationCard;
        string NoAccessCard;
        DateTime? ValidFrom;
        DateTime? ValidTo;
        bool? IsLost;

        public FentevoOperationSetAccessToVisitorCard(int controllerId, string sourceCard, string destinationCard, string noAccessCard, DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null)
        {
            ControllerId = controllerId;
            SourceCard = sourceCard;
            DestinationCard = destinationCard;
            NoAccessCard = noAccessCard;
            ValidFrom = validFrom;
            ValidTo = validTo;
            IsLost = isLost;
        }

        public override object Do(IFentevoController controller)
        {
            // A false result fails the progress and returns a failure message instead of throwing,
            // so callers must check Progress or the returned text.
            if (!controller.CopyUserAccess(SourceCard, DestinationCard, NoAccessCard, ValidFrom, ValidTo, IsLost))
            {
                Progress.Fail();

                return "Setting access failed";
            }

            Progress.Complete();

            return ("Access set to visitor card");
        }
    }
}
