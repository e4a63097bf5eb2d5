using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ExtCtrl.Component
{
    /// <summary>
    /// A label of numbered lines (its Text split at line breaks, line 0 first), each with its own
    /// colour, drawn RowPitch line heights apart and without the indentation of the text.
    /// </summary>
    public class RichLable : Label
    {
        private readonly Dictionary<int, Color> lineColor = new Dictionary<int, Color>();
        private float rowPitch = 1F;

        public float RowPitch
        {
            get { return rowPitch; }
            set { rowPitch = value; Invalidate(); }
        }

        public int Count
        {
            get { return Text.Length == 0 ? 0 : Lines.Length; }
        }

        private string[] Lines
        {
            get { return Text.Replace("\r\n", "\n").Split('\n'); }
        }

        public void AppendLine(string line)
        {
            Text = Text.Length == 0 ? line : Text + Environment.NewLine + line;
        }

        public void SetLineColor(int line, Color color)
        {
            lineColor[line] = color;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            string[] lines = Lines;
            float y = Padding.Top;
            for (int i = 0; i < lines.Length; i++)
            {
                Color color;
                if (!lineColor.TryGetValue(i, out color))
                    color = ForeColor;
                TextRenderer.DrawText(e.Graphics, lines[i].TrimStart(), Font, new Point(Padding.Left, (int)y), color, TextFormatFlags.ExpandTabs | TextFormatFlags.NoPrefix);
                y += Font.Height * rowPitch;
            }
        }
    }
}
