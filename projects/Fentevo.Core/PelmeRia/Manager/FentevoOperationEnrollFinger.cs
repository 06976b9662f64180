/*
 * Defines the base for finger-template operations, which records the target controller id, and the
 * enroll operation built on it. Enrollment asks the controller to enroll one finger for a user at
 * a template position, passing the operation's Progress. The returned template is kept in the
 * inherited Template field for the caller. On a ZK_SOLO4C_ONLINE controller it then polls until
 * the device reports it has left enrollment mode.
 */
using Fentevo;
using Fentevo.FentevoLib.Definitions;
using PelmeRia.Definitions;
using PelmeRia.Manager;
using System.Diagnostics;

namespace PelmeRia.Manager
{
    public class FentevoFingerOperations : FentevoOperationBase
    {
        public PelmeRiaFingerTemplate Template; //used with enroll

        public FentevoFingerOperations(int contollerId) : base()
        {
            ControllerId = contollerId;
        }
    }

    public class FentevoOperationEnrollFinger : FentevoFingerOperations
    {
        int UserId;
        int UserReferenceId;
        FingerNames Finger;
        int Position;

        public FentevoOperationEnrollFinger(
            int contollerId, 
            int userId, 
            int userReferenceId, 
            FingerNames finger, 
            int position)
            : base(contollerId)
        {
            UserId = userId;
            UserReferenceId = userReferenceId;
            Finger = finger;
            Position = position;
        }

        public override object Do(IFentevoController controller)
        {
            Template = controller.EnrollFinger(UserId, UserReferenceId, Finger, Position, Progress);

            if (controller.ToDiscovery().Type == ControllerType.ZK_SOLO4C_ONLINE)
            {
                // The 60000 ms limit bounds the wait if the device stays in enrollment mode; on
                // timeout the method still returns normally.
                Stopwatch stopwatch = Stopwatch.StartNew();
                //Wait till the device goes out of the enrollment mode
                while (stopwatch.IsRunning && stopwatch.ElapsedMilliseconds < 60000 && ((PelmeRia.Controllers.ZK.ZKProSDK)controller).GetControllerObjectState().isEnrollingFinger)
                {
                    // New events are pulled on each 50 ms pass while waiting.
                    controller.GetNewEvents();
                    Thread.Sleep(50);
                }
            }
            return ("Enroll finger");
        }
    }
}
