using System.Windows.Forms;

namespace Tests
{
    /// <summary>A form with English and zh-TW resources for LanguageRes.</summary>
    public class LangForm : Form
    {
        public Label label1 = new Label { Name = "label1" };

        public LangForm()
        {
            Controls.Add(label1);
        }
    }
}
