// Stand-in for System.IO.Ports.SerialPort, compiled in where the OS is not Windows: Mono's port
// never raises DataReceived and no serial device is here, so this one is wired to the
// TrackingUnit stand-in. Only the members that Communication calls are here.
using System.Text;
using System.Threading;
using WindowsFormsApplication1;

namespace System.IO.Ports
{
    /// <summary>
    /// What the unit sends waits as unread text until ReadExisting. Like the real port, one thread
    /// of the port's own raises DataReceived, one call at a time, while unread text waits.
    /// </summary>
    class SerialPort
    {
        // One unit for the life of the program, so its settings outlast a disconnect.
        private static TrackingUnit unit = new TrackingUnit();

        private string unread = string.Empty;
        private Thread events;

        public event SerialDataReceivedEventHandler DataReceived;
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }

        public bool IsOpen
        {
            get { return events != null; }
        }

        public static string[] GetPortNames()
        {
            return new string[] { TrackingUnit.PortName };
        }

        public void Open()
        {
            if (PortName != TrackingUnit.PortName)
                throw new IOException("The port '" + PortName + "' does not exist.");
            unread = unit.open();
            events = new Thread(raiseEvents);
            events.IsBackground = true;
            events.Start();
        }

        public void Close()
        {
            events = null;
        }

        public void Write(string text)
        {
            if (!IsOpen)
                throw new InvalidOperationException("The port is closed.");
            lock (unit)
                unread += unit.receive(text);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            Write(Encoding.ASCII.GetString(buffer, offset, count));
        }

        public string ReadExisting()
        {
            lock (unit)
            {
                string text = unread;
                unread = string.Empty;
                return text;
            }
        }

        /// <summary>
        /// Looks for unread text every few milliseconds, as the real port's event loop waits for
        /// the device, so a reply to a Write made in the handler is raised after the handler
        /// returns. A thread that a reopening has replaced stops, and the lock keeps it from
        /// raising beside its successor. The framework's event arguments have no public
        /// constructor, and Communication does not read them.
        /// </summary>
        private void raiseEvents()
        {
            while (events == Thread.CurrentThread)
            {
                Thread.Sleep(10);
                lock (this)
                    if (DataReceived != null && unread.Length > 0)
                        DataReceived(this, null);
            }
        }
    }
}
