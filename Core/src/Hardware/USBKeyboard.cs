/*
 * Emulates a USB keyboard over the keyboard stream that USBCompositeDevice creates in SetUp, so
 * SetUp must have succeeded before any send. Each key event is a 9-byte HID input report: byte 0
 * is report ID 1, byte 1 holds the modifier bits, byte 2 stays zero and byte 3 holds the key
 * usage, with the remaining key slots zero. GetByte translates characters into a usage and
 * modifier pair, and SendByte writes a press report, then an empty release report, pausing after
 * each. The _mod field carries the modifier between calls, and _overide lets a modifier held with
 * HoldDown survive later SendChar calls until AllUp.
 */
using System.Threading;
using System.IO.Ports;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using GHI.OSHW.Hardware;
using Microsoft.SPOT.Hardware.UsbClient;
using Core.Utils;

namespace Core.Hardware
{
    public class USBKeyboard
    {
        /// <summary>
        /// Shared device whose KeyboardStream is fetched at every write rather than cached here, so
        /// the stream created by the latest SetUp is the one used.
        /// </summary>
        private USBCompositeDevice usbCompositeDevice;
        /// <summary>
        /// True between HoldDown(Modifiers) and AllUp; while it is set, SendChar keeps _mod instead
        /// of taking the character's own modifier.
        /// </summary>
        private bool _overide;
        /// <summary>
        /// Modifier byte written into byte 1 of every press report from SendByte; SendChar,
        /// SendFKey and two HoldDown overloads set it.
        /// </summary>
        private byte _mod;


        public USBKeyboard(USBCompositeDevice aUSBCompositeDevice)
        {
            usbCompositeDevice = aUSBCompositeDevice;
        }

        /// <summary>
        /// Sends a byte to the keyboard report
        /// </summary>
        /// <param name="b">byte</param>
        public void SendByte(byte b, int waitAfterPress, int waitAfterRelease)
        {
            // Requires SetUp to have returned true; KeyboardStream is null until then, and the
            // Write below would throw.
            UsbStream keyboardStream = usbCompositeDevice.KeyboardStream;

            // Nine bytes: report ID, modifier, reserved byte, then six key slots, matching the
            // report with ID 1 in the HID report descriptor. New arrays are zeroed, so unused
            // slots mean no key.
            byte[] keyBuffer = new byte[9];
            keyBuffer[0] = 1;


            //for directly coding shift characters, must direct set modifier

            keyBuffer[1] = _mod;

            // Only the first key slot is used, so at most one key plus modifiers is down at a
            // time.
            keyBuffer[3] = b;

            keyboardStream.Write(keyBuffer, 0, 9);

            Thread.Sleep(waitAfterPress);

            UsbStream keyboardStream2 = usbCompositeDevice.KeyboardStream;

            // Release report with every modifier and key byte zero. The host also sees held
            // modifiers released here, but _mod and _overide are untouched, so the next press
            // sends them again.
            byte[] keyBufferBlank = new byte[9];
            keyBufferBlank[0] = 1;


            keyboardStream2.Write(keyBufferBlank, 0, 9);

            Thread.Sleep(waitAfterRelease);
        }

        //leave mod where it is to emulate caps lock
        public void HoldDown(char c)
        {
            // Sends only a press with the character's own usage and modifier and no release. It
            // leaves _mod and _overide alone, so the key stays down on the host until AllUp or the
            // release in a later SendByte.
            byte[] code = GetByte(c);

            UsbStream keyboardStream = usbCompositeDevice.KeyboardStream;

            byte[] keyBuffer = new byte[9];
            keyBuffer[0] = 1;

            keyBuffer[1] = code[1];

            keyBuffer[3] = code[0];

            keyboardStream.Write(keyBuffer, 0, 9);
        }

        public void HoldDown(ArrowKeys arrow)
        {
            UsbStream keyboardStream = usbCompositeDevice.KeyboardStream;

            byte[] keyBuffer = new byte[9];
            keyBuffer[0] = 1;


            // Byte 1 stays zero, so the arrow is pressed with no modifier whatever _mod holds, and
            // no release is sent.
            keyBuffer[3] = (byte)arrow;

            keyboardStream.Write(keyBuffer, 0, 9);
        }

        public void HoldDown(ArrowKeys arrow, Modifiers mod)
        {

            // Stores the modifier in _mod without setting _overide, so the next SendChar replaces
            // it with the character's own modifier.
            _mod = (byte)mod;

            UsbStream keyboardStream = usbCompositeDevice.KeyboardStream;

            byte[] keyBuffer = new byte[9];
            keyBuffer[0] = 1;

            keyBuffer[1] = _mod;
            keyBuffer[3] = (byte)arrow;

            keyboardStream.Write(keyBuffer, 0, 9);
        }


