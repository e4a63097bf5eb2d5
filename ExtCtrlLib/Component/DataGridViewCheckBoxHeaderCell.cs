/*
 * Draws a check box centred in a column header and toggles it when a click lands on the box. Paint
 * records where the box is, relative to the cell, and OnMouseClick tests the click against that
 * rectangle, so clicks only work once the cell has been painted. Setting Check, by a click or from
 * code, raises OnCheckBoxClicked and repaints the cell.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ExtCtrl.Component
{
    public delegate void CheckBoxClickedHandler(bool state);

    /// <summary>
    /// A column header with a check box; a click toggles it and raises OnCheckBoxClicked.
    /// </summary>
    public class DataGridViewCheckBoxHeaderCell : DataGridViewColumnHeaderCell
    {
        private bool check;
        /// <summary>
        /// Glyph rectangle relative to the cell's top-left corner; it stays empty until the first
        /// Paint, so no click toggles before then.
        /// </summary>
        private Rectangle box;

        public event CheckBoxClickedHandler OnCheckBoxClicked;

        public bool Check
        {
            get { return check; }
            set
            {
                check = value;
                // Raised on every assignment, even when the value does not change.
                if (OnCheckBoxClicked != null)
                    OnCheckBoxClicked(check);
                if (DataGridView != null)
                    DataGridView.InvalidateCell(this);
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            Size size = CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedNormal);
            // Centres the glyph. For example, a 13-pixel glyph in a 100-wide cell at X 40 lands at
            // 40 + (100 - 13) / 2 = 83.
            box = new Rectangle(cellBounds.X + (cellBounds.Width - size.Width) / 2, cellBounds.Y + (cellBounds.Height - size.Height) / 2, size.Width, size.Height);
            CheckBoxRenderer.DrawCheckBox(graphics, box.Location, check ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
            // Shifted to cell coordinates because the mouse event's Location is relative to the
            // cell.
            box.Offset(-cellBounds.X, -cellBounds.Y);
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (box.Contains(e.Location))
                Check = !check;
            base.OnMouseClick(e);
        }
    }
}
