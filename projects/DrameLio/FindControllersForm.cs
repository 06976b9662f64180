/*
 * Runs a controller search over one configured communication line and lets the user pick which of
 * the found controllers to add. The Shown handler, which Search again also reruns, converts the
 * Communication settings into a discovery line. It then calls FindControllers on the UI thread
 * with a progress callback that drives the bar, and lists each controller with its object kept in
 * the row Tag. Add selected and Add all copy the tagged objects into controllersToAdd and close
 * with OK, and the caller reads that list. Captions are translated once, in the constructor that
 * also receives the Communication and HardwareManager the search needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using PelmeRia.Manager;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Translations;
 
namespace DrameLio
{
    public partial class FindControllersForm : Form
    {
        private StatusStrip statusStrip1;
        private Panel pnlButtons;
        private Button btnSearchAgain;
        /// <summary>
        /// Closes the dialog through the Cancel DialogResult set in the designer; it has no Click
        /// handler.
        /// </summary>
        private Button btnCancel;
        private Button btnAddAll;
        private Button btnAddSelected;
        private ListView lstDiscoveredControllers;
        private ColumnHeader colModel;
        private ColumnHeader colAddress;
        private ColumnHeader colVersion;
        private Panel pnlSearchProgress;
        private ProgressBar searchProgressBar;
        private Label lslSearchInProgress;

        /// <summary>
        /// Settings of the line to search; the Shown handler turns its Type and named parameters
        /// into a discovery line.
        /// </summary>
        private Communication CommLine;

        /// <summary>
        /// Each Add button rebuilds this as a fresh list; it stays null if the dialog is cancelled
        /// before any Add.
        /// </summary>
        public List<PelmeRiaDiscoveryController>
            controllersToAdd;
         
        private HardwareManager hm;
        private String language;
        
        public FindControllersForm()
        {
            InitializeComponent();
        }

        public FindControllersForm(
            Communication comm,
            ref HardwareManager rhm,
            String lang = "en")
        {
            InitializeComponent();
            this.CommLine = comm;
            this.hm = rhm;
            this.StartPosition = FormStartPosition.CenterParent;
            this.language = lang;
            // Captions are translated once, at construction; rerunning the search does not call
            // TranslateForm again.
            TranslateForm();

        }

        private void FindControllersForm_Shown(object sender, EventArgs e)
        {
            PelmeRiaDiscoveryCommunicationLine
            hardwareDiscoveryCommunicationLine
            = new PelmeRiaDiscoveryCommunicationLine();

            // TCP settings map to the Socket transport with Host and Port. Serial reads its COM
            // port name from the same "Port" parameter, and USB uses the serial number. Any other
            // type leaves Transport at its default value.
            switch (CommLine.Type)
            {
                case PelmeRia.CommType.TCP:
                    hardwareDiscoveryCommunicationLine.Transport
                        = PelmeRia.CommType.Socket;
                    hardwareDiscoveryCommunicationLine.IP
                       = CommLine.GetParameterValue("Host");
                    // Convert.ToUInt16 turns "502" into 502 and a null string into 0. It throws
                    // FormatException on a non-numeric port and OverflowException on values such
                    // as "70000".
                    hardwareDiscoveryCommunicationLine.Port
                        = Convert.ToUInt16(CommLine.GetParameterValue("Port"));
                    break;

                case PelmeRia.CommType.Serial:
                    hardwareDiscoveryCommunicationLine.Transport
                        = PelmeRia.CommType.Serial;
                    hardwareDiscoveryCommunicationLine.ComPort
                        = CommLine.GetParameterValue("Port");
                    break;

                case PelmeRia.CommType.USB:
                    hardwareDiscoveryCommunicationLine.Transport
                       = PelmeRia.CommType.USB;
                    hardwareDiscoveryCommunicationLine.UsbSerial
                       = CommLine.GetParameterValue("USBSerialNumber");
                    break;
            }
            // The Protocol parameter must name a CommunicationProtocol member, case-sensitively,
            // or be a number; otherwise Enum.Parse throws before the UI is locked and the search
            // never starts.
            hardwareDiscoveryCommunicationLine.Protocol
                = (PelmeRia.CommunicationProtocol)Enum.Parse(typeof(PelmeRia.CommunicationProtocol), CommLine.GetParameterValue("Protocol"));

            pnlButtons.Enabled = false;
            lstDiscoveredControllers.Enabled = false;
            lstDiscoveredControllers.Items.Clear();

            Application.UseWaitCursor = true;
            Cursor = Cursors.WaitCursor;
            pnlSearchProgress.Visible = true;

            // Wraps SearchProgressDelegateMethod as the callback. The TaskProgress lambda below
            // copies only the Progress value into a new OperationProgress, so nothing else from
            // the task state reaches the bar.
            OperationProgress.OnProgress
                OperationProgressDelegateMethodRef =
                new Fentevo.FentevoLib.Utils.OperationProgress.OnProgress
                    (
                    SearchProgressDelegateMethod
                    );
            searchProgressBar.Minimum = 0;
            searchProgressBar.Maximum = 100;
            searchProgressBar.Value = 0;
            // Lets the progress panel and wait cursor paint before FindControllers blocks the UI
            // thread.
            Application.DoEvents();

            List<PelmeRiaDiscoveryController>
                discoveredControllers
                    = hm.FENVIRO.FindControllers(
                        hardwareDiscoveryCommunicationLine,
                        true,
                        new TaskProgress(state => OperationProgressDelegateMethodRef(new OperationProgress { Progress = state.Progress })));
            Application.DoEvents();

            pnlSearchProgress.Visible = false;
            Application.UseWaitCursor = false;
            Cursor = Cursors.Default;
            pnlButtons.Enabled = true;
            lstDiscoveredControllers.Enabled = true;

            // Rows show model, address and version in the designer's column order; the Tag keeps
            // the controller object that the Add buttons read back.
            foreach (PelmeRiaDiscoveryController controllerDesc
                in discoveredControllers)
            {
                ListViewItem li
                    = new ListViewItem(controllerDesc.Model);
                li.SubItems.Add(controllerDesc.Address.ToString());
                li.SubItems.Add(controllerDesc.VersionString);
                li.Tag = controllerDesc;
                lstDiscoveredControllers.Items.Add(li);
            }
            // Preselecting the first row lets Add selected return it without a click; an empty
            // result leaves nothing selected.
            if (lstDiscoveredControllers.Items.Count > 0)
            {
                lstDiscoveredControllers.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Called through the callback during FindControllers. The value must stay within 0 to 100
        /// or ProgressBar throws, and DoEvents repaints the bar while the search still holds the UI
        /// thread.
        /// </summary>
        public void SearchProgressDelegateMethod(
            OperationProgress progress)
        {
            searchProgressBar.Value = progress.Progress;
            Application.DoEvents();
        }
 
        /// <summary>
        /// The designer leaves MultiSelect at its default, so several controllers can be returned.
        /// With none selected, the result is an empty list and the dialog still closes with OK.
        /// </summary>
        private void btnAddSelected_Click(object sender, EventArgs e)
        {
            controllersToAdd
                = new List<PelmeRiaDiscoveryController>();

            foreach (ListViewItem li in lstDiscoveredControllers.SelectedItems)
            {
                controllersToAdd.Add(
                    (PelmeRiaDiscoveryController)li.Tag);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Takes every row in display order regardless of selection; an empty search gives an empty
        /// list with OK.
        /// </summary>
        private void btnAddAll_Click(object sender, EventArgs e)
        {
            controllersToAdd
                = new List<PelmeRiaDiscoveryController>();

            foreach (ListViewItem li in lstDiscoveredControllers.Items)
            {
                controllersToAdd.Add(
                    (PelmeRiaDiscoveryController)li.Tag);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnSearchAgain_Click(object sender, EventArgs e)
        {
            lstDiscoveredControllers.Items.Clear();
            // Rebuilds the discovery line from the same CommLine and reruns the search with the
            // same HardwareManager.
            FindControllersForm_Shown(null, null);
        }

        /// <summary>
        /// Each caption is looked up by key with its current designer text passed as the default,
        /// so an untranslated key keeps the English caption.
        /// </summary>
        private void TranslateForm()
        {
            btnAddSelected.Text
                = TranslationManager.Translate
                    ("blk_add_selected",
                    btnAddSelected.Text,
                    language);

            btnAddAll.Text
              = TranslationManager.Translate
                  ("blk_add_all",
                  btnAddAll.Text,
                  language);

            btnSearchAgain.Text
               = TranslationManager.Translate
                   ("blk_search_again",
                   btnSearchAgain.Text,
                   language);

            btnCancel.Text
               = TranslationManager.Translate
                   ("mm_cancel",
                   btnCancel.Text,
                   language);

            lslSearchInProgress.Text
                = TranslationManager.Translate
                    ("blk_controler_search_in_progress",
                    lslSearchInProgress.Text,
                    language);


            colModel.Text
                 = TranslationManager.Translate
                     ("blk_model",
                     colModel.Text,
                     language);

            colAddress.Text
                 = TranslationManager.Translate
                     ("blk_address",
                     colAddress.Text,
                     language);

            colVersion.Text
                = TranslationManager.Translate
                    ("blk_version",
                    colVersion.Text,
                    language);

            this.Text
              = TranslationManager.Translate
                  ("blk_fentevo_controller_search",
                  this.Text,
                  language);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it has been assigned; the base call then releases
            // the form and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
    }
}
