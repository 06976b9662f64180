/*
 * Runs a FentevoOperationBase as a background task and mirrors its state into the task's
 * BackgroundTaskReport for the client. The constructor hooks progressDelegate into the operation's
 * OnProgress callback and installs BackgroundTaskFunctionWorker as the task body. The worker then
 * polls the operation until it completes and picks Finished, Failed or Canceled. Progress
 * callbacks and the worker both write to the shared Report, and each reads the other's status or
 * exit code. For finger enrollment, Finished copies the captured template into the task data and
 * the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Manager;
using Fentevo.Application.Managers; //FOR BackgroundTaskReport
using System.Drawing;
using System.Drawing.Imaging;
using Fentevo.Domain;
using Fentevo.FentevoLibEX;

namespace Fentevo.Application.Managers
{
    public class BackgroundTaskPelmeRiaOperation : BackgroundTask
    {
        FentevoOperationBase Operation;
        string MessagePending, MessageActive, MessageCompleted, MessageFailed, MessageCanceled;

        /// <summary>
        /// Key and IV are used only to encrypt the debug image copy in Finished, and all instances
        /// share them.
        /// </summary>
        private static byte[] AesKey = new byte[32];
        private static byte[] AesIV = new byte[16];

        // Sets up BackgroundTask and OperationProgress objects in order to give callback actions to operation and serialise
        // progress reporting to client
        public BackgroundTaskPelmeRiaOperation(FentevoOperationBase operation, string name, string messagePending, string messageActive, string messageCompleted, string messageFailed,
            string messageCanceled, string typeName, string sessionId, object data = null) : base(sessionId, null)
        {
            this.Report.Name = name;
            this.Operation = operation;

            // From here on, each progress update from the operation runs progressDelegate, which
            // merges it into Report.Progress and forwards it to this task's OnProgress.
            this.Operation.OnProgress = progressDelegate;

            // Messages describing the state of the task
            this.MessagePending = messagePending;
            this.MessageActive = messageActive;
            this.MessageCompleted = messageCompleted;
            this.MessageFailed = messageFailed;
            this.MessageCanceled = messageCanceled;

            this.Report.Message = this.MessagePending;
            this.Report.User = "System";
            this.Report.TypeName = typeName;

            // Set custom data for BackgroundTask
            if (data != null) this.Data = data;

            // The report starts with the operation's own progress object, and progressDelegate
            // later updates its fields.
            this.Report.Progress = operation.Progress;

            // The worker becomes the task body here, since the base constructor was given null for
            // it.
            this.TaskFunction = this.BackgroundTaskFunctionWorker;
        }

        // Polls the operation until it is completed and sets the task state according to the operation status
        public void BackgroundTaskFunctionWorker(object task)
        {
            this.Report.Message = this.MessageActive;

            // Polls every 200 ms until the operation completes or a stop is signalled, blocking
            // its thread the whole time.
            while (true)
            {
                if (Operation.IsCompleted())
                {
                    if (Operation.Status == FentevoOperationBase.STATUS_OK)
                    {
                        // An ExitCode of -1 left by progressDelegate marks a warning, and it turns
                        // an otherwise OK completion into failure. For example, STATUS_OK after a
                        // last update with exit code -1 ends as Failed with MessageFailed.
                        if (Report.Progress.ExitCode != -1)
                        {
                            // Status is set to Completed before Finished runs, and Finished can
                            // still switch it to Failed.
                            this.Report.TaskStatus = BackgroundTaskReport.Status.Completed;
                            this.Report.Message = this.MessageCompleted;
                            this.Finished();
                        }
                        else
                        {
                            this.Report.TaskStatus = BackgroundTaskReport.Status.Failed;
                            this.Report.Message = this.MessageFailed;
                            this.Failed();
                        }
                    }
                    else if (Operation.Status == FentevoOperationBase.STATUS_ERROR)
                    {
                        this.Report.TaskStatus = BackgroundTaskReport.Status.Failed;
                        this.Report.Message = this.MessageFailed;
                        this.Failed();
                    }
                    else
                    {
                        // Any status other than STATUS_OK or STATUS_ERROR is treated as a cancel.
                        this.Report.TaskStatus = BackgroundTaskReport.Status.Canceled;
                        this.Report.Message = this.MessageCanceled;
                        this.Canceled();
                    }
                    break;
                }
                // Controlled background task cancelation
                if (SignalStop)
                {
                    // A stop leaves the loop without touching status or message. The flag is
                    // cleared so it is not seen again.
                    SignalStop = false;
                    break;
                }

                System.Threading.Thread.Sleep(200);
            }
        }

        // Collects the result of a finger enrollment operation into the task data and the session
        public override void Finished()
        {
            // Dispatches on the runtime type's simple name, and every other operation type goes
            // straight to base.Finished.
            switch (Operation.GetType().Name)
            {
                case "FentevoOperationEnrollFinger":
                    try
                    {
                        FentevoOperationEnrollFinger eop = (FentevoOperationEnrollFinger)Operation;
                        // Data must be the FingerTemplate passed to the constructor. Otherwise
                        // this cast throws and the task is reported failed.
                        FingerTemplate fp = (FingerTemplate)this.Data;

                        fp.Image = eop.GetImage();
                        fp.Template = eop.GetTemplate();
                        fp.TemplateSize = eop.GetTemplateSize();
                        fp.TemplateType = eop.GetTemplateType();
                        fp.Changed = true;
                        // Store fingerprint in session to have it available to client if it is operating in non-blocking mode
                        Session session = SessionManager.GetSessionObject(this.GetSessionId());
                        if (session != null)
                        {
                            session.EnrolledFingerprint = fp;
                        }

                        // At debug level 10 or above, the captured image is PNG-encoded,
                        // AES-encrypted with the static key and IV, and stored as base64 in
                        // Validator.
                        if (CodeksConfigManager.DebugLevel >= 10 && fp.Image != null)
                        {
                            byte[] imageBytes = Fentevo.FentevoLib.Utils.JUtils.ImageToByteArray(fp.Image, ImageFormat.Png);
                            byte[] encryptedImageBytes = Crypto.JEncryptAES(imageBytes, AesKey, AesIV);
                            fp.Validator = Convert.ToBase64String(encryptedImageBytes);
                        }
                    } catch (Exception)
                    {
                        // Any exception in the enrollment block, including from the session
                        // lookup, marks the task failed and returns, so base.Finished is skipped.
                        this.Report.TaskStatus = BackgroundTaskReport.Status.Failed;
                        this.Report.Message = this.MessageFailed;
                        this.Failed();
                        return;
                    }
                    break;
                default:
                    break;
            }
            

            base.Finished();
        }
        
        // Monitor configured OperationProgress to front change in progress of the operation
        void progressDelegate(OperationProgress progress){
            Console.WriteLine("BG task progress: " + progress.Progress + " exit code:" 
                + progress.ExitCode);

            this.Report.Progress.Progress = progress.Progress;
            // Values up to 100 count as ordinary progress: messages are appended and only a -1
            // warning exit code is carried over. Above 100, the operation's exit code and message
            // are copied as they are. For example, 101 with exit code 0 sets ExitCode 0.
            if (this.Report.Progress.Progress <= 100)
            {
                // A valid progress report got to have at least one progress message
                if (Report.Progress.ProgressMessages == null)
                    Report.Progress.ProgressMessages = new List<string>();
                // Add message from operation
                if (progress.ProgressMessages != null && progress.ProgressMessages.Count > 0)
                    this.Report.Progress.ProgressMessages.AddRange(progress.ProgressMessages);
                // Treat warning state (exitCode == -1) of operation
                if (progress.ExitCode == -1)
                {
                    this.Report.Progress.ExitCode = -1;
                    this.Report.Progress.ExitMessage = progress.ExitMessage;
                }
            }
            else
            {
                this.Report.Progress.ExitCode = progress.ExitCode;
                this.Report.Progress.ExitMessage = progress.ExitMessage;
            }
            
            // Is it completion
            if (this.Report.TaskStatus == BackgroundTaskReport.Status.Completed)
            {
                // Use warning exit code and message from operation
                if (progress.ExitCode == -1)
                {
                    this.Report.Progress.ExitCode = -1;
                    this.Report.Progress.ExitMessage = progress.ExitMessage;
                }
                // Success
                else
                {
                    // Once the task is Completed, any exit code other than -1 becomes 0 with
                    // csm_success, whatever the operation sent.
                    this.Report.Progress.ExitCode = 0;
                    this.Report.Progress.ExitMessage = "csm_success";
                }
                // A Completed task always reports 100 percent, whatever value was copied above.
                this.Report.Progress.Progress = 100;
            }
            // Failed
            else if (this.Report.TaskStatus == BackgroundTaskReport.Status.Failed)
            {
                // A Failed task drops the operation's exit code and message and reports a fixed -1
                // and csm_unknown_error at 100 percent.
                this.Report.Progress.ExitCode = -1;
                this.Report.Progress.ExitMessage = "csm_unknown_error";
                this.Report.Progress.Progress = 100;
            }

            if (this.OnProgress != null)
            {
                // Forwards the operation's own progress object, not the merged Report.Progress.
                this.OnProgress(progress);
            }
        }
    }
}
