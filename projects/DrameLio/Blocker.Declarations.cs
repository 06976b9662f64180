/*
 * Declares the form's shared logger and the nested enums and delegate type that Blocker's other
 * partial parts use for admin actions, editor state and events periods.
 */
using System.Windows.Forms;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using PelmeRia;
using PelmeRia;
using log4net;
using log4net.Appender;
using log4net.Layout;
using System.Net.NetworkInformation;
using System.IO.Ports;
using Castle.ActiveRecord;
using Com.StellmanGreene.CSVReader;
namespace DrameLio
{
    public partial class Blocker : Form
    {
        /// <summary>
        /// One static logger for the Blocker form, named after the Program type rather than
        /// Blocker.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// None means no pending action; every other member names one add or update.
        /// </summary>
        private enum AdminActions
        {
            None,
            AddController,
            AddReader,
            AddUser,
            AddGroup,
            UpdateCommunication,
            UpdateController,
            UpdateReader,
            UpdateUser
        }

        private enum EditorState
        {
            Ready,
            Initializing,
            UpdatingEdits
        }

        /// <summary>
        /// The events periods in the order TranslateForm fills ddlEventsPeriod, so a value is the
        /// index of its item.
        /// </summary>
        private enum enumEventsPeriod
        {
            MONTH,
            WEEK,
            DAY,
            CUSTOM
        }

        /// <summary>
        /// Matches any parameterless method that returns a User.
        /// </summary>
        public delegate User NextUserDelegate();


    }
}