        public void HoldDown(Modifiers mod, int waitAfterPress = 15)
        {

            // Kept in _mod and, with _overide set below, reused by each later SendChar until
            // AllUp.
            _mod = (byte)mod;

            UsbStream keyboardStream = usbCompositeDevice.KeyboardStream;

            byte[] keyBuffer = new byte[9];
            keyBuffer[0] = 1;

            // Key slots stay zero, so the host sees a bare modifier press.
            keyBuffer[1] = _mod;

            keyboardStream.Write(keyBuffer, 0, 9);

            Thread.Sleep(waitAfterPress);

            // Makes SendChar keep this modifier instead of overwriting it.
            _overide = true;
        }

        public void AllUp(int waitAfterPress = 20)
        {
            UsbStream keyboardStream2 = usbCompositeDevice.KeyboardStream;

            byte[] keyBufferBlank = new byte[9];
            keyBufferBlank[0] = 1;

            // With byte 1 and all key slots zero, this report releases every key and modifier on
            // the host.
            keyBufferBlank[1] = 0;
            keyboardStream2.Write(keyBufferBlank, 0, 9);

            Thread.Sleep(waitAfterPress);
            // _mod itself is not cleared here; the next SendChar or SendFKey overwrites it.
            _overide = false;

        }


        /// <summary>
        /// Sends a character
        /// </summary>
        /// <param name="c">character to send</param>

        public void SendChar(char c, int waitAfterPress = 15, int waitAfterRelease = 15)
        {
            // GetByte returns {usage, modifier}; for 'A' that is {0x04, 0x02}, a letter usage with
            // left shift.
            byte[] code = GetByte(c);

            // Unless a modifier is held, the character's own shift state replaces _mod, so 'a'
            // sent after 'A' goes without shift.
            if (!_overide)
            {
                _mod = code[1];
            }
            SendByte(code[0], waitAfterPress, waitAfterRelease);

        }

        public void SendFKey(int key, int waitAfterPress = 15, int waitAfterRelease = 15)
        {
            // Maps 1-12 to usages 58-69 and 13-24 to 104-115: F5 gives 5 + 57 = 62, and F13 gives
            // 13 + 91 = 104.
            if (key > 0 && key < 13)
            {
                //F1-F12
                key += 57;
            }
            else if (key > 12 && key < 25)
            {
                //F13-F24
                key += 91;
            }
            else
            {
                // Out-of-range numbers such as 0 or 25 become usage 0, so a press and release with
                // no key is still sent and both waits still happen.
                key = 0;
            }
            // Clears _mod even while _overide is set, so after this a held modifier is no longer
            // sent by SendChar until HoldDown(Modifiers) sets it again.
            _mod = 0;
            SendByte((byte)key, waitAfterPress, waitAfterRelease);
        }

        public void SendArrow(ArrowKeys arrow, int waitAfterPress = 15, int waitAfterRelease = 15)
        {
            // _mod is not changed, so the arrow goes with whatever modifier the last call left,
            // e.g. 0x02 after SendChar('A').
            SendByte((byte)arrow, waitAfterPress, waitAfterRelease);
        }

