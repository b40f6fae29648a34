/*
 * Runs a text dialog with a device over a serial port and reports each result to a form. openPort
 * opens the port and hooks dataReceived, which echoes every received chunk to the rich text box
 * and collects it in bufferString. The first text containing "mode.\n" is answered with a line
 * ending and marks the link initialized. The read, write and clear methods set currentOperation,
 * empty the buffer and send one character. dataReceived then waits for the expected reply text,
 * finishes the operation, shows a message and updates the buttons through the form's delegates.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// The exchange dataReceived is waiting on; with None, incoming text is only displayed and
    /// checked for the initial banner.
    /// </summary>
    enum OPERATIONS
    {

        None,
        ReadConfiguration,
        WriteConfiguration,
        EraseConfiguration

    }

    /// <summary>
    /// Write steps in the order they run; each Send step waits for the OK that answers the cmds
    /// entry sent on entering it, so SendINI waits on the reply to cmds[0] and SendTOW on the reply
    /// to cmds[5].
    /// </summary>
    enum WRITEOPS
    {

        Init,
        SendINI,
        SendINO,
        SendG2R,
        SendTRA,
        SendSUDP,
        SendTOW

    }

    class Communication
    {
        /// <summary>
        /// Read once when the object is created, so ports attached later are not returned by
        /// getPortNames.
        /// </summary>
        private string[] comports = SerialPort.GetPortNames();
        private SerialPort sport = new SerialPort();
        private string[] baudrates = { "4800", "9600", "14400" };

        private RichTextBox _displayWindow;
        /// <summary>
        /// Cleared by closePort, so reopening the port waits for the banner again.
        /// </summary>
        private bool initialized = false;
        private string enterString = "\r\n";
        private string readConfigString = "7";
        /// <summary>
        /// Filled by writeConfiguration; indexes 0 to 5 are used.
        /// </summary>
        private string[] cmds = new string[10];

        private Form1 myform;

        private OPERATIONS currentOperation = OPERATIONS.None;
        private WRITEOPS currentMode = WRITEOPS.Init;

        /// <summary>
        /// Replies can arrive split across several events, so text is collected here until a marker
        /// is seen; for example "O" followed by "K\r\n" together end with "OK\r\n".
        /// </summary>
        private string bufferString = string.Empty;

        public string[] getPortNames()
        {
            return comports;
        }

        public string[] getBaudRates()
        {
            return baudrates;
        }
        
        /// <summary>
        /// The handler is removed before it is added, so calling openPort again on the same
        /// instance still leaves one subscription and each chunk is handled once; int.Parse throws
        /// if baud is not numeric.
        /// </summary>
        public void openPort(Form1 myform, string portname, string baud, RichTextBox rfb)
        {
            this.myform = myform;
            sport.PortName = portname;
            sport.BaudRate = int.Parse(baud);
            sport.Parity = Parity.None;
            sport.DataBits = 8;
            sport.StopBits = StopBits.One;
            sport.Open();
            sport.DataReceived -= new SerialDataReceivedEventHandler(dataReceived);
            sport.DataReceived += new SerialDataReceivedEventHandler(dataReceived);
            _displayWindow = rfb;
            currentOperation = OPERATIONS.None;
            bufferString = string.Empty;
        }

        public void closePort()
        {
            // A closed port cannot be written to, so only an open link is told to quit.
            if (sport.IsOpen)
            {
                sport.Write("0");
                sport.Close();
            }
            initialized = false;
        }

        [STAThread]
        private void DisplayData(String msg)
        {          
            // DataReceived is raised off the UI thread, so the text box is updated through Invoke,
            // which waits until the UI thread has appended the text.
            _displayWindow.Invoke(new EventHandler(delegate
            {
                _displayWindow.AppendText(msg);
                _displayWindow.ScrollToCaret();
            }));
        }

        private void dataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Returns whatever is buffered now, which may be only part of a reply.
            string m = sport.ReadExisting();
            DisplayData(m);

            if (!initialized)
            {
                bufferString += m;
                // Contains checks the whole buffer, so the banner is found even when it arrived
                // split across chunks.
                if (bufferString.Contains("mode.\n"))
                {
                    sport.Write(enterString);
                    initialized = true;
                    myform.Invoke(myform.buttonStatus, (int)BUTTONS.Clear);
                    MessageBox.Show("Connection complete", "Success");
                }
            }

            // Data that arrives while no operation is set falls through here with no effect. Each
            // operation sets None once it completes, so later data does not complete it again.
            switch(currentOperation)
            {

                case OPERATIONS.ReadConfiguration:
                    bufferString += m;
                    // The read is done only once this menu line has arrived, which comes after the
                    // configuration lines that readConfigParser needs.
                    if (bufferString.Contains("0. Quit.\r\n"))
                    {
                        currentOperation = OPERATIONS.None;
                        // Parsing runs before fillup_form, so the form reads the new arrays
                        // through getConfigParam.
                        readConfigParser();
                        myform.Invoke(myform.fillup_form);
                        MessageBox.Show("Configuration Read Complete", "Success");
                        myform.Invoke(myform.buttonStatus, (int)BUTTONS.Read);
                    }                    
                    break;

                case OPERATIONS.WriteConfiguration:
                    bufferString += m;
                    switch(currentMode)
                    {

                        case WRITEOPS.Init:
                            // EndsWith needs the marker at the very end of the buffer; if more
                            // text follows it in the same chunk, this step waits for a later chunk
                            // that ends that way.
                            if (bufferString.EndsWith("mode\r\n"))
                            {
                                currentMode = WRITEOPS.SendINI;
                                // Emptying the buffer before sending leaves it holding only the
                                // reply to the command just sent.
                                bufferString = string.Empty;
                                sport.Write(cmds[0]);
                            }
                            break;

                        case WRITEOPS.SendINI:
                            if (bufferString.EndsWith("OK\r\n"))
                            {
                                currentMode = WRITEOPS.SendINO;
                                bufferString = string.Empty;
                                sport.Write(cmds[1]);
                            }
                            break;

                        case WRITEOPS.SendINO:
                            if (bufferString.EndsWith("OK\r\n"))
                            {
                                currentMode = WRITEOPS.SendG2R;
                                bufferString = string.Empty;
                                sport.Write(cmds[2]);
                            }
                            break;

                        case WRITEOPS.SendG2R:
                            if (bufferString.EndsWith("OK\r\n"))
                            {
                                currentMode = WRITEOPS.SendTRA;
                                bufferString = string.Empty;
                                sport.Write(cmds[3]);
                            }
                            break;

                        case WRITEOPS.SendTRA:
                            if (bufferString.EndsWith("OK\r\n"))
                            {
                                currentMode = WRITEOPS.SendSUDP;
                                bufferString = string.Empty;
                                sport.Write(cmds[4]);
                            }
                            break;

                        case WRITEOPS.SendSUDP:
                            if (bufferString.EndsWith("OK\r\n"))
                            {
                                currentMode = WRITEOPS.SendTOW;
                                bufferString = string.Empty;
                                sport.Write(cmds[5]);
                            }
                            break;
                        case WRITEOPS.SendTOW:
                            if (bufferString.EndsWith("OK\r\n"))
                            {
                                // The last step sends one raw byte instead of a string and sets
                                // None, so later OK lines do not repeat the write.
                                byte[] b = { 0x1b };
                                currentOperation = OPERATIONS.None;
                                sport.Write(b, 0, 1);
                                MessageBox.Show("Configuration Complete", "Success");
                                myform.Invoke(myform.buttonStatus, (int)BUTTONS.Write);
                            }                         
                            break;

                    }
                    break;

                case OPERATIONS.EraseConfiguration:
                    bufferString += m;
                    // Uses the same menu-line marker as a read to detect that the erase has
                    // finished.
                    if (bufferString.Contains("0. Quit.\r\n"))
                    {
                        currentOperation = OPERATIONS.None;
                        MessageBox.Show("Tracking unit settings cleared", "Success");
                        myform.Invoke(myform.buttonStatus, (int)BUTTONS.Clear);
                    }                    
                    break;

            }
        }

        /// <summary>
        /// The operation and buffer are set before writing, so the reply is collected under
        /// ReadConfiguration.
        /// </summary>
        public void readConfiguration(Form1 myform)
        {
            currentOperation = OPERATIONS.ReadConfiguration;
            bufferString = string.Empty;
            sport.Write(readConfigString);
            this.myform = myform;
        }

        /// <summary>
        /// Removes commas, carriage returns and line feeds, so one value cannot add fields or end a
        /// command early; "12,3\r" becomes "123", and null is returned as is and becomes an empty
        /// field when concatenated.
        /// </summary>
        private static string sanitize(string value)
        {
            if (value == null)
                return value;
            return value.Replace(",", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        public void writeConfiguration(Form1 myform, writeStruct ws)
        {
            this.myform = myform;

            // All commands are built before anything is sent; each is one comma-separated line
            // ending in "\r\n", sent one at a time by the WRITEOPS steps.
            cmds[0] = "$INI," + sanitize(ws.ContactNumber1) + "," + sanitize(ws.ContactNumber2) + ","
                        + sanitize(ws.ContactNumber3) + "," + sanitize(ws.ControlCenterNumber)
                            + "," + sanitize(ws.SMSMessageCenter) + ",dormerex\r\n";

            // The two trailing commas leave the last two fields empty.
            cmds[1] = "$INO," + sanitize(ws.GPRSDial) + "," + sanitize(ws.APN) + ","
                        + sanitize(ws.GPRSUser) + "," + sanitize(ws.GPRSPass) + ","
                            + sanitize(ws.TID) + "," + sanitize(ws.ServerName) + ","
                                + sanitize(ws.ServerPort) + "," 
                                    + sanitize(ws.SpeedLimit) + ",,\r\n";

            cmds[2] = "$G2R," + sanitize(ws.G2R) + "\r\n";

            cmds[3] = "$TRA," + sanitize(ws.TRA) + "\r\n";

            // The match is exact and case-sensitive, so "udp" or any other value gives 0.
            if (ws.Protocol.Equals("UDP"))
                cmds[4] = "$SUDP,1\r\n";
            else
                cmds[4] = "$SUDP,0\r\n";

            // When TOW is set, the command carries the fixed values 30 and 10.
            if (ws.TOW == false)
                cmds[5] = "$TOW,0\r\n";
            else
                cmds[5] = "$TOW,1,30,10\r\n";

            // State is reset before "1" is written, so the Init step handles the reply.
            currentOperation = OPERATIONS.WriteConfiguration;
            currentMode = WRITEOPS.Init;
            bufferString = string.Empty;
            sport.Write("1");
        }

        public void clearConfiguration(Form1 myform)
        {
            this.myform = myform;

            bufferString = string.Empty;
            currentOperation = OPERATIONS.EraseConfiguration;
            sport.Write("5");
        }

        /// <summary>
        /// Takes the text from index 2 up to the first "===", splits it on line feeds, and splits
        /// the first two lines on commas; "\r\nA,B\r\nC,D\r\n===" gives lines "A,B\r" and "C,D\r",
        /// so _config0 is {"A","B\r"}, with the carriage return kept.
        /// </summary>
        private void readConfigParser()
        {
            int offset = 2;
            int size = bufferString.IndexOf("===");
            bufferString = bufferString.Substring(offset, size - offset);
            string[] lines = bufferString.Split('\n');
            _config0 = lines[0].Split(new char[] { ',' });
            _config1 = lines[1].Split(new char[] { ',' });
        }
        private string[] _config0 = null;
        private string[] _config1 = null;
        /// <summary>
        /// Index 1 returns the second line's fields and any other index returns the first; both are
        /// null until a read has completed.
        /// </summary>
        public string[] getConfigParam(int index)
        {
            switch (index)
            {
                case 1:
                    return _config1;
                default:
                    return _config0;
            }
        }
    }
}
