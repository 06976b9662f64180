using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Manager;

namespace CodeksServiceManager.SimpleHardwareEditor
{
  public partial class FindCommunicationLinesForm : Form
    {
        /// <summary>
        /// Set only by the constructor that takes a HardwareManager; the search on Shown needs it.
        /// </summary>
        HardwareManager hm;
        public List<PelmeRiaDiscoveryCommunicationLine> discoveredLines;
        /// <summary>
        /// Holds the Tag of the selected row once Select or a double-click closes the dialog; with
        /// no row selected it keeps its earlier value.
        /// </summary>
        public PelmeRiaDiscoveryCommunicationLine selectedLine;

        public bool isFirstRun = false; //Specifies whether this is the first run of the program. If, yes and there is only one communication port device it's automaticaly selected.

        public FindCommunicationLinesForm()
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        public FindCommunicationLinesForm(ref HardwareManager rhm)
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterScreen;
            hm = rhm;
        }

        private void FindCommunicationLinesForm_Shown(object sender, EventArgs e)
        {
            pnlButtons.Enabled = false; //Disable buttons
            lstDiscoveredCommLines.Enabled = false; //Disable list view
            lstDiscoveredCommLines.Items.Clear();

            Application.UseWaitCursor = true;
            this.Cursor = Cursors.WaitCursor;

            pnlSearchProgress.Visible = true;
            searchProgressBar.Minimum = 0;
            searchProgressBar.Maximum = 100;
            searchProgressBar.Value = 0;

            // Lets the disabled controls, the progress panel and the wait cursor paint before the
            // blocking search starts.
            Application.DoEvents();

            // Runs synchronously on the UI thread, so the form waits here until the list comes
            // back.
            discoveredLines = hm.FENVIRO.FindCommunicationLines(); //Search discovery lines now

            Application.DoEvents();

            pnlSearchProgress.Visible = false;

            Application.UseWaitCursor = false;
            this.Cursor = Cursors.Default;

            pnlButtons.Enabled = true; //Enable back the buttons
            lstDiscoveredCommLines.Enabled = true;

            //Populate list view with found discovery comm lines
            int numCommPorts = 0;
            int numNetLines = 0;
            foreach (PelmeRiaDiscoveryCommunicationLine dcl in discoveredLines)
            {
                ListViewItem item = new ListViewItem(dcl.Transport.DeclaredName()); //Transport type is always on the first column.

                switch (dcl.Transport)
                {
                    case PelmeRia.CommType.Serial:
                        item.SubItems.Add(dcl.ComPort); //Comm port is on the second column
                        // The empty cell keeps every row at three subitems, matching the three
                        // columns.
                        item.SubItems.Add(string.Empty); //Third column has no value
                        // USB serial lines are counted as comm ports together with plain serial
                        // ones.
                        numCommPorts++;
                        break;

                    case PelmeRia.CommType.UsbSerial:
                        item.SubItems.Add(dcl.UsbSerial); //USB Serial Number is on the second column
                        item.SubItems.Add(string.Empty); //Third column has no value
                        numCommPorts++;
                        break;

                    case PelmeRia.CommType.Net:
                        item.SubItems.Add(dcl.IP); //IP Address is on the second column
                        item.SubItems.Add(dcl.Port.ToString()); //Port is on the third column
                        numNetLines++;
                        break;
                }
                item.Tag = dcl; //the discovery comm line is behind the scene attached as tag
                item.ToolTipText = "Double click to select";
                lstDiscoveredCommLines.Items.Add(item);
            }

            if (lstDiscoveredCommLines.Items.Count > 0)
            {
                lstDiscoveredCommLines.Items[0].Selected = true;
            }

            //Automatically select the only discovery comm line (if there is only one of course and this is the first run) - according to customers request!!!
            if (isFirstRun == true && numCommPorts == 1)
            {
                foreach (ListViewItem item in lstDiscoveredCommLines.Items)
                {
                    PelmeRiaDiscoveryCommunicationLine dcl = (PelmeRiaDiscoveryCommunicationLine)item.Tag;
                    if (dcl.Transport == PelmeRia.CommType.UsbSerial)
                    {
                        item.Selected = true;
                        // With MultiSelect off, selecting this row clears the preselected first
                        // row, so the Select handler reads this line and closes the dialog with
                        // OK.
                        this.btnSelect_Click(null, null);
                    }
                }
            }
            else if (isFirstRun == true && numNetLines == 1)
            {
                // Tried only when the serial and USB count is not exactly one.
                foreach (ListViewItem item in lstDiscoveredCommLines.Items)
                {
                    PelmeRiaDiscoveryCommunicationLine dcl = (PelmeRiaDiscoveryCommunicationLine)item.Tag;
                    if (dcl.Transport == PelmeRia.CommType.Net)
                    {
                        item.Selected = true;
                        this.btnSelect_Click(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// The value must stay within 0 to 100, the bar's range, or ProgressBar throws.
        /// </summary>
        public void SearchProgressDelegateMethod(int Progress, string message)
        {
            this.searchProgressBar.Value = Progress;
            Application.DoEvents();
        }

        private void lstDiscoveredCommLines_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            //Get selected item if any
            foreach (ListViewItem item in lstDiscoveredCommLines.SelectedItems)
            {
                this.selectedLine = (PelmeRiaDiscoveryCommunicationLine)item.Tag;
            }

            // Select is set in the designer to DialogResult Cancel, which a button applies before
            // raising Click; this assignment overrides it, so OK is what the caller sees.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            lstDiscoveredCommLines_MouseDoubleClick(null, null);
        }

        private void btnSearchAgain_Click(object sender, EventArgs e)
        {
            // Reruns the whole search; the Shown handler clears the list itself.
            FindCommunicationLinesForm_Shown(null, null);
        }
    }
}