        /// <summary>
        /// Returns a two-byte array: index 0 is the HID keyboard usage and index 1 the modifier
        /// byte, where 0x02 is left shift per the Modifiers enum.
        /// </summary>
        public byte[] GetByte(char c)
        {
            // The cast keeps only the low 8 bits of the char, so matching is on that byte alone;
            // U+0161 becomes 0x61 and matches 'a'.
            byte x = (byte)c;
            byte mod = 0x00;

            switch (x)
            {
                //Alpha a-z:
                case (byte)'a':
                    // Letters a to z map to consecutive usages 0x04 to 0x1d; uppercase reuses the
                    // same usages with the shift bit.
                    x = 0x04;
                    break;
                case (byte)'b':
                    x = 0x05;
                    break;
                case (byte)'c':
                    x = 0x06;
                    break;
                case (byte)'d':
                    x = 0x07;
                    break;
                case (byte)'e':
                    x = 0x08;
                    break;
                case (byte)'f':
                    x = 0x09;
                    break;
                case (byte)'g':
                    x = 0x0a;
                    break;
                case (byte)'h':
                    x = 0x0b;
                    break;
                case (byte)'i':
                    x = 0x0c;
                    break;
                case (byte)'j':
                    x = 0x0d;
                    break;
                case (byte)'k':
                    x = 0x0e;
                    break;
                case (byte)'l':
                    x = 0x0f;
                    break;
                case (byte)'m':
                    x = 0x10;
                    break;
                case (byte)'n':
                    x = 0x11;
                    break;
                case (byte)'o':
                    x = 0x12;
                    break;
                case (byte)'p':
                    x = 0x13;
                    break;
                case (byte)'q':
                    x = 0x14;
                    break;
                case (byte)'r':
                    x = 0x15;
                    break;
                case (byte)'s':
                    x = 0x16;
                    break;
                case (byte)'t':
                    x = 0x17;
                    break;
                case (byte)'u':
                    x = 0x18;
                    break;
                case (byte)'v':
                    x = 0x19;
                    break;
                case (byte)'w':
                    x = 0x1a;
                    break;
                case (byte)'x':
                    x = 0x1b;
                    break;
                case (byte)'y':
                    x = 0x1c;
                    break;
                case (byte)'z':
                    x = 0x1d;
                    break;

                //Alpha A-Z:
                case (byte)'A':
                    x = 0x04;
                    mod = 0x02;
                    break;
                case (byte)'B':
                    x = 0x05;
                    mod = 0x02;
                    break;
                case (byte)'C':
                    x = 0x06;
                    mod = 0x02;
                    break;
                case (byte)'D':
                    x = 0x07;
                    mod = 0x02;
                    break;
                case (byte)'E':
                    x = 0x08;
                    mod = 0x02;
                    break;
                case (byte)'F':
                    x = 0x09;
                    mod = 0x02;
                    break;
                case (byte)'G':
                    x = 0x0a;
                    mod = 0x02;
                    break;
                case (byte)'H':
                    x = 0x0b;
                    mod = 0x02;
                    break;
                case (byte)'I':
                    x = 0x0c;
                    mod = 0x02;
                    break;
                case (byte)'J':
                    x = 0x0d;
                    mod = 0x02;
                    break;
                case (byte)'K':
                    x = 0x0e;
                    mod = 0x02;
                    break;
                case (byte)'L':
                    x = 0x0f;
                    mod = 0x02;
                    break;
                case (byte)'M':
                    x = 0x10;
                    mod = 0x02;
                    break;
                case (byte)'N':
                    x = 0x11;
                    mod = 0x02;
                    break;
                case (byte)'O':
                    x = 0x12;
                    mod = 0x02;
                    break;
                case (byte)'P':
                    x = 0x13;
                    mod = 0x02;
                    break;
                case (byte)'Q':
                    x = 0x14;
                    mod = 0x02;
                    break;
                case (byte)'R':
                    x = 0x15;
                    mod = 0x02;
                    break;
                case (byte)'S':
                    x = 0x16;
                    mod = 0x02;
                    break;
                case (byte)'T':
                    x = 0x17;
                    mod = 0x02;
                    break;
                case (byte)'U':
                    x = 0x18;
                    mod = 0x02;
                    break;
                case (byte)'V':
                    x = 0x19;
                    mod = 0x02;
                    break;
                case (byte)'W':
                    x = 0x1a;
                    mod = 0x02;
                    break;
                case (byte)'X':
                    x = 0x1b;
                    mod = 0x02;
                    break;
                case (byte)'Y':
                    x = 0x1c;
                    mod = 0x02;
                    break;
                case (byte)'Z':
                    x = 0x1d;
                    mod = 0x02;
                    break;

                //Numeric 0-9 (101 code)
                case (byte)'1':
                    // Digits 1 to 9 take usages 0x1e to 0x26, and 0 comes last at 0x27, following
                    // key order on the number row.
                    x = 0x1e;
                    break;
                case (byte)'2':
                    x = 0x1f;
                    break;
                case (byte)'3':
                    x = 0x20;
                    break;
                case (byte)'4':
                    x = 0x21;
                    break;
                case (byte)'5':
                    x = 0x22;
                    break;
                case (byte)'6':
                    x = 0x23;
                    break;
                case (byte)'7':
                    x = 0x24;
                    break;
                case (byte)'8':
                    x = 0x25;
                    break;
                case (byte)'9':
                    x = 0x26;
                    break;
                case (byte)'0':
                    x = 0x27;
                    break;

                //Control and punctuation keys
                case (byte)'\n':
                    // Only the line feed sends Enter; a carriage return falls to the default and
                    // gives usage 0.
                    x = 0x28; //Return (ENTER)
                    break;
                // 27 is the ASCII escape character.
                case (byte)27:
                    x = 0x29; //Escape
                    break;
                case (byte)'\b':
                    x = 0x2a; //Delete (Backspace)
                    break;
                case (byte)'\t':
                    x = 0x2b; //Tab
                    break;
                case (byte)' ':
                    x = 0x2c; //Spacebar
                    break;
                case (byte)'-':
                    x = 0x2d; //-
                    break;
                case (byte)'_':
                    x = 0x2d; //_
                    mod = 0x02;
                    break;
                case (byte)'=':
                    x = 0x2e; //=
                    break;
                case (byte)'+':
                    x = 0x2e; //+
                    mod = 0x02;
                    break;
                case (byte)'[':
                    x = 0x2f; //[
                    break;
                case (byte)'{':
                    x = 0x2f; //{
                    mod = 0x02;
                    break;
                case (byte)']':
                    x = 0x30; //]
                    break;
                case (byte)'}':
                    x = 0x30; //}
                    mod = 0x02;
                    break;
                case (byte)'\\':
                    x = 0x31; //\
                    break;
                case (byte)'|':
                    x = 0x31; //|
                    mod = 0x02;
                    break;
                case (byte)';':
                    x = 0x33; //;
                    break;
                case (byte)':':
                    x = 0x33; //:
                    mod = 0x02;
                    break;
                case (byte)',':
                    x = 0x36; //,
                    break;
                case (byte)'<':
                    x = 0x36; //<
                    mod = 0x02;
                    break;
                case (byte)'.':
                    x = 0x37; //.
                    break;
                case (byte)'>':
                    x = 0x37; //>
                    mod = 0x02;
                    break;
                case (byte)'/':
                    x = 0x38; // /
                    break;
                case (byte)'?':
                    x = 0x38; //?
                    mod = 0x02;
                    break;

                //Shifted number row
                case (byte)'!':
                    // Shifted symbols reuse the usage of the digit key that carries them, with
                    // shift added: '!' is 0x1e like '1'.
                    x = 0x1e;
                    mod = 0x02;
                    break;
                case (byte)'@':
                    x = 0x1f;
                    mod = 0x02;
                    break;
                case (byte)'#':
                    x = 0x20;
                    mod = 0x02;
                    break;
                case (byte)'$':
                    x = 0x21;
                    mod = 0x02;
                    break;
                case (byte)'%':
                    x = 0x22;
                    mod = 0x02;
                    break;
                case (byte)'^':
                    x = 0x23;
                    mod = 0x02;
                    break;
                case (byte)'&':
                    x = 0x24;
                    mod = 0x02;
                    break;
                case (byte)'*':
                    x = 0x25;
                    mod = 0x02;
                    break;
                case (byte)'(':
                    x = 0x26;
                    mod = 0x02;
                    break;
                case (byte)')':
                    x = 0x27;
                    mod = 0x02;
                    break;

                default:
                    // Any other character, such as a carriage return, quotes, '`' or '~', yields
                    // usage 0 with no modifier, which SendByte sends as an empty press and
                    // release.
                    x = 0x00;
                    break;
            }

            byte[] returnresult = new byte[2];

            returnresult[0] = x;
            returnresult[1] = mod;

            return returnresult;
        }
        /// <summary>
        /// Sends a string
        /// </summary>
        /// <param name="s">string to send</param>
        public void SendString(string s)
        {
            // A null string throws here; an empty one sends nothing.
            char[] charArray = s.ToCharArray();

            foreach (char c in charArray)
            {
                // Uses the default 15 ms after press and 15 ms after release, about 30 ms per
                // character plus write time.
                SendChar(c);
            }
        }

