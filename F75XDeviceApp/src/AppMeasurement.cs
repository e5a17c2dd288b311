/*
 * Serializes one spectrometer measurement to and from a flat binary record that follows the base
 * Measurement data. ToStream and FromStream handle the same fields in the same fixed order: six
 * wavelength interpolation coefficients, four spectra each preceded by an element count,
 * integration times and scan counts, the spectrometer zero, prediction names and values, Tags,
 * Lot, user defined values, and finally location and GPS bytes. Nothing in the record marks field
 * boundaries, so the two methods must always be changed together. FromStream copies every byte
 * left after the base part into the static buffer, then walks it with a single read pointer.
 */
using System.IO;
using System.Text;
using Core.Utils;
using Common;

namespace F75XDeviceApp
{
	public class AppMeasurement : Measurement
	{
		/// <summary>
		/// Defaults to one scan. Written as an integer after the two integration times, with the
		/// reference count first, and read back in that same order.
		/// </summary>
		public int SpecimenScansToAverage = 1;
		public int ReferenceScansToAverage = 1;
		
		/// <summary>
		/// PLSModel divides raw counts by these times. A zero time therefore yields infinities or
		/// NaN rather than an error.
		/// </summary>
		public float ReferenceIntegrationTime;
		public float SampleIntegrationTime;
		
		/// <summary>
		/// The six coefficients are passed in order C0 to C5 to
		/// SpectraUtils.GetInterpolatedSpectra. They are the first fields written after the base
		/// record.
		/// </summary>
		public float WavelengthInterpolationC0 ;
		public float WavelengthInterpolationC1 ;
		public float WavelengthInterpolationC2;
		public float WavelengthInterpolationC3 ;
		public float WavelengthInterpolationC4;
		public float WavelengthInterpolationC5;

        /// <summary>
        /// Starts empty, so an unfilled measurement serializes as a count of 0 with no values.
        /// PLSModel reads indexes 0 to SpectrometerSensorCount - 1 from these arrays, so they must
        /// hold at least that many values before BuildSpectra runs.
        /// </summary>
        public float[] LightReferenceSpectra = new float[0];
        public float[] DarkReferenceSpectra = new float[0];
        public float[] LightSpecimenSpectra = new float[0];
        public float[] DarkSpecimenSpectra = new float[0];
        /// <summary>
        /// Neither ToStream nor FromStream touches this value. A deserialized measurement keeps the
        /// initializer value of 256, and PLSModel uses it to size its working spectrum.
        /// </summary>
        public int SpectrometerSensorCount = 256;
		public float SpectrometerZero;
		
		/// <summary>
		/// Names and values are stored as two separate arrays, each with its own count. Nothing
		/// here forces their lengths to match.
		/// </summary>
		public string[] PredictionNames = new string[0];
		public float[] PredictionValues = new float[0];
		public string[] UserDefinedValues = new string[0];
		
