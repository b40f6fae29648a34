using System;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// The main window. Communication calls buttonStatus and fillup_form through Invoke, since the
    /// unit's replies arrive on the port's event thread.
    /// </summary>
    public partial class Form1 : Form
    {
        private Communication comm = new Communication();

        /// <summary>
        /// Takes a BUTTONS value once the handshake or an operation has finished.
        /// </summary>
        public Action<int> buttonStatus;

        /// <summary>
        /// Shows the settings of a completed read.
        /// </summary>
        public Action fillup_form;

        public Form1()
        {
            InitializeComponent();
            portList.Items.AddRange(comm.getPortNames());
            baudList.Items.AddRange(comm.getBaudRates());
            // Every value ends a wait for the unit, so each one lets the user start the next operation.
            buttonStatus = button => enableButtons(true);
            fillup_form = fillForm;
            enableButtons(false);
        }

        /// <summary>
        /// Read, Write and Clear are off until the link's handshake and while an operation runs, so
        /// that no command reaches the unit in the middle of another.
        /// </summary>
        private void enableButtons(bool enabled)
        {
            read.Enabled = enabled;
            write.Enabled = enabled;
            clear.Enabled = enabled;
        }

        private void connect_Click(object sender, EventArgs e)
        {
            if (connect.Text == "Disconnect")
            {
                comm.closePort();
                enableButtons(false);
                connect.Text = "Connect";
            }
            else
            {
                comm.openPort(this, (string)portList.SelectedItem, (string)baudList.SelectedItem, display);
                connect.Text = "Disconnect";
            }
        }

        private void read_Click(object sender, EventArgs e)
        {
            enableButtons(false);
            comm.readConfiguration(this);
        }

        private void write_Click(object sender, EventArgs e)
        {
            writeStruct ws = new writeStruct
            {
                ContactNumber1 = contactNumber1.Text,
                ContactNumber2 = contactNumber2.Text,
                ContactNumber3 = contactNumber3.Text,
                ControlCenterNumber = controlCenterNumber.Text,
                SMSMessageCenter = smsMessageCenter.Text,
                GPRSDial = gprsDial.Text,
                APN = apn.Text,
                GPRSUser = gprsUser.Text,
                GPRSPass = gprsPass.Text,
                TID = tid.Text,
                ServerName = serverName.Text,
                ServerPort = serverPort.Text,
                SpeedLimit = speedLimit.Text,
                G2R = g2r.Text,
                TRA = tra.Text,
                Protocol = (string)protocol.SelectedItem,
                TOW = tow.Checked
            };
            enableButtons(false);
            comm.writeConfiguration(this, ws);
        }

        private void clear_Click(object sender, EventArgs e)
        {
            enableButtons(false);
            comm.clearConfiguration(this);
        }

        /// <summary>
        /// The first line holds the $INI fields and the second the $INO fields, each in its
        /// command's order.
        /// </summary>
        private void fillForm()
        {
            string[] ini = comm.getConfigParam(0);
            string[] ino = comm.getConfigParam(1);
            contactNumber1.Text = ini[0];
            contactNumber2.Text = ini[1];
            contactNumber3.Text = ini[2];
            controlCenterNumber.Text = ini[3];
            smsMessageCenter.Text = ini[4];
            gprsDial.Text = ino[0];
            apn.Text = ino[1];
            gprsUser.Text = ino[2];
            gprsPass.Text = ino[3];
            tid.Text = ino[4];
            serverName.Text = ino[5];
            serverPort.Text = ino[6];
            speedLimit.Text = ino[7];
        }
    }
}
