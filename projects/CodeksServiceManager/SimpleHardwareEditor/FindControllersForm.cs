using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Fentevo.FentevoLib.Utils;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using PelmeRia.Manager;

namespace CodeksServiceManager.SimpleHardwareEditor
{
    public partial class FindControllersForm : Form
    {
        Fentevo.Domain.Communication CommLine;
        HardwareManager hm;
        /// <summary>
        /// Null until Add selected or Add all runs; each of them replaces it with a new list.
        /// </summary>
        public List<PelmeRiaDiscoveryController> controllersToAdd;

        public bool isFirstRun = false; //Specifies whether this is the first run of the program. If, yes and controllers are discovered they are all automatically selected

        public FindControllersForm()
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        public FindControllersForm(Fentevo.Domain.Communication comm, ref HardwareManager rhm)
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterScreen;

            // The line to search; only this constructor sets it and hm, both needed when the form
            // is shown.
            CommLine = comm;
            hm = rhm;
        }

        private void FindControllersForm_Shown(object sender, EventArgs e)
        {
            pnlButtons.Enabled = false; //Disable buttons
            lstDiscoveredControllers.Enabled = false; //Disable list view
            lstDiscoveredControllers.Items.Clear();

            Application.UseWaitCursor = true;
            this.Cursor = Cursors.WaitCursor;

            pnlSearchProgress.Visible = true;
            // The search reports progress through this callback, which moves the bar.
            TaskProgress progress = new TaskProgress(this.SearchProgressDelegateMethod);
            searchProgressBar.Minimum = 0;
            searchProgressBar.Maximum = 100;
            searchProgressBar.Value = 0;

            Application.DoEvents();

            // Only controllers of kind Space are kept; others found on the line never reach the
            // list.
            List<PelmeRiaDiscoveryController> discovered = hm.FENVIRO.FindControllers(HardwareRepository.CommunicationToDiscovery(CommLine), progress).FindAll(c => c.Kind == PelmeRia.ControllerKind.Space); //Search controllers and get found ones

            Application.DoEvents();

            pnlSearchProgress.Visible = false;
        
            Application.UseWaitCursor = false;
            this.Cursor = Cursors.Default;

            pnlButtons.Enabled = true; //Enable back the buttons
            lstDiscoveredControllers.Enabled = true;

            //Populate list view with found controllers
            foreach (PelmeRiaDiscoveryController dhc in discovered)
            {
                ListViewItem item = new ListViewItem(dhc.Model); //Model is always on the first column.
                item.SubItems.Add(dhc.Address.ToString()); //Address is on the second column
                item.SubItems.Add(dhc.VersionString); //Version is on the third column
                item.Tag = dhc; //the discovery controller is behind the scene attached as tag
                lstDiscoveredControllers.Items.Add(item);
            }

            if (lstDiscoveredControllers.Items.Count > 0)
            {
                // MultiSelect is left at its default, so Add selected can return several rows;
                // only the first is preselected.
                lstDiscoveredControllers.Items[0].Selected = true;
            }

            //Automatically add ALL controlles if this is the first time the person uses the program and any controller is found according to customers request
            if (isFirstRun == true && lstDiscoveredControllers.Items.Count > 0)
            {
                // Closes the dialog with OK from inside the Shown handler, handing back every
                // listed controller.
                btnAddAll_Click(null, null);
            }
        }

        /// <summary>
        /// state.Progress must stay within 0 to 100, the bar's range, or ProgressBar throws.
        /// </summary>
        public void SearchProgressDelegateMethod(TaskState state)
        {
            searchProgressBar.Value = state.Progress;
            Application.DoEvents();
        }

        private void btnAddSelected_Click(object sender, EventArgs e)
        {
            // With no row selected this stays an empty list, and the dialog still closes with OK.
            controllersToAdd = new List<PelmeRiaDiscoveryController>();
            foreach (ListViewItem item in lstDiscoveredControllers.SelectedItems)
            {
                controllersToAdd.Add((PelmeRiaDiscoveryController)item.Tag);
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnAddAll_Click(object sender, EventArgs e)
        {
            controllersToAdd = new List<PelmeRiaDiscoveryController>();
            foreach (ListViewItem item in lstDiscoveredControllers.Items)
            {
                controllersToAdd.Add((PelmeRiaDiscoveryController)item.Tag);
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnSearchAgain_Click(object sender, EventArgs e)
        {
            lstDiscoveredControllers.Items.Clear();
            FindControllersForm_Shown(null, null);
        }
    }
}