		public float Longitude;
        public float Latitude;
        /// <summary>
        /// Stored as one raw byte each at the very end of the record, with no length prefix.
        /// </summary>
        public byte GPSFixQuality;
        public byte GPSSatellites;

        
        /// <summary>
        /// Static, so every instance shares it. ToStream does not use it, and each FromStream call
        /// replaces it with an array sized to the bytes left in the stream.
        /// </summary>
        static byte[] buffer = new byte[8096]; 
        public override void ToStream(Stream aStream)
        {
            // The version is set before the base part is written. This class's FromStream reads no
            // version and expects exactly the layout below.
            BinaryFormatVersion = 16;
            
            // The base part comes first, and FromStream likewise calls base.FromStream before
            // reading anything of its own.
            base.ToStream(aStream);

            //write the WavelengthInterpolation coefficients
            byte[] data = BitUtils.GetFloatBytes(WavelengthInterpolationC0);
            aStream.Write(data, 0, data.Length);

            data = BitUtils.GetFloatBytes(WavelengthInterpolationC1);
            aStream.Write(data, 0, data.Length);

            data = BitUtils.GetFloatBytes(WavelengthInterpolationC2);
            aStream.Write(data, 0, data.Length);

            data = BitUtils.GetFloatBytes(WavelengthInterpolationC3);
            aStream.Write(data, 0, data.Length);

            data = BitUtils.GetFloatBytes(WavelengthInterpolationC4);
            aStream.Write(data, 0, data.Length);

            data = BitUtils.GetFloatBytes(WavelengthInterpolationC5);
            aStream.Write(data, 0, data.Length);


            //write the light reference
            data = BitUtils.GetBytes(LightReferenceSpectra.Length);
            aStream.Write(data, 0, data.Length);
            foreach (float fltVal in LightReferenceSpectra)
            {
            	data = BitUtils.GetFloatBytes(fltVal);
                aStream.Write(data, 0, data.Length);
            }
            
            //write the dark reference
            data = BitUtils.GetBytes(DarkReferenceSpectra.Length);
            aStream.Write(data, 0, data.Length);
            foreach (float fltVal in DarkReferenceSpectra)
            {
                data = BitUtils.GetFloatBytes(fltVal);
                aStream.Write(data, 0, data.Length);
            }
            
            //write the light specimen
            data = BitUtils.GetBytes(LightSpecimenSpectra.Length);
            aStream.Write(data, 0, data.Length);
            foreach (float fltVal in LightSpecimenSpectra)
            {
                data = BitUtils.GetFloatBytes(fltVal);
                aStream.Write(data, 0, data.Length);
            }
            
            //write the dark specimen
            data = BitUtils.GetBytes(DarkSpecimenSpectra.Length);
            aStream.Write(data, 0, data.Length);
            foreach (float fltVal in DarkSpecimenSpectra)
            {
                data = BitUtils.GetFloatBytes(fltVal);
                aStream.Write(data, 0, data.Length);
            }
            

            // The order here is reference time, sample time, reference scans, specimen scans.
            // FromStream reads these four fields in that same order.
            data = BitUtils.GetFloatBytes(ReferenceIntegrationTime);
            aStream.Write(data, 0, data.Length);
            


            data = BitUtils.GetFloatBytes(SampleIntegrationTime);
            aStream.Write(data, 0, data.Length);

            data = BitUtils.GetBytes(ReferenceScansToAverage);
            aStream.Write(data, 0, data.Length);

            data = BitUtils.GetBytes(SpecimenScansToAverage);
            aStream.Write(data, 0, data.Length);
            
            //write the spectrometer zero
            data = BitUtils.GetFloatBytes(SpectrometerZero);
            aStream.Write(data, 0, data.Length);

            // Write Prediction Names            
            data = BitUtils.GetBytes(PredictionNames.Length);
            aStream.Write(data, 0, data.Length);
            
            foreach (string pred in PredictionNames) 
            {
            	// The string length is written as a single byte, so at most 255 bytes of the
            	// UTF-8 encoding are kept and the record reads back in step.
            	WriteString(aStream, pred);
            }
            
            //write Prediction Values             
            data = BitUtils.GetBytes(PredictionValues.Length);
            aStream.Write(data, 0, data.Length);
            
            foreach (float fltVal in PredictionValues)
            {
                data = BitUtils.GetFloatBytes(fltVal);
                aStream.Write(data, 0, data.Length);
            }
                        
            //write Tags
            // Tags and Lot are stored as a length byte followed by at most 255 UTF-8 bytes, with
            // no element count, so each is read back as exactly one string.
            WriteString(aStream, Tags);

            //write Lot
            WriteString(aStream, Lot);

            //write User Defined Values
            data = BitUtils.GetBytes(UserDefinedValues.Length);
            aStream.Write(data, 0, data.Length);
            
            foreach (string userDef in UserDefinedValues) 
            {
            	WriteString(aStream, userDef);
            }

            // write location
            data = BitUtils.GetFloatBytes(Longitude);
            aStream.Write(data, 0, data.Length);

            data = BitUtils.GetFloatBytes(Latitude);
            aStream.Write(data, 0, data.Length);

            aStream.WriteByte(GPSFixQuality);
            aStream.WriteByte(GPSSatellites);

            // Flushes the stream so the whole record is pushed through before returning.
            aStream.Flush();
        }

        public override void FromBytes(byte[] aData)
        {
            // Wraps the array in a MemoryStream, which gives FromStream the Length and Position it
            // depends on.
            FromStream(new MemoryStream(aData));
        }
        
