// Stand-in for the GPS tracking unit behind the serial port, compiled in where the OS is not
// Windows. It answers its text menu as far as Communication uses it and keeps what it is sent.
using System.Collections.Generic;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Answers each write with the text that the unit sends back. A key or a command line is taken
    /// whole, since Communication writes each in one call.
    /// </summary>
    class TrackingUnit
    {
        public const string PortName = "COM1";

        private const string menu = "1. Write settings\r\n5. Clear settings\r\n7. Read settings\r\n0. Quit.\r\n";

        // Each command's fields by the command's name, as the $ lines of configuration mode set them.
        private Dictionary<string, string> settings;
        private bool inMenu = false;
        private bool configuring = false;

        public TrackingUnit()
        {
            forget();
        }

        /// <summary>
        /// The greeting when the port opens; Enter then opens the menu.
        /// </summary>
        public string open()
        {
            inMenu = false;
            configuring = false;
            return "GPS tracking unit\r\nPress Enter for setup mode.\n";
        }

        public string receive(string text)
        {
            if (configuring)
                return configure(text);
            if (text == "\r\n")
            {
                inMenu = true;
                return menu;
            }
            if (!inMenu)
                return string.Empty;
            switch (text)
            {
                case "1":
                    configuring = true;
                    return "Configuration mode\r\n";
                case "5":
                    forget();
                    return menu;
                case "7":
                    return "\r\n" + settings["$INI"] + "\n" + settings["$INO"] + "\n" + settings["$G2R"] + ","
                        + settings["$TRA"] + "," + settings["$SUDP"] + "," + settings["$TOW"] + "\n===\r\n" + menu;
                case "0":
                    inMenu = false;
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// A line "$NAME,fields\r\n" keeps that command's fields. The escape byte goes back to the
        /// menu without printing it, since Communication reads nothing after a write.
        /// </summary>
        private string configure(string text)
        {
            if (text == "\x1b")
            {
                configuring = false;
                return string.Empty;
            }
            int comma = text.IndexOf(',');
            settings[text.Substring(0, comma)] = text.Substring(comma + 1).TrimEnd('\r', '\n');
            return "OK\r\n";
        }

        /// <summary>
        /// Empty fields, as many as each command has, so that a listing keeps its shape.
        /// </summary>
        private void forget()
        {
            settings = new Dictionary<string, string>
            {
                { "$INI", ",,,,," }, { "$INO", ",,,,,,,,," }, { "$G2R", "" }, { "$TRA", "" }, { "$SUDP", "" }, { "$TOW", "" }
            };
        }
    }
}
