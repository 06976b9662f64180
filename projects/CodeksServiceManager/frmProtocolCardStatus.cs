/*
 * Builds a grid of cards with five status check boxes; the static Show opens it modally and
 * disposes it afterwards. LoadCards refills the grid on Load, on every tick change and on Refresh.
 * It passes the five tick states, in order, to UsersRepository under the read lock.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

namespace CodeksServiceManager
{
    /// <summary>
    /// The 3PRO key status of each card (UsersRepository.GetProtocolCardStatus), filtered by status.
    /// </summary>
    public class frmProtocolCardStatus : Form
    {
        private readonly CheckBox[] statusFilters;
        private readonly DataGridView dgvCards;
        private readonly Button btnRefresh;
        private readonly Button btnClose;

        public static void Show(string language)
        {
            using (var form = new frmProtocolCardStatus(language))
            {
                form.ShowDialog();
            }
        }

        public frmProtocolCardStatus(string language)
        {
            Text = TranslationManager.Translate("csm_card_key_status", "Card key status", language);
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(640, 420);
            MinimizeBox = false;

            // The order matters: the check box at index i supplies the i-th flag passed to
            // GetProtocolCardStatus in LoadCards. Each box sits at x = 12 + i * 100, so the fourth
            // one (i = 3) is at 312.
            string[] statuses = { "Undefined", "Pending", "Changed", "Canceled", "Error" };
            statusFilters = new CheckBox[statuses.Length];
            for (int i = 0; i < statuses.Length; i++)
            {
                statusFilters[i] = new CheckBox { Location = new Point(12 + i * 100, 10), Size = new Size(95, 20), Text = statuses[i], Checked = true };
                // Every tick or untick reloads the grid at once.
                statusFilters[i].CheckedChanged += (sender, e) => LoadCards();
            }

            dgvCards = new DataGridView
            {
                Location = new Point(12, 38), Size = new Size(616, 340), ReadOnly = true, AllowUserToAddRows = false,
                AllowUserToDeleteRows = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            };
            dgvCards.Columns.Add("Name", TranslationManager.Translate("mm_name", "Name", language));
            dgvCards.Columns.Add("Card", TranslationManager.Translate("mm_card", "Card", language));
            dgvCards.Columns.Add("Status", "Status");
            dgvCards.Columns.Add("ChangedAt", "Changed at");
            dgvCards.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            btnRefresh = new Button { Location = new Point(12, 387), Size = new Size(75, 23), Text = "Refresh" };
            btnClose = new Button { Location = new Point(553, 387), Size = new Size(75, 23), Text = "Close", DialogResult = DialogResult.Cancel };
            btnRefresh.Click += (sender, e) => LoadCards();
            // The CheckBox array is accepted as Control[] through array covariance.
            Controls.AddRange(statusFilters);
            Controls.AddRange(new Control[] { dgvCards, btnRefresh, btnClose });
            CancelButton = btnClose;
            Load += (sender, e) => LoadCards();
        }

        private void LoadCards()
        {
            // The grid is cleared before the check below, so unticking every box leaves it empty
            // rather than showing stale rows.
            dgvCards.Rows.Clear();
            // GetProtocolCardStatus needs at least one status.
            if (Array.TrueForAll(statusFilters, c => !c.Checked))
                return;

            // The read lock is held while the repository is queried and the rows are added.
            using (LockManager.Locker.ReadLock())
            {
                foreach (ProtocolCardStatus card in UsersRepository.GetProtocolCardStatus(statusFilters[0].Checked, statusFilters[1].Checked, statusFilters[2].Checked, statusFilters[3].Checked, statusFilters[4].Checked))
                    dgvCards.Rows.Add(card.LastAndFirstName, card.Card, card.Status.DeclaredName(), card.ChangedAt.ToString("s"));
            }
        }
    }
}