        public void SendString(string s, int delay)
        {
            char[] charArray = s.ToCharArray();

            foreach (char c in charArray)
            {
                // The same delay is applied after the press and after the release of each
                // character.
                SendChar(c, delay, delay);
            }
        }

        /// <summary>
        /// Values are HID keyboard usages written straight into the key slot: 79 to 82 are the
        /// arrow keys, 40 is Enter and 102 is Power.
        /// </summary>
        public enum ArrowKeys
        {
            Power = 102,
            LeftArrow = 80,
            UpArrow = 82,
            RightArrow = 79,
            DownArrow = 81,
            Enter = 40,

        }
        /// <summary>
        /// Bit flags for report byte 1, one bit per modifier from left Ctrl (bit 0) to right GUI
        /// (bit 7) in the order the report descriptor declares; combined values such as
        /// LeftCtrlShift = 3 set two bits.
        /// </summary>
        public enum Modifiers
        {
            None = 0,
            LeftCtrl = 1,
            LeftShift = 2,
            LeftCtrlShift = LeftCtrl + LeftShift,
            LeftAlt = 4,
            LeftGUI = 8,
            RightCtrl = 16,
            RightShift = 32,
            RightCtrlShift = RightCtrl + RightShift,
            RightAlt = 64,
            RightGUI = 128,
        }
    }
}
