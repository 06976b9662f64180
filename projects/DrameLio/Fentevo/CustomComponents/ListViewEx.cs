using System;
using System.Drawing;
using System.Windows.Forms;

namespace Fentevo.CustomComponents
{
    public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);

    public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);

    /// <summary>
    /// A sub-item of a ListViewEx: its row and the index of its column.
    /// </summary>
    public class SubItemEventArgs : EventArgs
    {
        public SubItemEventArgs(ListViewItem item, int subItem)
        {
            Item = item;
            SubItem = subItem;
        }

        public ListViewItem Item { get; }

        public int SubItem { get; }
    }

    /// <summary>
    /// The end of an in-place edit: the text typed, and Cancel when the edit was abandoned; a
    /// handler may change either before the list writes the text into the sub-item.
    /// </summary>
    public class SubItemEndEditingEventArgs : SubItemEventArgs
    {
        public SubItemEndEditingEventArgs(ListViewItem item, int subItem, string displayText, bool cancel) : base(item, subItem)
        {
            DisplayText = displayText;
            Cancel = cancel;
        }

        public string DisplayText { get; set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A ListView whose sub-items are edited in place. A click on a sub-item (a double click with
    /// DoubleClickActivation) raises SubItemClicked; StartEditing lays an editor control over the
    /// sub-item. Enter or leaving the editor ends the edit, Escape abandons it; either raises
    /// SubItemEndEditing, and unless it is cancelled the text goes into the sub-item.
    /// </summary>
    public class ListViewEx : ListView
    {
        private Control editor;
        private ListViewItem editItem;
        private int editSubItem;

        public bool DoubleClickActivation { get; set; }

        public event SubItemEventHandler SubItemClicked;

        public event SubItemEndEditingEventHandler SubItemEndEditing;

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!DoubleClickActivation && e.Button == MouseButtons.Left)
                RaiseSubItemClicked(e.Location);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (DoubleClickActivation && e.Button == MouseButtons.Left)
                RaiseSubItemClicked(e.Location);
        }

        private void RaiseSubItemClicked(Point location)
        {
            ListViewHitTestInfo hit = HitTest(location);
            if (hit.Item == null)
                return;
            int subItem = hit.SubItem == null ? 0 : hit.Item.SubItems.IndexOf(hit.SubItem);
            SubItemClicked?.Invoke(this, new SubItemEventArgs(hit.Item, Math.Max(subItem, 0)));
        }

        /// <summary>
        /// Shows the editor over the sub-item, filled with its text and focused. An edit still
        /// open is ended first and kept.
        /// </summary>
        public void StartEditing(Control c, ListViewItem item, int subItem)
        {
            EndEditing(true);

            Rectangle bounds = subItem == 0 ? item.GetBounds(ItemBoundsPortion.Label) : item.SubItems[subItem].Bounds;
            c.Bounds = c.Parent == null ? bounds : c.Parent.RectangleToClient(RectangleToScreen(bounds));
            c.Text = item.SubItems[subItem].Text;
            c.Visible = true;
            c.BringToFront();
            c.Focus();

            editor = c;
            editItem = item;
            editSubItem = subItem;
            c.Leave += Editor_Leave;
            c.KeyPress += Editor_KeyPress;
        }

        private void Editor_Leave(object sender, EventArgs e)
        {
            EndEditing(true);
        }

        private void Editor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return || e.KeyChar == (char)Keys.Escape)
            {
                e.Handled = true;
                EndEditing(e.KeyChar == (char)Keys.Return);
            }
        }

        /// <summary>
        /// Hides the editor and raises SubItemEndEditing; does nothing when no edit is open.
        /// </summary>
        public void EndEditing(bool acceptChanges)
        {
            if (editor == null)
                return;
            Control c = editor;
            editor = null;
            c.Leave -= Editor_Leave;
            c.KeyPress -= Editor_KeyPress;
            c.Visible = false;

            var args = new SubItemEndEditingEventArgs(editItem, editSubItem, c.Text, !acceptChanges);
            SubItemEndEditing?.Invoke(this, args);
            if (!args.Cancel)
                args.Item.SubItems[args.SubItem].Text = args.DisplayText;
        }
    }
}
