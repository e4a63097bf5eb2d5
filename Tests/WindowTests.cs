/*
 * Drives the program's parameter, alarm, tuning, jog and password forms through their named
 * controls and checks what reaches the drive: values in st.Drv.ParamDict and the list from
 * st.Writes(), whose entries read as a four-digit hex index and a decimal value. Each test uses
 * its own Station and disposes it at the end. Writes are checked through DriveLink.WaitFor,
 * asserting that the condition came true, rather than read once.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OpenGuide;
using Xunit;

namespace Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Edits through the grid's editing control, as a user would, so EndEdit parses and commits
        /// the text; BeginEdit(true) selects the cell's old text first.
        /// </summary>
        static void EditCell(DataGridView grid, int column, int row, string text)
        {
            grid.CurrentCell = grid[column, row];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }

        /// <summary>
        /// OnMouseDown and OnMouseUp are protected on Control, so they are called by reflection;
        /// the event is a single left click at (5, 5).
        /// </summary>
        static void Mouse(Control control, string name)
        {
            typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        [Fact]
        public void ParameterReadFillsTheGroupAndWriteSendsTheEditedRow()
        {
            using (var st = new Station())
            {
                var gui = Station.Gui();
                var form = st.Dock(new FormParameter(st.Drv, gui));
                Station.Find<ListBox>(form, "listBoxGroup").SelectedIndex = 1;
                gui.DevBtn_ReadParam.PerformClick();
                var grid = Station.Find<DataGridView>(form, "dataGridView1");
                Assert.True(DriveLink.WaitFor(() => grid.Rows.Count == 3 && Equals(grid[2, 1].Value, 15915)));

                EditCell(grid, 2, 1, "12345");
                gui.DevBtn_WriteParam.PerformClick();
                Assert.True(DriveLink.WaitFor(() => st.Writes().Length > 0));
                // Only the edited row is written: one entry, index 0x0101 with 12345.
                Assert.Equal(new[] { "0101 12345" }, st.Writes());
            }
        }

        [Fact]
        public void OpenedParameterFileAppliesTheKeptParameter()
        {
            using (var st = new Station())
            {
                var gui = Station.Gui();
                st.Dock(new FormParameter(st.Drv, gui));
                // A new name in the temp folder for each run keeps runs from reading each other's
                // file.
                string path = Path.Combine(Path.GetTempPath(), "og-param-" + Guid.NewGuid() + ".xml");
                st.Drv.ParamDict[0x0100]["Value"] = 111;
                st.Drv.ParamDict[0x0101]["Value"] = 222;
                Station.OnDialog(d => Station.ChooseFile(d, path));
                gui.FileBtn_Save.PerformClick();
                // Zeroing both after the save shows that opening the file restores only what is
                // chosen.
                st.Drv.ParamDict[0x0100]["Value"] = 0;
                st.Drv.ParamDict[0x0101]["Value"] = 0;

                Station.OnDialog(d =>
                {
                    // Registered from inside the outer handler, so it waits for the dialog that
                    // comes after the file is chosen.
                    Station.OnDialog(load =>
                    {
                        var list = Station.Find<CheckedListBox>(load, "checkedListBox1");
                        Station.Find<CheckBox>(load, "checkBox1").Checked = false;
                        // The trailing space keeps a longer name such as Pn-1010 from matching;
                        // checkBox1 is cleared before this one item is checked.
                        list.SetItemChecked(list.Items.Cast<string>().ToList().FindIndex(i => i.StartsWith("Pn-101 ")), true);
                        Station.Find<Button>(load, "button1").PerformClick();
                    });
                    Station.ChooseFile(d, path);
                });
                gui.FileBtn_Open.PerformClick();
                // ParamDict is asserted as soon as the open returns, while the write is waited
                // for: 0x0101 takes the kept 222 and 0x0100 stays 0.
                Assert.Equal(222, st.Drv.ParamDict[0x0101]["Value"]);
                Assert.Equal(0, st.Drv.ParamDict[0x0100]["Value"]);
                Assert.True(DriveLink.WaitFor(() => st.Writes().Length > 0));
                Assert.Equal(new[] { "0101 222" }, st.Writes());
                File.Delete(path);
            }
        }

        [Fact]
        public void AlarmShowsTheHistoryAndResetClearsTheAlarm()
        {
            using (var st = new Station())
            {
                st.Link.RaiseAlarm(0x910);
                Assert.True(DriveLink.WaitFor(() => st.Drv.DrvHasAlarm, 4000));
                var form = st.Dock(new FormAlarm(st.Drv));
                var grid = Station.Find<DataGridView>(form, "dataGridView1");
                // 0x910 appears as "910" and is typed Warning; row 1 holds no record yet, so its
                // type cell is empty.
                Assert.True(DriveLink.WaitFor(() => Equals(grid[1, 0].FormattedValue, "910")));
                Assert.Equal("Warning", grid[2, 0].FormattedValue);
                Assert.Equal("", grid[2, 1].FormattedValue);

                // Reset clears the alarm and leaves the records; a new alarm moves them down.
                Station.Find<Button>(form, "btnReset").PerformClick();
                Assert.True(DriveLink.WaitFor(() => !st.Drv.DrvHasAlarm));
                st.Link.RaiseAlarm(0x210);
                Assert.True(DriveLink.WaitFor(() => st.Drv.DrvHasAlarm, 4000));
                Station.Find<Button>(form, "btnReset").PerformClick();
                // After the second alarm the records shift down: 0x210 on top, 0x910 below it, and
                // the new one is typed Alarm.
                Assert.True(DriveLink.WaitFor(() => Equals(grid[1, 0].FormattedValue, "210") && Equals(grid[1, 1].FormattedValue, "910") && !st.Drv.DrvHasAlarm));
                Assert.Equal("Alarm", grid[2, 0].FormattedValue);
            }
        }

        [Fact]
        public void TuningWritesAnEditedGain()
        {
            using (var st = new Station())
            {
                var form = st.Dock(new FormTuning(st.Drv));
                var grid = Station.Find<DataGridView>(form, "dataGridView1");
                Assert.True(DriveLink.WaitFor(() => Equals(grid[1, 0].Value, 100)));
                EditCell(grid, 1, 0, "150");
                Station.Find<Button>(form, "btnWrite").PerformClick();
                // Contains rather than an exact list, so other writes the form makes do not fail
                // the test.
                Assert.True(DriveLink.WaitFor(() => st.Writes().Contains("0100 150")));
            }
        }

        [Fact]
        public void JogPressAndReleaseWriteInOrder()
        {
            using (var st = new Station())
            {
                var form = st.Dock(new FormJOG(st.Drv));
                var reverse = Station.Find<Button>(form, "btnReverse");
                Mouse(reverse, "OnMouseDown");
                Mouse(reverse, "OnMouseUp");
                Assert.True(DriveLink.WaitFor(() => st.Writes().Length == 4));
                Assert.Equal(new[] { "0304 100", "0F11 -1", "0F10 1", "0F10 0" }, st.Writes());
            }
        }

        [Fact]
        public void PasswordRaisesAuthorityOnlyForTheRightNumber()
        {
            using (var st = new Station())
            {
                int raised = 0;
                st.Drv.UserAuthority_Changed += (s, e) => raised++;
                Action<string> enter = text =>
                {
                    using (var form = new FormPassword(st.Drv))
                    {
                        // PerformClick raises Click only on a control that can be selected, which
                        // a button on a form that was never shown is not.
                        form.Show();
                        Station.Find<TextBox>(form, "textBoxPassword").Text = text;
                        Station.Find<Button>(form, "btnOK").PerformClick();
                    }
                };
                enter("1234");
                Assert.True(DriveLink.WaitFor(() => st.Writes().Length == 1));
                // A condition that never holds turns WaitFor into a plain wait of its timeout,
                // giving a late UserAuthority_Changed time to arrive before the test asserts that
                // none came.
                DriveLink.WaitFor(() => false, 300);
                Assert.Equal(0, raised);

                enter("5566");
                Assert.True(DriveLink.WaitFor(() => raised == 1));

                // Text that is not a number brings up a dialog instead of a write; the handler
                // closes it so enter returns, and the list keeps only the two numbers.
                Station.OnDialog(box => box.Close());
                enter("abc");
                DriveLink.WaitFor(() => false, 300);
                Assert.Equal(new[] { "0F00 1234", "0F00 5566" }, st.Writes());
            }
        }
    }
}