        public override void FromStream(Stream aStream)
        {
            // The base reads its own fields first and leaves the stream positioned at the first
            // interpolation coefficient.
            base.FromStream(aStream);

            //read data into a buffer for faster access
            buffer = new byte[aStream.Length - aStream.Position];
            int ptr = 0, read;
            while (ptr < buffer.Length && (read = aStream.Read(buffer, ptr, buffer.Length - ptr)) > 0) ptr += read;
            // The pointer is reset so parsing starts at the first byte copied after the base part.
            ptr = 0;

            //read the WavelengthInterpolation coefficients
            WavelengthInterpolationC0 = BitUtils.ToFloat(buffer, ref ptr);
            WavelengthInterpolationC1 = BitUtils.ToFloat(buffer, ref ptr);
            WavelengthInterpolationC2 = BitUtils.ToFloat(buffer, ref ptr);
            WavelengthInterpolationC3 = BitUtils.ToFloat(buffer, ref ptr);
            WavelengthInterpolationC4 = BitUtils.ToFloat(buffer, ref ptr);
            WavelengthInterpolationC5 = BitUtils.ToFloat(buffer, ref ptr);

            //read the light reference
            LightReferenceSpectra = new float[BitUtils.ToInt32(buffer, ref ptr)];
            for (int i = 0; i < LightReferenceSpectra.Length; i++)
            {
                LightReferenceSpectra[i] =	BitUtils.ToFloat(buffer, ref ptr);
            }

            //read the dark reference
            DarkReferenceSpectra = new float[BitUtils.ToInt32(buffer, ref ptr)];
            for (int i = 0; i < DarkReferenceSpectra.Length; i++)
            {
                DarkReferenceSpectra[i] = BitUtils.ToFloat(buffer, ref ptr);
            }

            //read the light specimen
            LightSpecimenSpectra = new float[BitUtils.ToInt32(buffer, ref ptr)];
            for (int i = 0; i < LightSpecimenSpectra.Length; i++)
            {
                LightSpecimenSpectra[i] =	BitUtils.ToFloat(buffer, ref ptr);
            }

            //read the dark specimen
            DarkSpecimenSpectra = new float[BitUtils.ToInt32(buffer, ref ptr)];
            for (int i = 0; i < DarkSpecimenSpectra.Length; i++)
            {
                DarkSpecimenSpectra[i] = BitUtils.ToFloat(buffer, ref ptr);
            }
            
        	// These lines must match ToStream: reference time, sample time, reference scans,
        	// specimen scans, then zero.
        	ReferenceIntegrationTime = BitUtils.ToFloat(buffer, ref ptr);
            SampleIntegrationTime = BitUtils.ToFloat(buffer, ref ptr);
            ReferenceScansToAverage = BitUtils.ToInt32(buffer, ref ptr);
            SpecimenScansToAverage = BitUtils.ToInt32(buffer, ref ptr);
            SpectrometerZero = BitUtils.ToFloat(buffer, ref ptr);

            // read the Prediction Names          
            PredictionNames = new string[BitUtils.ToInt32(buffer, ref ptr)];
            for (int i = 0; i < PredictionNames.Length; i++)
            {
                PredictionNames[i] = BitUtils.ToString(buffer, ref ptr, true);
            }
            
            //read the Predictions values            
            PredictionValues = new float[BitUtils.ToInt32(buffer, ref ptr)];
            for (int i = 0; i < PredictionValues.Length; i++)
            {
                PredictionValues[i] = BitUtils.ToFloat(buffer, ref ptr);
            }

            //read the tags
            Tags = BitUtils.ToString(buffer, ref ptr, true);
            Lot = BitUtils.ToString(buffer, ref ptr, true);

            //read the user defined values
            UserDefinedValues = new string[BitUtils.ToInt32(buffer, ref ptr)];
            for (int i = 0; i < UserDefinedValues.Length; i++)
            {
                UserDefinedValues[i] = BitUtils.ToString(buffer, ref ptr, true);
            }

        	// Location and GPS are the last fields, and the two GPS bytes are copied straight from
        	// the buffer.
        	Longitude = BitUtils.ToFloat(buffer, ref ptr);
            Latitude = BitUtils.ToFloat(buffer, ref ptr);

            GPSFixQuality = buffer[ptr];
            ptr++;
            GPSSatellites = buffer[ptr];
            ptr++;
        }

    }
}
