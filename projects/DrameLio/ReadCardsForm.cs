/*
 * Assigns card tokens to users by polling card reads at a chosen place. The caller must set
 * currentUser, and nextUserProcedure for continuous mode, before showing the form, because Load
 * reads currentUser at once. Load turns on event buffering in the shared Blocker.blockerSession
 * and starts a timer. Each tick takes a token from the selected place, and Save stores it after
 * checking that no other user holds that card.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Utils;
using Fentevo.DomainMapper;
using PelmeRia;
using PelmeRia.Manager;
using Fentevo.FentevoLib.Translations;

namespace DrameLio
{
	public partial class ReadCardsForm : Form
	{
		string language;
		public User currentUser;
        /// <summary>
        /// Called after each successful save in continuous mode; a null result ends the session.
        /// </summary>
        public Blocker.NextUserDelegate nextUserProcedure;

		public ReadCardsForm(string lang = "en")
		{
			InitializeComponent();
			language = lang;

			StartPosition = FormStartPosition.CenterParent;
			TranslateForm();
		}

		private void ReadCardsForm_Load(object sender, EventArgs e)
		{
			txtReadCardsList.Clear();
			ddlSelectedPlace.Items.Clear();
			foreach (Place ptmp in Blocker.Passages)
			{
				ddlSelectedPlace.Items.Add(ptmp);
			}
			// A place is selected only when one exists; the tick handler reads SelectedItem as a
			// Place.
			if (ddlSelectedPlace.Items.Count > 0)
				ddlSelectedPlace.SelectedIndex = 0;

			txtUser.Text = currentUser.ToString();
			// Brings the auto-save box in line with the initial continuous-mode state.
			chkContinious_CheckedChanged(null, null);

			txtCard.Text = String.Empty;
			btnSave.Enabled = false;

			Blocker.blockerSession.LoadHardwareEvents = true;
			// Clearing drops events buffered before the form opened, so an old read is not taken
			// as a new card.
			Blocker.blockerSession.HardwareEventsBuffer.Clear();

			timerCheckCards.Enabled = true;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void timerCheckCards_Tick(object sender, EventArgs e)
		{
			if (Blocker.blockerSession.HardwareEventsBuffer.Count > 0)
			{
				foreach (HardwareEvent hevtmp in Blocker.blockerSession.HardwareEventsBuffer)
				{
					// Events with no token or from another place are skipped; the first match wins
					// and the rest of the buffer is discarded.
					if (hevtmp.UserToken != String.Empty && hevtmp.PlaceId == (ddlSelectedPlace.SelectedItem as Place).Id)
					{
						txtCard.Text = hevtmp.UserToken;
						Blocker.blockerSession.HardwareEventsBuffer.Clear();
						// Polling stops while the read card waits to be saved; a next user or a
						// duplicate rejection restarts it.
						timerCheckCards.Enabled = false;
						if (chkAutoSave.Checked)
						{
							btnSave_Click(null, null);
						}
						break;
					}
				}
			}
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			if (currentUser != null && txtCard.Text != String.Empty)
			{
				currentUser.Card = txtCard.Text;
				User uTmp = UsersRepository.FindByCardNumber(currentUser.Card);
				// The card is accepted when it is unused or already belongs to this user, so
				// rereading a user's own card saves without complaint.
				if (uTmp == null || uTmp.Id == currentUser.Id)
				{
					FentevoObjectCollection<User>.Save(currentUser);
					txtReadCardsList.AppendText(txtCard.Text + " " + txtUser.Text + "\r\n");

					if (chkContinious.Checked)
					{
						currentUser = nextUserProcedure();
						if(currentUser != null)
						{
							txtUser.Text = currentUser.ToString();
							txtCard.Text = String.Empty;
							timerCheckCards.Enabled = true;
							Application.DoEvents();
						}
						else
						{
							MessageBox.Show(this, TranslationManager.Translate("blk_this_was_the_last_user_in_list", "This was the last user in list.", language));
							Close();
						}
					}
					else
					{
						Close();
					}
				}
				else
				{
					// The warning is written in red and the colour is then reset so later lines
					// stay black. The timer restarts so another card can be read for the same
					// user.
					txtReadCardsList.SelectionColor = Color.Red;
					txtReadCardsList.AppendText(TranslationManager.Translate("txt_cardx", "", language) + ": " + TranslationManager.Translate("mm_card", "Card", language) + " " + TranslationManager.Translate("csm_is_already_used_by", "is already used by", language) + " " + uTmp.LastAndFirstName + "\r\n");
					txtReadCardsList.SelectionColor = Color.Black;
					timerCheckCards.Enabled = true;
				}

			}
		}

		private void chkContinious_CheckedChanged(object sender, EventArgs e)
		{
			if (chkContinious.Checked)
			{
				chkAutoSave.Enabled = true;
			}
			else
			{
				// Auto-save works only in continuous mode, so leaving that mode also unchecks it.
				chkAutoSave.Enabled = false;
				chkAutoSave.Checked = false;
			}
		}

		private void TranslateForm()
		{
			btnCancel.Text = TranslationManager.Translate("mm_cancel", btnCancel.Text, language);
			btnSave.Text = TranslationManager.Translate("mm_save", btnSave.Text, language);
			lblUser.Text = TranslationManager.Translate("mm_user", lblUser.Text, language);
			lblCard.Text = TranslationManager.Translate("blk_card", lblCard.Text, language);
			lblSelectPlace.Text = TranslationManager.Translate("blk_select_place_where_you_will_read_cards", lblSelectPlace.Text, language);
			chkContinious.Text = TranslationManager.Translate("blk_continuous_reading", chkContinious.Text, language);
			chkAutoSave.Text = TranslationManager.Translate("blk_auto_save", chkAutoSave.Text, language);
			
			
			//translate text for form
			Text = TranslationManager.Translate("blk_read_user_card", Text, language);

			string tmp;
			tmp = TranslationManager.Translate("blk_continuous_reading", chkContinious.Text, language);
			tmp = TranslationManager.Translate("blk_auto_save", chkAutoSave.Text, language);
			
		}

		private void ReadCardsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Stops polling so no tick reads the buffer or calls Save after the form closes.
			timerCheckCards.Enabled = false;
		}

		private void txtCard_TextChanged(object sender, EventArgs e)
		{
			// Text made only of whitespace leaves Save disabled.
			btnSave.Enabled = txtCard.Text.Trim() != String.Empty;
		}

	}
}
