/*
 * Shows a modal picker of communication lines found by the hardware manager's discovery call. When
 * the form is first shown, and again on Search again, the Shown handler locks the buttons and
 * list, shows the progress panel and runs FindCommunicationLines on the UI thread. It then fills
 * one row per line, keeping the line object in the row's Tag. A double-click or Select copies the
 * tagged object of the selected row into selectedLine and closes with OK, while Cancel closes with
 * Cancel. The constructor taking the HardwareManager must be used, since the search reads hm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Fentevo.Application.Managers;
using PelmeRia.Manager;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
 
 
namespace DrameLio
{
    public partial class FindCommunicationLinesForm : Form
    {
        private StatusStrip statusStrip1;
        private Panel pnlButtons;
        private Button btnCancel;
        private ListView lstDiscoveredCommLines;
        private ColumnHeader colTransport;
        private ColumnHeader colAddress;
        private ColumnHeader colPort;
        private Panel pnlSearchProgress;
        private Label lslSearchInProgress;
        private ProgressBar searchProgressBar;
        private Button btnSelect;
        private Button btnSearchAgain;
        /// <summary>
        /// Assigned only by the second constructor; the Shown handler dereferences it to run the
        /// search.
        /// </summary>
        private HardwareManager hm;
        /// <summary>
        /// Result of the latest search, replaced on each run; each row in the list refers to one of
        /// its items through the row's Tag.
        /// </summary>
        public List<PelmeRiaDiscoveryCommunicationLine>
            discoveredLines;

        /// <summary>
        /// Set from the selected row's Tag when the user confirms; callers read it after ShowDialog
        /// returns OK.
        /// </summary>
        public PelmeRiaDiscoveryCommunicationLine
            selectedLine;


        /// <summary>
        /// Language code passed to TranslationManager for the captions and the row tooltip; both
        /// constructors set it to "en" unless another code is passed.
        /// </summary>
        public String language;

        public FindCommunicationLinesForm()
        {
            InitializeComponent();
            language = "en";
        }

        public FindCommunicationLinesForm(
            ref HardwareManager rhm, String lang = "en")
        {
            InitializeComponent();
            this.hm = rhm;
            this.StartPosition = FormStartPosition.CenterParent;
            this.language = lang;
        }


        private void FindCommunicationLinesForm_Shown(
            object sender,
            EventArgs e)
        {
            // Runs on every search, including Search again, each time passing the caption
            // currently shown as the default text.
            TranslateForm();
            // Buttons and list are disabled first so that clicks processed by DoEvents during the
            // search cannot start a second search or a selection.
            pnlButtons.Enabled = false;
            lstDiscoveredCommLines.Enabled = false;
            lstDiscoveredCommLines.Items.Clear();

            Application.UseWaitCursor = true;
            Cursor = Cursors.WaitCursor;
            pnlSearchProgress.Visible = true;
            searchProgressBar.Minimum = 0;
            searchProgressBar.Maximum = 100;
            searchProgressBar.Value = 0;
            // Lets the window paint the progress panel and wait cursor before the blocking search,
            // which runs on the UI thread.
            Application.DoEvents();
          

            discoveredLines
                = hm.FENVIRO.FindCommunicationLines();
            Application.DoEvents();

            pnlSearchProgress.Visible = false;
            Application.UseWaitCursor = false;
            Cursor = Cursors.Default;
            pnlButtons.Enabled = true;
            lstDiscoveredCommLines.Enabled = true;

            foreach (PelmeRiaDiscoveryCommunicationLine commLine
                     in discoveredLines)
            {
                // The first column is the transport's declared name. The second holds the USB
                // serial for USB lines and the IP for any other transport, so the Address column
                // mixes both kinds.
                ListViewItem li
                    = new ListViewItem(commLine.Transport.DeclaredName());

                switch (commLine.Transport)
                {
                    case PelmeRia.CommType.USB:
                        li.SubItems.Add(commLine.UsbSerial);
                        break;
                    default:
                        li.SubItems.Add(commLine.IP);
                        break;
                }

                li.SubItems.Add(commLine.Port.ToString());
                // The Tag keeps the discovery object itself, so the selection handler returns it
                // without looking it up again.
                li.Tag = commLine;
                li.ToolTipText = TranslationManager.Translate
                        ("blk:couble_click_to_select",
                        "Double click to select",
                        language);

                lstDiscoveredCommLines.Items.Add(li);
            }
            // Preselecting the first row lets Select confirm at once; with no results nothing is
            // selected and confirming keeps the dialog open.
            if (lstDiscoveredCommLines.Items.Count > 0)
            {
                lstDiscoveredCommLines.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Moves the bar and pumps messages so it repaints; Progress must lie within 0 to 100, the
        /// range set before each search, or ProgressBar throws. The message argument is not used.
        /// </summary>
        public void SearchProgressDelegateMethod(
            int Progress,
            String message)
        {
            searchProgressBar.Value = Progress;
            Application.DoEvents();
        }

        /// <summary>
        /// Also called by btnSelect_Click with null arguments, which works because neither argument
        /// is read.
        /// </summary>
        private void lstDiscoveredCommLines_MouseDoubleClick(
            object sender,
            MouseEventArgs e)
        {
       
            // MultiSelect is off, so at most one item is read. With no selection, the dialog
            // stays open and selectedLine is left as it was.
            if (lstDiscoveredCommLines.SelectedItems.Count == 0)
            {
                DialogResult = DialogResult.None;
                return;
            }
            foreach (ListViewItem li in lstDiscoveredCommLines.SelectedItems)
            {
                selectedLine
                    = (PelmeRiaDiscoveryCommunicationLine)li.Tag;
            }
            // OK followed by Close ends ShowDialog with this result, and the caller then reads
            // selectedLine.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it and returns Cancel to the caller.
            DialogResult = DialogResult.Cancel;
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            lstDiscoveredCommLines_MouseDoubleClick(null, null);
        }

        private void btnSearchAgain_Click(object sender, EventArgs e)
        {
            // Reruns the whole search through the Shown handler, which clears the list and
            // retranslates the captions itself.
            FindCommunicationLinesForm_Shown(null, null);
        }

        private void TranslateForm()
        {
            // Each caption is looked up by key, with the text currently shown passed as the
            // default, so an untranslated key keeps the designer's English caption.
            btnSelect.Text
                = TranslationManager.Translate
                    ("blk_select",
                    btnSelect.Text,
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
                 ("blk_search_in_progress",
                 lslSearchInProgress.Text,
                 language);


            colAddress.Text
                 = TranslationManager.Translate
                     ("blk_address",
                     colAddress.Text,
                     language);

            colTransport.Text
                = TranslationManager.Translate
                    ("blk_transport",
                    colTransport.Text,
                    language);

            colPort.Text
            = TranslationManager.Translate
                ("takit_communication_tcp_port",
                colPort.Text,
                language);

            this.Text
              = TranslationManager.Translate
                  ("blk_fentevo_communication_search",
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
