using System;
using System.Drawing;
using System.Windows.Forms;
using Fentevo.FentevoLib.Translations;

namespace DrameLio
{
    /// <summary>
    /// The Blocker's splash window: its name, a progress bar and the step being done. Shown while
    /// the main form starts, and as the About box with the progress at 100.
    /// </summary>
    public class BlockerSplashForm : Form
    {
        /// <summary>
        /// Language of the About box's caption; the splash at start-up leaves it null, as the
        /// translations are not loaded yet.
        /// </summary>
        public string language;

        private readonly Label lblTitle;
        private readonly ProgressBar progressBar;
        private readonly Label lblProgressInfo;

        public BlockerSplashForm()
        {
            Text = "Fentevo Blocker";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 110);

            lblTitle = new Label { Location = new Point(12, 12), Size = new Size(336, 30), Font = new Font(Font.FontFamily, 14F, FontStyle.Bold), Text = "Fentevo Blocker" };
            progressBar = new ProgressBar { Location = new Point(12, 50), Size = new Size(336, 18), Minimum = 0, Maximum = 100 };
            lblProgressInfo = new Label { Location = new Point(12, 78), Size = new Size(336, 20) };
            Controls.AddRange(new Control[] { lblTitle, progressBar, lblProgressInfo });
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (language != null)
            {
                Text = TranslationManager.Translate("blk_about", "About", language) + " Fentevo Blocker";
            }
        }

        /// <summary>
        /// Shows the progress (0 to 100) and the step; the window is repainted at once, as the
        /// start-up keeps the UI thread busy between the steps.
        /// </summary>
        public void SetProgressInfo(int progress, string info)
        {
            progressBar.Value = progress;
            lblProgressInfo.Text = info;
            Refresh();
        }
    }
}
