/*
 * Edits a controller's IPv4 network parameters in a dialog. The constructor loads each stored
 * parameter into the fields. Save writes them back through HardwareRepository and then sends the
 * same values to the device through HardwareManager, waiting on each operation in turn so the
 * settings update finishes before the commit.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Utils;
using PelmeRia;
using PelmeRia.Manager;
using Fentevo.FentevoLib.Translations;

namespace DrameLio
{
	public partial class BlockerNetSettings : Form
	{
		/// <summary>
		/// Set once by the constructor; its Id keys every stored parameter and device operation on
		/// Save.
		/// </summary>
		public Controller controller;

		public BlockerNetSettings(Controller ctrlr)
		{
			InitializeComponent();
			StartPosition = FormStartPosition.CenterParent;
			
			controller = ctrlr;
			txtIPAddress.Text = controller.GetParameterValue("IPV4Address");
			txtNetmask.Text = controller.GetParameterValue("IPV4Netmask");
			txtGateway.Text = controller.GetParameterValue("IPV4Gateway");
			txtDNS1.Text = controller.GetParameterValue("IPV4DNS1");
			txtDNS2.Text = controller.GetParameterValue("IPV4DNS2");

			// Convert.ToDecimal throws FormatException on non-numeric text. Clamping is needed
			// because NumericUpDown.Value throws outside Minimum to Maximum; the timeout box keeps
			// the default Minimum of 0, so a stored 70000 shows as 64000.
			decimal value1 = Convert.ToDecimal(controller.GetParameterValue("IPV4NetTimeout"));
			if (value1 > nudNetTimeout.Maximum)
				value1 = nudNetTimeout.Maximum;
			if (value1 < nudNetTimeout.Minimum)
				value1 = nudNetTimeout.Minimum;
			nudNetTimeout.Value = value1;

			// The port box allows 100 to 64000, so a stored 80 is shown, and later saved, as 100.
			decimal value2 = Convert.ToDecimal(controller.GetParameterValue("IPV4NetPort"));
			if (value2 > nudNetPort.Maximum)
				value2 = nudNetPort.Maximum;
			if (value2 < nudNetPort.Minimum)
				value2 = nudNetPort.Minimum;
			nudNetPort.Value = value2;

			// Only the exact text "true" checks the box; "True" or an empty value leaves it
			// unchecked.
			chkNetEnable.Checked = (controller.GetParameterValue("IPV4NetEnable") == "true");

		}

		/// <summary>
		/// Cancelling holds focus in the address box while the text fails IsValidIP.
		/// </summary>
		private void txtIPAddress_Validating(object sender, CancelEventArgs e)
		{
			if(!Validators.IsValidIP(txtIPAddress.Text))
			{
				e.Cancel = true;
				errorProvider.SetError(txtIPAddress, "Not a valid TCP/IP address");
			}
		}

		/// <summary>
		/// Runs before the OK DialogResult closes the dialog. Storage is written first, so it holds
		/// the new values even if a device call afterwards fails or throws.
		/// </summary>
		private void btnSave_Click(object sender, EventArgs e)
		{
			HardwareRepository.UpdateControllerParameter(controller.Id, "IPV4Address", txtIPAddress.Text);
			HardwareRepository.UpdateControllerParameter(controller.Id, "IPV4Netmask", txtNetmask.Text);
			HardwareRepository.UpdateControllerParameter(controller.Id, "IPV4Gateway", txtGateway.Text);
			HardwareRepository.UpdateControllerParameter(controller.Id, "IPV4DNS1", txtDNS1.Text);
			HardwareRepository.UpdateControllerParameter(controller.Id, "IPV4DNS2", txtDNS2.Text);
			HardwareRepository.UpdateControllerParameter(controller.Id, "IPV4NetTimeout", nudNetTimeout.Value.ToString());
			HardwareRepository.UpdateControllerParameter(controller.Id, "IPV4NetPort", nudNetPort.Value.ToString());
			HardwareRepository.UpdateControllerParameter(controller.Id, "IPV4NetEnable", (chkNetEnable.Checked ? "true" : "false"));

            FentevoData jtData = new FentevoData();
			jtData.Add("IPV4Address", txtIPAddress.Text);
			jtData.Add("IPV4Netmask", txtNetmask.Text);
			jtData.Add("IPV4Gateway", txtGateway.Text);
			jtData.Add("IPV4DNS1", txtDNS1.Text);
			jtData.Add("IPV4DNS2", txtDNS2.Text);
			jtData.Add("IPV4NetTimeout", nudNetTimeout.Value.ToString());
			jtData.Add("IPV4NetPort", nudNetPort.Value.ToString());
			jtData.Add("IPV4NetEnable", (chkNetEnable.Checked ? "true" : "false"));

			// Carries the same keys and strings as the stored parameters; the commit makes the controller take them.
			FentevoOperationUpdateSystemSettings oUpdateNet = new FentevoOperationUpdateSystemSettings(jtData);

			// Wait blocks the UI thread until each call returns, so the commit goes out only after
			// the update has finished.
			Task.Run(() => HardwareManager.Instance.FENVIRO.ExecuteOperation(controller.Id, oUpdateNet, 10000)).Wait();
			Task.Run(() => HardwareManager.Instance.FENVIRO.ExecuteOperation(controller.Id, new FentevoOperationCommit(true), 10000)).Wait();
		}
	}
}
