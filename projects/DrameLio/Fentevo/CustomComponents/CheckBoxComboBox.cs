using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Fentevo.CustomComponents
{
    /// <summary>
    /// How a CheckBoxComboBox draws the check boxes of its list.
    /// </summary>
    public class CheckBoxProperties
    {
        public Color ForeColor { get; set; } = SystemColors.ControlText;
    }

    /// <summary>
    /// A combo box whose list is a list of check boxes. Picking an item ticks or clears it (the
    /// bool property named by ValueMember); the list shows each item by DisplayMemberSingleItem,
    /// and the box shows the text of DisplayMember, which for a ListSelectionWrapper is the names
    /// of all the ticked items.
    /// </summary>
    public class CheckBoxComboBox : ComboBox
    {
        private bool resettingSelection;

        public CheckBoxComboBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        public CheckBoxProperties CheckBoxProperties { get; set; } = new CheckBoxProperties();

        public string DisplayMemberSingleItem { get; set; }

        private bool IsChecked(object item)
        {
            return FilterItemOnProperty(item, ValueMember) is bool ticked && ticked;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                object item = Items[e.Index];
                int size = e.Bounds.Height - 2;
                ControlPaint.DrawCheckBox(e.Graphics, new Rectangle(e.Bounds.Left + 1, e.Bounds.Top + 1, size, size), IsChecked(item) ? ButtonState.Checked : ButtonState.Normal);
                string text = Convert.ToString(string.IsNullOrEmpty(DisplayMemberSingleItem) ? GetItemText(item) : FilterItemOnProperty(item, DisplayMemberSingleItem));
                TextRenderer.DrawText(e.Graphics, text, e.Font, new Point(e.Bounds.Left + size + 4, e.Bounds.Top), CheckBoxProperties.ForeColor);
            }
            e.DrawFocusRectangle();
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            object item = SelectedItem;
            if (item != null)
            {
                PropertyDescriptor ticked = TypeDescriptor.GetProperties(item)[ValueMember];
                ticked?.SetValue(item, !IsChecked(item));
            }
            base.OnSelectionChangeCommitted(e);
            // Once the pick is done the selection is cleared, so the same item can be picked again,
            // and the box shows the ticked items; the empty text in between is not reported.
            BeginInvoke((MethodInvoker)delegate
            {
                resettingSelection = true;
                SelectedIndex = -1;
                resettingSelection = false;
                Text = Items.Count > 0 ? GetItemText(Items[0]) : string.Empty;
                Invalidate();
            });
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!resettingSelection)
                base.OnTextChanged(e);
        }
    }
}
