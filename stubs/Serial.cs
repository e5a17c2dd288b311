// Stand-in for NETMF's System.IO.Ports.SerialPort and the two serial devices behind it:
// COM4 a GPS receiver sending $GPGGA/$GPRMC bursts from the set position each second, COM3 an
// ESP32 answering the AT commands the firmware sends, with the networks set in inputs.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using StandIn;

namespace System.IO.Ports
{
    public enum Parity { None, Odd, Even, Mark, Space }
    public enum StopBits { None, One, Two, OnePointFive }
    public enum Handshake { None, XOnXOff, RequestToSend, RequestToSendXOnXOff }
    public enum SerialData { Chars = 1, Eof }
    public enum SerialError { Frame = 8, Overrun = 16, RXOver = 1, RXParity = 4, TXFull = 256 }
    public class SerialDataReceivedEventArgs : EventArgs { }
    public class SerialErrorReceivedEventArgs : EventArgs { }
    public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);
    public delegate void SerialErrorReceivedEventHandler(object sender, SerialErrorReceivedEventArgs e);

    public class SerialPort : IDisposable
    {
        readonly string name;
        readonly List<byte> incoming = new List<byte>();
        readonly StringBuilder command = new StringBuilder();
        DateTime nextBurst;
        public Handshake Handshake;
        public event SerialDataReceivedEventHandler DataReceived;
        public event SerialErrorReceivedEventHandler ErrorReceived;

        /// <summary>
        /// Baud rate, parity, data bits and stop bits are all ignored.
        /// </summary>
        public SerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits) { Board.Start(); name = portName; }

        public void Open() { nextBurst = DateTime.UtcNow.AddMilliseconds(200); }
        public void Close() { incoming.Clear(); }
        public void Dispose() { Close(); }
        public void DiscardInBuffer() { lock (incoming) incoming.Clear(); }
        public void DiscardOutBuffer() { }

        public int BytesToRead
        {
            get
            {
                if (name == "COM4" && DateTime.UtcNow >= nextBurst)
                {
                    nextBurst = DateTime.UtcNow.AddSeconds(1);
                    // COM4 data is produced only while BytesToRead is polled, so DataReceived for
                    // it fires from inside this getter; a program that only waits for the event
                    // gets no GPS data.
                    Send(Gps.Burst(DateTime.UtcNow));
                }
                lock (incoming) return incoming.Count;
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            lock (incoming)
            {
                int n = Math.Min(Math.Min(count, buffer.Length - offset), incoming.Count);
                incoming.CopyTo(0, buffer, offset, n);
                incoming.RemoveRange(0, n);
                return n;
            }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            // Writes to any port but COM3 are discarded; on COM3 each line ending in CR LF is
            // answered at once into the input buffer.
            if (name != "COM3") return;
            command.Append(Encoding.UTF8.GetString(buffer, offset, count));
            string text = command.ToString();
            int end;
            while ((end = text.IndexOf("\r\n")) >= 0)
            {
                Send(Esp32.Answer(text.Substring(0, end)));
                text = text.Substring(end + 2);
            }
            command.Length = 0;
            command.Append(text);
        }

        void Send(string text)
        {
            lock (incoming) incoming.AddRange(Encoding.UTF8.GetBytes(text));
            // DataReceived runs on the thread that wrote or polled, before that call returns;
            // ErrorReceived is never raised, since no framing, parity or overrun errors are
            // simulated.
            if (DataReceived != null && text.Length > 0) DataReceived(this, new SerialDataReceivedEventArgs());
        }
    }
}

namespace StandIn
{
    public static class Gps
    {
        static string Checked(string body)
        {
            byte sum = 0;
            foreach (char c in body) sum ^= (byte)c;
            return "$" + body + "*" + sum.ToString("X2") + "\r\n";
        }

        static string Angle(double degrees, int width)
        {
            double a = Math.Abs(degrees);
            int whole = (int)a;
            return whole.ToString(new string('0', width)) + ((a - whole) * 60).ToString("00.0000", CultureInfo.InvariantCulture);
        }

        public static string Burst(DateTime utc)
        {
            bool fix = Board.Input("gps_fix") == "yes";
            double lat = Board.Number("gps_latitude"), lon = Board.Number("gps_longitude");
            string time = utc.ToString("HHmmss.00", CultureInfo.InvariantCulture);
            string position = fix ? Angle(lat, 2) + "," + (lat < 0 ? "S" : "N") + "," + Angle(lon, 3) + "," + (lon < 0 ? "W" : "E") : ",,,";
            string gga = Checked("GPGGA," + time + "," + position + "," + (fix ? "1,08" : "0,00") + ",0.9,15.0,M,-33.0,M,,");
            string rmc = Checked("GPRMC," + time + "," + (fix ? "A," : "V,") + position + ",0.0,0.0," + utc.ToString("ddMMyy", CultureInfo.InvariantCulture) + ",,,A");
            string burst = gga + rmc;
            while (burst.Length < 256) burst += Checked("GPGSA,A," + (fix ? "3" : "1") + ",,,,,,,,,,,,,1.8,0.9,1.5");
            return burst;
        }
    }

    public static class Esp32
    {
        static string joined = "";

        static IEnumerable<string[]> Networks()
        {
            foreach (string n in Board.Input("wifi_networks").Split(';'))
                if (n.Trim().Length > 0) yield return (n.Trim() + "::").Split(':');
        }

        public static string Answer(string command)
        {
            if (command == "AT+CWLAP")
            {
                var list = new StringBuilder();
                foreach (var n in Networks())
                    list.Append("+CWLAP:(" + (n[1].Length > 0 ? 3 : 0) + ",\"" + n[0] + "\"," + (n[2].Length > 0 ? n[2] : "-60") + ",\"aa:bb:cc:dd:ee:ff\",6,0,0,4,4,7,1)\r\n");
                return list + "\r\nOK\r\n";
            }
            if (command.StartsWith("AT+CWJAP=\""))
            {
                string[] parts = command.Substring(9).Split(new[] { "\",\"" }, StringSplitOptions.None);
                string ssid = parts[0].Trim('"'), key = parts.Length > 1 ? parts[1].Trim('"') : "";
                foreach (var n in Networks())
                    if (n[0] == ssid && n[1] == key) { joined = ssid; return "WIFI CONNECTED\r\nWIFI GOT IP\r\n\r\nOK\r\n"; }
                joined = "";
                return "+CWJAP:1\r\n\r\nFAIL\r\n";
            }
            if (command == "AT+CWJAP_CUR?") return joined.Length > 0 ? "+CWJAP_CUR:\"" + joined + "\"\r\n\r\nOK\r\n" : "No AP\r\n\r\nOK\r\n";
            if (command == "AT+CIFSR") return "+CIFSR:STAIP,\"" + (joined.Length > 0 ? "127.0.0.1" : "0.0.0.0") + "\"\r\n\r\nOK\r\n";
            if (command == "AT+GMR") return "AT version:stand-in\r\n\r\nOK\r\n";
            if (command.StartsWith("AT")) return "\r\nOK\r\n";
            return "\r\nERROR\r\n";
        }
    }
}
