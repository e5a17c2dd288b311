/*
 * Converts between raw bytes and numbers, strings and floats for the program's binary data,
 * reading and writing little-endian values from byte arrays, streams and memory addresses. The
 * ref-offset overloads work as cursor readers: each reads at aOffset and moves it past what it
 * consumed. A caller can therefore decode consecutive fields of a record by passing the same
 * offset variable to successive calls. Float conversions reinterpret the 32 bits of an int or uint
 * instead of converting the numeric value. Several methods keep intermediate values in static
 * fields such as tempBytes and f, so the class holds state shared by all callers.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using GHI.OSHW.Hardware.LowLevel;
using Microsoft.SPOT.Hardware;

namespace Core.Utils {
    public static class BitUtils{
    	
        
        private static byte[] tempPixelBytes = new byte[4];
        /// <summary>
        /// Stores aValue's four little-endian bytes at aBytesAddress + aPixel * 4, treating the
        /// address as an array of floats; for example, pixel 3 lands 12 bytes past the base.
        /// </summary>
        public static void SetPixelInBytes(UInt32 aBytesAddress, UInt32 aPixel, float aValue) {
            tempPixelBytes = GetFloatBytes(aValue);
            AddressSpace.Write(aBytesAddress + aPixel * 4, tempPixelBytes, 0, tempPixelBytes.Length);
        }
		
        /// <summary>
        /// Reads a 4-byte little-endian length prefix, then that many bytes, and decodes them as
        /// UTF-8.
        /// </summary>
        public static string ToString_Int32LengthPrefixed(Stream s) {
            byte[] b = new byte[4];
            s.Read(b, 0, b.Length);
            int length = ToInt32(b, 0);
            byte[] buffer = new byte[length];
            s.Read(buffer, 0, buffer.Length);
            return new string(Encoding.UTF8.GetChars(buffer));
        }
        
        public static string ToString(byte[] aData, ref int aOffset) {
            return ToString(aData, ref aOffset, false);
        }
        
        /// <summary>
        /// Reads a length prefix of one byte (when aLengthIsByte is set) or four little-endian
        /// bytes, then that many UTF-8 bytes. For example, 03 00 00 00 61 62 63 at offset 0 yields
        /// "abc" and leaves aOffset at 7.
        /// </summary>
        public static string ToString(byte[] aData, ref int aOffset, bool aLengthIsByte) {
            int length=0;
            if(aLengthIsByte){
                length = aData[aOffset];
                aOffset += 1;
            }else{
                length = BitUtils.ToInt32(aData, ref aOffset);
            }
            // A length above 1024 is treated as zero, so the result is empty and aOffset only
            // moves past the prefix.
            if (length > 1024) length = 0;
            string result = "";
            if (length!=0) {
                result = new string(Encoding.UTF8.GetChars(aData, aOffset, length));
            }
            aOffset += length;
            return result;
        }
		
        private static float f = 0;
        /// <summary>
        /// Reinterprets the bit pattern through a pointer instead of converting the number, so
        /// 0x3F800000 yields 1.0f.
        /// </summary>
        public static float ToFloat(UInt32 aValue){
            unsafe {
                f = *((float*)&aValue);
            }
            return f;
        }
        public static float ToFloat(byte[] buffer, int offset) {
            return ToFloat(ToUInt32(buffer, offset));
        }
        /// <summary>
        /// Advances aOffset first and reads at aOffset - 4, which is the same as reading at the old
        /// offset and then stepping four bytes.
        /// </summary>
        public static float ToFloat(byte[] aData, ref int aOffset){
            aOffset += 4;
            return ToFloat(aData, aOffset - 4);
        }
        
        private static byte[] tempBytes = new byte[4];
        /// <summary>
        /// Reads four bytes into the shared tempBytes buffer and interprets them as a little-endian
        /// float.
        /// </summary>
        public static float ToFloat(FileStream fs) {
            fs.Read(tempBytes, 0, 4);
            return ToFloat(tempBytes, 0);
        }
        public static int ToInt32(byte[] aData, ref int aOffset){
            aOffset += 4;
            return (int)ToUInt32(aData, aOffset - 4);
        }
        
        private static int intTemp = 0;
        /// <summary>
        /// Takes the float's raw IEEE 754 bits as an int and splits them little-endian, the inverse
        /// of ToFloat(byte[], int).
        /// </summary>
        public static unsafe byte[] GetFloatBytes(float value){
            intTemp = *((int*)&value);
            return GetBytes(intTemp);
        }
		
        /// <summary>
        /// Assembles the value little-endian, so bytes 01 02 03 04 give 0x04030201.
        /// </summary>
        public static UInt32 ToUInt32(byte[] value, int index){
            return (UInt32)(value[index] | value[1 + index] << 8 | value[2 + index] << 16 | value[3 + index] << 24);
        }
        
        public static Int32 ToInt32(byte[] value, int index) {
            return (Int32)(value[index] | value[1 + index] << 8 | value[2 + index] << 16 | value[3 + index] << 24);
        }
        public static long ToLong(byte[]aData, ref int aOffset) {
            aOffset += 8;
            return ToLong(aData, aOffset - 8);
        }
        
        /// <summary>
        /// Each byte from the second on is widened to long before shifting, so the shifts by 32 to
        /// 56 keep their bits instead of wrapping as they would on an int.
        /// </summary>
        public static long ToLong( byte[] value, int index){
            return (long)(value[index] | (long)value[1 + index] << 8 | (long)value[2 + index] << 16 | (long)value[3 + index] << 24 | (long)value[4 + index] << 32 | (long)value[5 + index] << 40 | (long)value[6 + index] << 48 | (long)value[7 + index] << 56);
        }

        public static ushort ToUShort(FileStream fs) {
            fs.Read(tempBytes, 0, 2);
            return ToUShort(tempBytes);
        }
        public static ushort ToUShort(byte[] value) {
            ushort i = BitUtils.ToUShort(value, 0);
            return i;
        }
        /// <summary>
        /// Reads two bytes at aOffset and then advances it by 2.
        /// </summary>
        public static ushort ToUShort(byte[] aData, ref int aOffset){
            ushort i = BitUtils.ToUShort(aData, aOffset);
            aOffset += 2;
            return i;
        }
        public static short ToShort(byte[] buffer, int offset) {
            return (short)Microsoft.SPOT.Hardware.Utility.ExtractValueFromArray(buffer, offset, 2);
        }
        public static ushort ToUShort(byte[] buffer, int offset) {
            return (ushort)Microsoft.SPOT.Hardware.Utility.ExtractValueFromArray(buffer, offset, 2);
        }
        public static int ToInt(byte[] buffer, int offset) {
            return (int)Microsoft.SPOT.Hardware.Utility.ExtractValueFromArray(buffer, offset, 4);
        }
        
        private static UInt32 tempUint = 0;
        /// <summary>
        /// Reads four bytes at offset through ExtractValueFromArray and advances offset by 4.
        /// </summary>
        public static UInt32 ToUInt(byte[] buffer, ref int offset) {
            tempUint = Microsoft.SPOT.Hardware.Utility.ExtractValueFromArray(buffer, offset, 4);
            offset += 4;
            return tempUint;
        }
        public static bool ToBool(byte[] aData, ref int aOffset){
            bool b = (aData[aOffset] == 0);
            aOffset += 1;
            return b;
        }
        /// <summary>
        /// Writes the low byte first, so 0x1234 gives { 0x34, 0x12 }.
        /// </summary>
        public static byte[] GetBytes(ushort value){
            byte[] bytes = new byte[2];
            bytes[0] = (byte)((ushort)value);
            bytes[1] = (byte)((ushort)value >> 8);
            return bytes;
        }
        public static byte[] GetBytes(int value){
            byte[] bytes = new byte[4];
            bytes[0] = (byte)((int)value);
            bytes[1] = (byte)((int)value >> 8);
            bytes[2] = (byte)((int)value >> 16);
            bytes[3] = (byte)((int)value >> 24);
            return bytes;
        }

        /// <summary>
        /// Masks each shifted byte; the output is little-endian like the other GetBytes overloads.
        /// </summary>
        public static byte[] GetBytes(long value)
        {
            byte[] bytes = new byte[8];
            bytes[0] = (byte)(value & 0xff);
            bytes[1] = (byte)(value >> 8 & 0xff);
            bytes[2] = (byte)(value >> 16 & 0xff);
            bytes[3] = (byte)(value >> 24 & 0xff);
            bytes[4] = (byte)(value >> 32 & 0xff);
            bytes[5] = (byte)(value >> 40 & 0xff);
            bytes[6] = (byte)(value >> 48 & 0xff);
            bytes[7] = (byte)(value >> 56 & 0xff);
            return bytes;
        }
        public static char[] Bytes2Chars(byte[] Input) {
            return Bytes2Chars(Input, 0, Input.Length);
        }
        /// <summary>
        /// Maps each byte to the char with the same code, 0 to 255, with no text decoding.
        /// </summary>
        public static char[] Bytes2Chars(byte[] Input, int aStart, int aLength){
            char[] output = new char[aLength];
            for (int i = 0; i < aLength; i++) {
                output[i] = (char)Input[aStart + i];
            }
            return output;
        }
        /// <summary>
        /// Keeps only the low eight bits of each char, so characters above 0xFF lose their high
        /// byte.
        /// </summary>
        public static byte[] Chars2Bytes(char[] Input) {
            byte[] output = new byte[Input.Length];
            for (int i = 0; i < Input.Length; i++) {
                output[i] = (byte)Input[i];
            }
            return output;
        }
        /// <summary>
        /// Formats in lowercase hex, padded with zeros to MinLength digits; for example, 255 with 4
        /// gives "00ff".
        /// </summary>
        public static string Dec2Hex(int Input, int MinLength = 0) {
            return Input.ToString("x" + MinLength.ToString());
        }
        /// <summary>
        /// Each char is cut to its low byte before the checksum is taken.
        /// </summary>
        public static byte XorChecksum(string Data) {
            return XorChecksum(Chars2Bytes(Data.ToCharArray()));
        }
        
        /// <summary>
        /// XORs every byte together; an empty array gives 0, and 0x12, 0x34 gives 0x26.
        /// </summary>
        public static byte XorChecksum(byte[] Data){
            byte CheckSum = 0;
            for (int i = 0; i < Data.Length; ++i){
                CheckSum ^= Data[i];
            }
			
            return CheckSum;
        }
        /// <summary>
        /// Returns whether the first aData1.Length bytes of aData2 match aData1. Without a debugger
        /// the loop stops at the first mismatch. With one attached it runs through the whole array
        /// filling States, which is then discarded, and the result is the same.
        /// </summary>
        public static bool CompareBytes(byte[] aData1, byte[] aData2) {
            bool[] States = new bool[aData1.Length];
            bool SameState = false;
            bool SameStateWasTrue = true;
			
            for (int i = 0; i < aData1.Length; i++) {
                SameState = aData2[i] == aData1[i];
                States[i] = SameState;
                if (!SameState) {
                    if (SameStateWasTrue) {
                        SameStateWasTrue = false;
                        if (!System.Diagnostics.Debugger.IsAttached) {
                            break;
                        }
                    }
                }
            }
            States = null;
            return SameStateWasTrue;
        }
		
	
    }
}
