using System.Windows.Forms;

namespace ExtCtrl.Component
{
    public static class TextBoxFilter
    {
        /// <summary>
        /// KeyPress filter for an unsigned decimal: digits, one decimal point and control keys.
        /// </summary>
        public static void TextBox_UnsignedFloatFilter(object sender, KeyPressEventArgs e)
        {
            var box = sender as TextBox;
            if (char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar))
                return;
            if (e.KeyChar == '.' && box != null && !box.Text.Remove(box.SelectionStart, box.SelectionLength).Contains("."))
                return;
            e.Handled = true;
        }
    }
}
