/*
 * Carries an operation's progress value, exit code and messages, serialised as XML attributes plus
 * one element, and starts out marked in progress.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.FentevoLib.Utils
{
  public class OperationProgress
  {
    public const int ExitCodeOK         =  0;
    public const int ExitCodeInProgress =  1;
    public const int ExitCodeFailed     = -1;

    [XmlAttribute("systemmessage")]
    public string SystemMessage = null;

    /// <summary>
    /// A new instance reports in progress, yet its exit message is already the success text.
    /// </summary>
    public OperationProgress()
    {
      Progress    = 0;
      ExitCode    = ExitCodeInProgress;
      ExitMessage = "csm_success";
    }

    [XmlAttribute("progressvalue")]
    public int Progress { get; set; }

    [XmlAttribute("exitcode")]
    public int ExitCode { get; set; }

    [XmlAttribute("exitmessage")]
    public string ExitMessage { get; set; }

    /// <summary>
    /// The constructor leaves this list null until a caller assigns it.
    /// </summary>
    [XmlElement("progressmessages")]
    public List<string> ProgressMessages { get; set; }

    public delegate void OnProgress(OperationProgress progress);
  }
}
