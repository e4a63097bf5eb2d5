/*
 * Loads link, serial and station settings from DeviceSetup.xml in the startup folder into the
 * radio buttons and combo boxes, and writes each selection into the driver's COM device or station
 * while the driver is disconnected. The selections are written back into the same XML document
 * when the form is disposed. Load reads the driver category before the serial category, so
 * checking the RS232 button fetches RS232 before the serial combo boxes raise their change events
 * and write into it. The driver's connection event is marshalled to the UI thread and re-evaluates
 * which buttons are enabled. While disconnected, a timer polls the port names.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using SerialDriverLib;

namespace OpenGuide
{
    /// <summary>
    /// Page for choosing link type, serial settings and station, and for connecting; settings are
    /// read from and written back to DeviceSetup.xml.
    /// </summary>
    public class FormDeviceSetup : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        //Private member variables
        private DevCollection Driver;
        /// <summary>
        /// COM device taken from Driver by DeviceSelectedEvent; it stays null until the RS232
        /// button is first checked, and ComboBoxSelectEvent writes port, baud and framing into it.
        /// </summary>
        private COMPort RS232;
        private LoaderComm LCDriver;
        /// <summary>
        /// Both LoadConfigXML and SavedConfigXML use this path.
        /// </summary>
        private string DevSettingPath = Application.StartupPath + @"\DeviceSetup.xml";
        /// <summary>
        /// Kept after loading so that saving rewrites only the Value nodes of the same document and
        /// leaves every other node of the file as it was read.
        /// </summary>
        private XmlDocument ConfigXML;
        /// <summary>
        /// The array order matters: the stored Device value indexes into it.
        /// </summary>
        private RadioButton[] DeviceSelect;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox comboBoxCOM;
        private System.Windows.Forms.RadioButton radioBtnRS232;
        private System.Windows.Forms.RadioButton radioBtnUSB;
        private System.Windows.Forms.GroupBox groupBoxDevice;
        private System.Windows.Forms.GroupBox groupBoxCOMPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxBaudrate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxProtocol;
        private System.Windows.Forms.Button btnAutoDetect;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.Button btnWrite;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBoxStation;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// The driver comes from drvRes.Servo; its IsConnected state decides which controls are
        /// enabled and whether combo changes are applied.
        /// </summary>
        public FormDeviceSetup(DrvResource drvRes)
        {
            InitializeComponent();
            //
            DeviceSelect = new RadioButton[] { radioBtnRS232, radioBtnUSB };
            Driver = drvRes.Servo;
            // The driver event is unsubscribed nowhere, so it keeps a reference to this form.
            Driver.DevConnected += this.DevConnectedEvent;
            LCDriver = new LoaderComm();
            // Settings are saved when the form is disposed, not when it is hidden, because
            // HideOnClose is set.
            Disposed += this.FormDeviceSetup_Disposed;
        }

        /// <summary>
        /// HandleConnectedEvent runs after loading so the buttons and the timer match the driver
        /// even if it is already connected when the page first loads.
        /// </summary>
        private void FormDeviceSetup_Load(object sender, EventArgs e)
        {
            LoadConfigXML();
            this.HandleConnectedEvent();
        }

        /// <summary>
        /// Any failure in loading or parsing is shown as a message box; the fields read before the
        /// failure stay applied.
        /// </summary>
        private void LoadConfigXML()
        {
            ConfigXML = new XmlDocument();
            try
            {
                ConfigXML.Load(DevSettingPath);
                // Must come before the serial category: checking RS232 here sets the RS232 field
                // that the serial combo change events write into.
                LoadDriverConfig(ConfigXML.SelectSingleNode("Configuration/Category[@Name='Driver']"));
                LoadCOMPortConfig(ConfigXML.SelectSingleNode("Configuration/Category[@Name='SerialPort']"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void LoadDriverConfig(XmlNode Table)
        {
            foreach (XmlNode node in Table)
            {
                switch (node.Attributes["Name"].Value)
                {
                    case "Device":
                        // Value is an index into DeviceSelect: 0 is RS232, 1 is USB.
                        this.DeviceSelect[Convert.ToInt32(node.SelectSingleNode("Value").InnerText)].Checked = true;
                        break;
                    case "Station":
                        // Range is written as "min~max"; for "1~31" the list holds the 31 values 1
                        // through 31, and Value is an index into it, not a station number.
                        string[] s = node.SelectSingleNode("Range").InnerText.Split('~');
                        // For "1~31", range is {1, 31} and Items gets 31 - 1 + 1 = 31 slots.
                        int[] range = new int[] { Convert.ToInt32(s[0]), Convert.ToInt32(s[1]) };
                        Object[] Items = new Object[range[1] - range[0] + 1];
                        for (int i = 0; i < Items.Length; i++)
                        {
                            Items[i] = range[0] + i;
                        }
                        comboBoxStation.Items.AddRange(Items);
                        // Setting SelectedIndex raises SelectedValueChanged, so
                        // ComboBoxSelectEvent sets SerialDriver.DrvStation at once; for "1~31",
                        // index 0 gives station 1.
                        comboBoxStation.SelectedIndex = Convert.ToInt32(node.SelectSingleNode("Value").InnerText);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The list is rebuilt only when the number of ports changes; a swap that keeps the count
        /// is not picked up.
        /// </summary>
        private void UpdateCOMPortList()
        {
            // Returns the current names, such as COM1 and COM3; the timer calls this every 500 ms
            // while disconnected.
            String[] devlist = System.IO.Ports.SerialPort.GetPortNames();
            if (comboBoxCOM.Items.Count != devlist.Length)
            {
                // Saved before Clear, because clearing the items drops the selection.
                Object s = comboBoxCOM.SelectedItem;
                comboBoxCOM.Items.Clear();
                comboBoxCOM.Items.AddRange(devlist);
                // Keeps the previous selection if that port still exists, otherwise picks the
                // first one or clears the box.
                if ((s != null) && comboBoxCOM.Items.Contains(s))
                {
                    comboBoxCOM.SelectedItem = s;
                }
                else if (comboBoxCOM.Items.Count > 0)
                {
                    comboBoxCOM.SelectedIndex = 0;
                }
                else
                {
                    comboBoxCOM.ResetText();
                    comboBoxCOM.SelectedIndex = -1;
                }
            }
        }

        private void LoadCOMPortConfig(XmlNode Table)
        {
            // Refreshed first so the stored port name can be matched against the ports present
            // now.
            UpdateCOMPortList();
            foreach (XmlNode node in Table)
            {
                switch (node.Attributes["Name"].Value)
                {
                    case "Port":
                        // With no ports present, the stored name is ignored and the box stays
                        // empty.
                        if (comboBoxCOM.Items.Count > 0)
                        {
                            string portString = node.SelectSingleNode("Value").InnerText;
                            // An unknown stored port name falls back to the first port.
                            comboBoxCOM.SelectedIndex = Math.Max(0, comboBoxCOM.Items.IndexOf(portString));
                        }
                        break;
                    case "Baudrate":
                        // Item children are added in document order, which is the order the stored
                        // index refers to.
                        foreach (XmlNode opNode in node.SelectNodes("Item"))
                        {
                            comboBoxBaudrate.Items.Add(opNode.InnerText);
                        }
                        // Baud rate and framing store the selected index, so the item order in the
                        // XML must stay stable.
                        comboBoxBaudrate.SelectedIndex = Convert.ToInt32(node.SelectSingleNode("Value").InnerText);
                        break;
                    case "Protocol":
                        foreach (XmlNode opNode in node.SelectNodes("Item"))
                        {
                            comboBoxProtocol.Items.Add(opNode.InnerText);
                        }
                        // Setting the index makes ComboBoxSelectEvent parse the chosen framing
                        // string into RS232.
                        comboBoxProtocol.SelectedIndex = Convert.ToInt32(node.SelectSingleNode("Value").InnerText);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// ConfigXML is null only if the form is disposed before Load ran, and then nothing is
        /// saved.
        /// </summary>
        private void SavedConfigXML()
        {
            if (ConfigXML == null)
            {
                return;
            }
            XmlNode node = ConfigXML.SelectSingleNode("Configuration/Category[@Name='Driver']");
            // The device is always saved as 0 (RS232), whatever is checked.
            node.SelectSingleNode("ListItem[@Name='Device']/Value").InnerText = "0";
            // With no station selected, SelectedIndex is -1 and "-1" is written.
            node.SelectSingleNode("ListItem[@Name='Station']/Value").InnerText = comboBoxStation.SelectedIndex.ToString();
            node = ConfigXML.SelectSingleNode("Configuration/Category[@Name='SerialPort']");
            // The port is stored by name, unlike the other fields, so it survives changes in port
            // enumeration order.
            node.SelectSingleNode("ListItem[@Name='Port']/Value").InnerText = Convert.ToString(comboBoxCOM.SelectedItem);
            node.SelectSingleNode("ListItem[@Name='Baudrate']/Value").InnerText = comboBoxBaudrate.SelectedIndex.ToString();
            node.SelectSingleNode("ListItem[@Name='Protocol']/Value").InnerText = comboBoxProtocol.SelectedIndex.ToString();
            // Save overwrites the whole file at DevSettingPath.
            ConfigXML.Save(DevSettingPath);
        }

        /// <summary>
        /// Shared handler for all four combo boxes, dispatched on the control's Name. A selection
        /// made while connected is shown but not pushed to the driver or RS232.
        /// </summary>
        private void ComboBoxSelectEvent(object sender, EventArgs e)
        {
            ComboBox box = sender as ComboBox;
            // Changes are applied only while disconnected.
            if (!Driver.IsConnected)
            {
                switch (box.Name)
                {
                    case "comboBoxStation":
                        // Items are ints from the Range, e.g. 31 becomes byte 31; a value above
                        // 255 makes Convert.ToByte throw OverflowException.
                        SerialDriver.DrvStation = Convert.ToByte(box.SelectedItem);
                        break;
                    case "comboBoxCOM":
                        // Depends on DeviceSelectedEvent having set RS232 first.
                        RS232.PortName = box.SelectedItem.ToString();
                        break;
                    case "comboBoxBaudrate":
                        // Baud items are strings read from the XML, e.g. "9600" becomes 9600.
                        RS232.BaudRate = Convert.ToInt32(box.SelectedItem);
                        break;
                    case "comboBoxProtocol":
                        // Items have the form "8,None,One": data bits, then Parity and StopBits
                        // enum names.
                        string[] s = box.SelectedItem.ToString().Split(',');
                        RS232.DataBits = Convert.ToInt32(s[0]);
                        RS232.Parity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), s[1]);
                        RS232.StopBits = (System.IO.Ports.StopBits)Enum.Parse(typeof(System.IO.Ports.StopBits), s[2]);
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Wired to CheckedChanged of both radio buttons, so a switch raises it twice (once for
        /// each button); each run reads only radioBtnRS232.Checked, so both runs reach the same
        /// result.
        /// </summary>
        private void DeviceSelectedEvent(object sender, EventArgs e)
        {
            if (radioBtnRS232.Checked)
            {
                groupBoxCOMPort.Enabled = true;
                // Gets the COM device from the driver, registering a new one if it is missing.
                RS232 = Driver.SelectDev(COMPort.DevName) as COMPort;
                //如果找不到完成，则重新添加
                if (RS232 == null)
                {
                    Driver.AddDevice(COMPort.DevName, new COMPort());
                    // Queried again after AddDevice so RS232 holds the instance the driver has
                    // registered.
                    RS232 = Driver.SelectDev(COMPort.DevName) as COMPort;
                }
            }
            else
            {
                // Choosing USB leaves the RS232 field as it was.
                groupBoxCOMPort.Enabled = false;
            }

        }

        /// <summary>
        /// Shared handler for the four buttons, dispatched on Name. Control states are not changed
        /// here; they change when DevConnectedEvent calls HandleConnectedEvent.
        /// </summary>
        private void ButtonClickEvent(object sender, EventArgs e)
        {
            Button box = sender as Button;
            switch (box.Name)
            {
                case "btnConnect":
                    Driver.Connect();
                    break;
                case "btnDisconnect":
                    Driver.Disconnect();
                    break;
                case "btnAutoDetect":
                    break;
                case "btnWrite":
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Raised on Dispose; closing the tab only hides the form because HideOnClose is set.
        /// </summary>
        private void FormDeviceSetup_Disposed(object sender, EventArgs e)
        {
            SavedConfigXML();
        }

        /// <summary>
        /// Called from Load and from DevConnectedEvent. When connected: Connect and AutoDetect are
        /// disabled, the timer stops, Disconnect and Write are enabled, and the COM group is
        /// disabled. Disconnected is the reverse, with the COM group enabled only for RS232.
        /// </summary>
        private void HandleConnectedEvent()
        {
            // The port polling timer runs only while disconnected.
            btnConnect.Enabled = btnAutoDetect.Enabled = timer1.Enabled = !Driver.IsConnected;
            btnDisconnect.Enabled = btnWrite.Enabled = Driver.IsConnected;
            // Overrides the enable set by DeviceSelectedEvent, so the serial settings stay locked
            // while connected.
            groupBoxCOMPort.Enabled = (radioBtnRS232.Checked) && !Driver.IsConnected;
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            UpdateCOMPortList();
        }

        private void DevConnectedEvent(SerialDriver sender, ConnectDevEventArgs e)
        {
            // The event may arrive on a non-UI thread, so the UI update is marshalled with
            // BeginInvoke.
            this.BeginInvoke(new MethodInvoker(()=>
            {
                // Any event other than Close (both the connected and the disconnected value) is
                // treated as an error and shown as a notification.
                if (e.EventType != ConnectEeventType.Close)
                {
                    ExtCtrl.Component.TaskBarNotifier.ShowMsg("Warning", e.ErrorMessage);
                }
                // Runs inside the marshalled delegate, so the controls are changed on the UI
                // thread.
                HandleConnectedEvent();
            }));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns timer1, which was created with this container, so disposing it
                // also stops and releases the timer.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires events: the four combo boxes' SelectedValueChanged to
        /// ComboBoxSelectEvent, both radio buttons to DeviceSelectedEvent, and the four buttons to
        /// ButtonClickEvent. The Name strings set here are the values those handlers switch on, so
        /// renaming a control breaks its dispatch. The timer interval of 500 ms sets the port
        /// polling rate, and HideOnClose makes closing hide the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDeviceSetup));
            this.comboBoxCOM = new System.Windows.Forms.ComboBox();
            this.radioBtnRS232 = new System.Windows.Forms.RadioButton();
            this.radioBtnUSB = new System.Windows.Forms.RadioButton();
            this.groupBoxDevice = new System.Windows.Forms.GroupBox();
            this.groupBoxCOMPort = new System.Windows.Forms.GroupBox();
            this.comboBoxProtocol = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnAutoDetect = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.comboBoxBaudrate = new System.Windows.Forms.ComboBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.btnWrite = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxStation = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.groupBoxDevice.SuspendLayout();
            this.groupBoxCOMPort.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxCOM
            // 
            this.comboBoxCOM.AllowDrop = true;
            resources.ApplyResources(this.comboBoxCOM, "comboBoxCOM");
            this.comboBoxCOM.Name = "comboBoxCOM";
            this.comboBoxCOM.SelectedValueChanged += new System.EventHandler(this.ComboBoxSelectEvent);
            // 
            // radioBtnRS232
            // 
            resources.ApplyResources(this.radioBtnRS232, "radioBtnRS232");
            this.radioBtnRS232.Name = "radioBtnRS232";
            this.radioBtnRS232.TabStop = true;
            this.radioBtnRS232.UseVisualStyleBackColor = true;
            this.radioBtnRS232.CheckedChanged += new System.EventHandler(this.DeviceSelectedEvent);
            // 
            // radioBtnUSB
            // 
            resources.ApplyResources(this.radioBtnUSB, "radioBtnUSB");
            this.radioBtnUSB.Name = "radioBtnUSB";
            this.radioBtnUSB.UseVisualStyleBackColor = true;
            this.radioBtnUSB.CheckedChanged += new System.EventHandler(this.DeviceSelectedEvent);
            // 
            // groupBoxDevice
            // 
            this.groupBoxDevice.Controls.Add(this.radioBtnRS232);
            this.groupBoxDevice.Controls.Add(this.radioBtnUSB);
            resources.ApplyResources(this.groupBoxDevice, "groupBoxDevice");
            this.groupBoxDevice.Name = "groupBoxDevice";
            this.groupBoxDevice.TabStop = false;
            // 
            // groupBoxCOMPort
            // 
            this.groupBoxCOMPort.Controls.Add(this.comboBoxProtocol);
            this.groupBoxCOMPort.Controls.Add(this.label3);
            this.groupBoxCOMPort.Controls.Add(this.label2);
            this.groupBoxCOMPort.Controls.Add(this.btnAutoDetect);
            this.groupBoxCOMPort.Controls.Add(this.label1);
            this.groupBoxCOMPort.Controls.Add(this.progressBar1);
            this.groupBoxCOMPort.Controls.Add(this.comboBoxBaudrate);
            this.groupBoxCOMPort.Controls.Add(this.comboBoxCOM);
            resources.ApplyResources(this.groupBoxCOMPort, "groupBoxCOMPort");
            this.groupBoxCOMPort.Name = "groupBoxCOMPort";
            this.groupBoxCOMPort.TabStop = false;
            // 
            // comboBoxProtocol
            // 
            this.comboBoxProtocol.AllowDrop = true;
            resources.ApplyResources(this.comboBoxProtocol, "comboBoxProtocol");
            this.comboBoxProtocol.Name = "comboBoxProtocol";
            this.comboBoxProtocol.SelectedValueChanged += new System.EventHandler(this.ComboBoxSelectEvent);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btnAutoDetect
            // 
            resources.ApplyResources(this.btnAutoDetect, "btnAutoDetect");
            this.btnAutoDetect.Name = "btnAutoDetect";
            this.btnAutoDetect.UseVisualStyleBackColor = true;
            this.btnAutoDetect.Click += new System.EventHandler(this.ButtonClickEvent);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // comboBoxBaudrate
            // 
            this.comboBoxBaudrate.AllowDrop = true;
            resources.ApplyResources(this.comboBoxBaudrate, "comboBoxBaudrate");
            this.comboBoxBaudrate.Name = "comboBoxBaudrate";
            this.comboBoxBaudrate.SelectedValueChanged += new System.EventHandler(this.ComboBoxSelectEvent);
            // 
            // btnConnect
            // 
            resources.ApplyResources(this.btnConnect, "btnConnect");
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.ButtonClickEvent);
            // 
            // btnDisconnect
            // 
            resources.ApplyResources(this.btnDisconnect, "btnDisconnect");
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.ButtonClickEvent);
            // 
            // btnWrite
            // 
            resources.ApplyResources(this.btnWrite, "btnWrite");
            this.btnWrite.Name = "btnWrite";
            this.btnWrite.UseVisualStyleBackColor = true;
            this.btnWrite.Click += new System.EventHandler(this.ButtonClickEvent);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBoxStation
            // 
            this.comboBoxStation.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxStation, "comboBoxStation");
            this.comboBoxStation.Name = "comboBoxStation";
            this.comboBoxStation.SelectedValueChanged += new System.EventHandler(this.ComboBoxSelectEvent);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnWrite);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.comboBoxStation);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // FormDeviceSetup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnDisconnect);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.groupBoxCOMPort);
            this.Controls.Add(this.groupBoxDevice);
            this.HideOnClose = true;
            this.Name = "FormDeviceSetup";
            this.Load += new System.EventHandler(this.FormDeviceSetup_Load);
            this.groupBoxDevice.ResumeLayout(false);
            this.groupBoxDevice.PerformLayout();
            this.groupBoxCOMPort.ResumeLayout(false);
            this.groupBoxCOMPort.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
