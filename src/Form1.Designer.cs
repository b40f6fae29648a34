using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    partial class Form1
    {
        internal ComboBox portList, baudList, protocol;
        internal Button connect, read, write, clear;
        internal TextBox contactNumber1, contactNumber2, contactNumber3, controlCenterNumber, smsMessageCenter;
        internal TextBox gprsDial, apn, gprsUser, gprsPass, tid, serverName, serverPort, speedLimit, g2r, tra;
        internal CheckBox tow;
        internal RichTextBox display;

        /// <summary>
        /// The port, baud rate and buttons stand on the top row; below them the $INI, $G2R, $TRA,
        /// $SUDP and $TOW inputs fill the left column, the $INO inputs the right, and the display
        /// window the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "GPS tracking unit setup";
            ClientSize = new System.Drawing.Size(670, 500);
            portList = addControl(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 10, 10, 120);
            baudList = addControl(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 140, 10, 100);
            connect = addButton("Connect", 0, connect_Click);
            read = addButton("Read", 1, read_Click);
            write = addButton("Write", 2, write_Click);
            clear = addButton("Clear", 3, clear_Click);
            contactNumber1 = addInput(new TextBox(), "Contact number 1", 0, 0);
            contactNumber2 = addInput(new TextBox(), "Contact number 2", 0, 1);
            contactNumber3 = addInput(new TextBox(), "Contact number 3", 0, 2);
            controlCenterNumber = addInput(new TextBox(), "Control center number", 0, 3);
            smsMessageCenter = addInput(new TextBox(), "SMS message center", 0, 4);
            g2r = addInput(new TextBox(), "G2R", 0, 5);
            tra = addInput(new TextBox(), "TRA", 0, 6);
            protocol = addInput(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "Protocol", 0, 7);
            protocol.Items.AddRange(new object[] { "TCP", "UDP" });
            protocol.SelectedIndex = 0;
            tow = addInput(new CheckBox(), "TOW", 0, 8);
            gprsDial = addInput(new TextBox(), "GPRS dial", 1, 0);
            apn = addInput(new TextBox(), "APN", 1, 1);
            gprsUser = addInput(new TextBox(), "GPRS user", 1, 2);
            gprsPass = addInput(new TextBox(), "GPRS password", 1, 3);
            tid = addInput(new TextBox(), "TID", 1, 4);
            serverName = addInput(new TextBox(), "Server name", 1, 5);
            serverPort = addInput(new TextBox(), "Server port", 1, 6);
            speedLimit = addInput(new TextBox(), "Speed limit", 1, 7);
            display = addControl(new RichTextBox { ReadOnly = true, Height = 190 }, 10, 300, 650);
        }

        private T addControl<T>(T control, int x, int y, int width) where T : Control
        {
            control.Location = new System.Drawing.Point(x, y);
            control.Width = width;
            Controls.Add(control);
            return control;
        }

        private Button addButton(string text, int index, System.EventHandler click)
        {
            Button button = addControl(new Button { Text = text }, 260 + index * 100, 9, 90);
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Places an input in its column and row, with its label to the left.
        /// </summary>
        private T addInput<T>(T input, string label, int column, int row) where T : Control
        {
            int x = 10 + column * 330, y = 50 + row * 27;
            addControl(new Label { Text = label }, x, y + 3, 130);
            return addControl(input, x + 135, y, 180);
        }
    }
}
