/*
 * Turns a raw measurement into a spectrum and scores it with a linear model. BuildSpectra either
 * scales the raw specimen counts or computes reflectance, then log10(1/R) absorbance, then a
 * 9-point smoothed derivative. It resamples the result onto equally spaced wavelengths, keeps only
 * the model's own wavelengths, and optionally scales by training-set mean and deviation.
 * SetPrediction then forms the dot product with the coefficients plus the intercept. Those
 * training statistics come from a binary training file and are kept in a tab-separated text file.
 * The smoothing step works in a static array that every instance shares.
 */
using System;
using Core.Utils;
using Common;
using System.IO;

namespace F75XDeviceApp
{
	/// <summary>
	/// BuildSpectra must run before SetPrediction, because the prediction reads the Spectra it
	/// leaves behind.
	/// </summary>
	public class PLSModel : Model
	{
        public float[] RegressionCoefficients = new float[0];
        public float Intercept;

        /// <summary>
        /// When both flags are set, only mean centering is applied, because the two are tested in
        /// an if and else if.
        /// </summary>
        public bool MeanCentering;
        public bool ZMUV;

        /// <summary>
        /// Row i of TrainingDataStats belongs to name i here. LoadTrainingSetStats overwrites these
        /// names with the first column of each line of the stats file.
        /// </summary>
        public string[] TrainingDataStatNames = new string[] { "Average", "MeanStandardDeviation" };
        public float[][] TrainingDataStats = new float[0][];

        /// <summary>
        /// A static working array, reused across calls and shared by every instance. It is
        /// reallocated only when the spectrum length changes.
        /// </summary>
        protected static float[] smoothedDerivativeAbsorbanceSpectra = new float[0];

		// transforms something eg measurement into modelSpecta eg spectrometer counts to reflectance etc.
        public override void BuildSpectra(Measurement aMeasurement)
        {
            // The cast throws if the model is given any measurement other than an AppMeasurement.
            AppMeasurement myMeasurement = (AppMeasurement)aMeasurement;  
            
            // spectrometer will give us equi-spaced intervals
            float dX = Wavelengths[1] - Wavelengths[0];
           	
            // create a float array enough to hold max sensors in spectrometer, we'll then interpolate this to the wavelengths of this (and it's training data!) model 
            float[] sensorSpectra = new float[myMeasurement.SpectrometerSensorCount];

            // A name containing "_BS" bypasses reflectance, absorbance and smoothing entirely.
            // Every other name goes through all three, in the order shown.
            if (Name.IndexOf("_BS") > -1)
            {
            	SetBSExampleSpectra(myMeasurement, sensorSpectra);
            }
            else
            {
            	SetReflectanceSpectra(myMeasurement, sensorSpectra);
            	SetAbsorbanceSpectra(myMeasurement, sensorSpectra);
            	SetSavGol2DSpectra(myMeasurement, sensorSpectra);
            }

            // convert our sensor spectra (eg spectrometer counts or whatever we've derived from this) to a 
            // data set of spectral data interpolated to equi-spaced wavelengths
          
            sensorSpectra = SpectraUtils.GetInterpolatedSpectra(
                myMeasurement.WavelengthInterpolationC0,
                myMeasurement.WavelengthInterpolationC1,
                myMeasurement.WavelengthInterpolationC2,
                myMeasurement.WavelengthInterpolationC3,
                myMeasurement.WavelengthInterpolationC4,
                myMeasurement.WavelengthInterpolationC5,
				sensorSpectra,dX);
            

            // Spectra is reused when its length already fits. Clearing it matters because
            // wavelengths not found below keep a value of 0.
            if (Spectra.Length != Wavelengths.Length)
            {
                Spectra = new float[Wavelengths.Length];
            }
            else
            {
                Array.Clear(Spectra, 0, Spectra.Length);
            }
            

            //interpolate the sensor data down to fit the wavelengths of the model
            //this is done as performance optimization, a regression in a model 
            // doesn't have to consider wavelengths that it was not tuned on, and doing a prediction takes
            // ( nFactors * Wavelengths.Length) multiply-accumulate operations
            for (int i = 0; i < Wavelengths.Length; i++)
            {
                // This is an exact float match against the interpolated wavelength grid. For
                // example, with dX 3 a model wavelength of 750 is found only if 750 appears on
                // that grid; otherwise Spectra[i] stays 0.
                int labWL = Array.IndexOf(SpectraUtils.InterpolatedWavelengths, Wavelengths[i]);
                if (labWL > -1)
                {
                    Spectra[i] = sensorSpectra[labWL];
                }
            }

            // Stats are reloaded on every call only under NETMF. Elsewhere, whatever
            // TrainingDataStats already holds is used, and an empty array makes both lookups below
            // return null.
            if(Common.Runtime.IsNETMF)
            {
	            LoadTrainingSetStats();
	        }
      	
            float[] average = GetTrainingDataStats("Average");
            float[] standardDeviation = GetTrainingDataStats("MeanStandardDeviation");
            
            // Each guard also requires the stat arrays to match the spectrum length. A mismatch or
            // missing stat silently skips scaling.
            if (MeanCentering && average != null && Spectra.Length == average.Length)
            {
                for (int i = 0; i < Wavelengths.Length; i++)
                {
                    Spectra[i] = Spectra[i] - average[i];
                }
            }
            else if (ZMUV && average != null && Spectra.Length == average.Length && standardDeviation != null && Spectra.Length == standardDeviation.Length)
            {
                for (int i = 0; i < Wavelengths.Length; i++)
                {
                    // This subtracts the mean and divides by the deviation. For example, a value
                    // of 0.5 with mean 0.3 and deviation 0.1 becomes 2. A zero deviation produces
                    // an infinity here.
                    Spectra[i] = (Spectra[i] - average[i]) / standardDeviation[i];
                }
            }
        }
               
        public override void SetPrediction(Measurement aMeasurement)
        {
            float val = 0;
            // When the lengths differ the sum stays 0, so the prediction falls back to the
            // intercept alone.
            if (RegressionCoefficients.Length == Spectra.Length)
            {
                for (int i = 0; i < RegressionCoefficients.Length; i++)
                {
                    val += Spectra[i] * RegressionCoefficients[i];
                }
            }
            val += Intercept;
            PredictionValue = val;

            // Runs after PredictionValue is set, so the base can use it.
            base.SetPrediction(aMeasurement);
        }
        
        public virtual void SetBSExampleSpectra(AppMeasurement aMeasurement, float[] aModelSpectra)
        {
            for (int i = 0; i < aModelSpectra.Length; i++)
            {
                // Fills aModelSpectra.Length values, which is SpectrometerSensorCount, reading
                // that many entries from LightSpecimenSpectra.
                aModelSpectra[i] = aMeasurement.LightSpecimenSpectra[i] / aMeasurement.SampleIntegrationTime;
            }
		}
		
		public virtual  void SetReflectanceSpectra(AppMeasurement aMeasurement, float[] aModelSpectra)
		{
        	// calculate reflectance spectra eg spectra between 0 and 1 where 1 is meaning 100% reflectance 
            for (int i = 0; i < aModelSpectra.Length; i++)
            {
                // calculate reflectance spectra
                float specimenSpectraVal = (aMeasurement.LightSpecimenSpectra[i] - aMeasurement.DarkSpecimenSpectra[i]) / aMeasurement.SampleIntegrationTime;
                // Both values are dark-subtracted and divided by their integration time. For
                // example, light 1100, dark 100, time 10 gives 100 for the specimen; reference
                // 2100, 100, 10 gives 200; reflectance is 0.5.
                float referenceSpectraVal = (aMeasurement.LightReferenceSpectra[i] - aMeasurement.DarkReferenceSpectra[i]) / aMeasurement.ReferenceIntegrationTime;

                // A zero on either side gives 0 instead of a division by zero or a ratio of 0.
                if (specimenSpectraVal == 0 || referenceSpectraVal == 0)
                {
                    aModelSpectra[i] = 0;
                }
                else
                {
                    aModelSpectra[i] = specimenSpectraVal / referenceSpectraVal;
                }
            }
    	}

    	protected virtual void SetAbsorbanceSpectra(AppMeasurement aMeasurement, float[] aModelSpectra)
        {
            float modelVal = 0;
            for (int i = 0; i < aModelSpectra.Length; i++)
            {
                modelVal = aModelSpectra[i];
                // Zero entries stay 0. For example, reflectance 0.5 becomes log10(2), about 0.301.
                // A negative reflectance gives NaN, which the smoothing step later turns into 0.
                if(modelVal != 0)
                {
	            	aModelSpectra[i] = (float)Math.Log10( 1/ modelVal);
                }                
            }
        }

    	protected virtual void SetSavGol2DSpectra(AppMeasurement aMeasurement, float[] aModelSpectra)
        {
    		
        	// Reuses the shared array when the length matches, clearing it so the += below starts
        	// from zero.
        	if(smoothedDerivativeAbsorbanceSpectra.Length != aModelSpectra.Length)
			{
        		smoothedDerivativeAbsorbanceSpectra = new float[aModelSpectra.Length];
        	}
        	else
        	{
        		Array.Clear(smoothedDerivativeAbsorbanceSpectra, 0, smoothedDerivativeAbsorbanceSpectra.Length);
        	}
    		
    		
            // 9 point SG coefficients
            float[] sgCoefs = new float[] { 0.030303031f, 0.007575758f, -0.008658009f, -0.018398268f, -0.021645023f, -0.018398268f, -0.008658009f, 0.007575758f, 0.030303031f };

        	// The first four points lack a full 9-point window and are set to 0.
        	for (int i = 0; i < 4; i++)
            {
                smoothedDerivativeAbsorbanceSpectra[i] = 0;
            }

            // Each output point is the weighted sum of itself and four neighbours on each side.
            for (int i = 4; i < smoothedDerivativeAbsorbanceSpectra.Length - 4; i++)
            {
                smoothedDerivativeAbsorbanceSpectra[i] += (aModelSpectra[i - 4] * sgCoefs[0] +
                    aModelSpectra[i - 3] * sgCoefs[1] +
                    aModelSpectra[i - 2] * sgCoefs[2] +
                    aModelSpectra[i - 1] * sgCoefs[3] +
                    aModelSpectra[i] * sgCoefs[4] +
                    aModelSpectra[i + 1] * sgCoefs[5] +
                    aModelSpectra[i + 2] * sgCoefs[6] +
                    aModelSpectra[i + 3] * sgCoefs[7] +
                    aModelSpectra[i + 4] * sgCoefs[8]  );
            }

            // The last four points likewise have no full window and are set to 0.
            for (int i = smoothedDerivativeAbsorbanceSpectra.Length - 4;
                i < smoothedDerivativeAbsorbanceSpectra.Length; i++)
            {
                smoothedDerivativeAbsorbanceSpectra[i] = 0;
            }


            // Any non-finite result, such as one spread from a NaN absorbance to its neighbours,
            // is replaced by 0 so it cannot reach the prediction.
            for (int i=0; i<smoothedDerivativeAbsorbanceSpectra.Length; i++)
            {
                if (Double.IsInfinity(smoothedDerivativeAbsorbanceSpectra[i])
                    || Double.IsNaN(smoothedDerivativeAbsorbanceSpectra[i])
                    || Double.IsNegativeInfinity(smoothedDerivativeAbsorbanceSpectra[i])
                    || Double.IsPositiveInfinity(smoothedDerivativeAbsorbanceSpectra[i]))
                {
                	smoothedDerivativeAbsorbanceSpectra[i] = 0;
                }
            }

            // Copies the result back into the caller's array, which is what the interpolation step
            // then reads.
            Array.Copy(smoothedDerivativeAbsorbanceSpectra, aModelSpectra, aModelSpectra.Length);

        }

        /// <summary>
        /// Does the same as SetSavGol2DSpectra but with an 11-point window, so five points at each
        /// end are set to 0. Nothing in BuildSpectra calls it.
        /// </summary>
        protected virtual void SetSavGol2DSpectraNew(AppMeasurement aMeasurement, float[] aModelSpectra)
        {


        	if(smoothedDerivativeAbsorbanceSpectra.Length != aModelSpectra.Length)
			{
        		smoothedDerivativeAbsorbanceSpectra = new float[aModelSpectra.Length];
        	}
        	else
        	{
        		Array.Clear(smoothedDerivativeAbsorbanceSpectra, 0, smoothedDerivativeAbsorbanceSpectra.Length);
        	}
            
            // 11 point SG coefficients
            float[] sgCoefs = new float[] { 0.017482517f, 0.0069930070f, -0.0011655012f, -0.0069930070f, -0.010489510f, -0.011655011f, -0.010489510f, -0.0069930070f, -0.0011655012f, 0.0069930070f, 0.017482517f };

            for (int i = 0; i < 5; i++)
            {
                smoothedDerivativeAbsorbanceSpectra[i] = 0;
            }

            for (int i = 5; i < aModelSpectra.Length - 5; i++)
            {
                smoothedDerivativeAbsorbanceSpectra[i] += (aModelSpectra[i - 5] * sgCoefs[0] +
                    aModelSpectra[i - 4] * sgCoefs[1] +
                    aModelSpectra[i - 3] * sgCoefs[2] +
                    aModelSpectra[i - 2] * sgCoefs[3] +
                    aModelSpectra[i - 1] * sgCoefs[4] +
                    aModelSpectra[i] * sgCoefs[5] +
                    aModelSpectra[i + 1] * sgCoefs[6] +
                    aModelSpectra[i + 2] * sgCoefs[7] +
                    aModelSpectra[i + 3] * sgCoefs[8] +
                    aModelSpectra[i + 4] * sgCoefs[9] +
                    aModelSpectra[i + 5] * sgCoefs[10]);
            }

            for (int i = aModelSpectra.Length - 5;
                i < aModelSpectra.Length; i++)
            {
                smoothedDerivativeAbsorbanceSpectra[i] = 0;
            }
        
			
        	for (int i = 0; i < aModelSpectra.Length; i++)
            {
                if (Double.IsInfinity(smoothedDerivativeAbsorbanceSpectra[i])
                    || Double.IsNaN(smoothedDerivativeAbsorbanceSpectra[i])
                    || Double.IsNegativeInfinity(smoothedDerivativeAbsorbanceSpectra[i])
                    || Double.IsPositiveInfinity(smoothedDerivativeAbsorbanceSpectra[i]))
                {
                    smoothedDerivativeAbsorbanceSpectra[i] = 0;
                }

            }

            Array.Copy(smoothedDerivativeAbsorbanceSpectra, aModelSpectra, aModelSpectra.Length);
        }

        /// <summary>
        /// Produces a per-wavelength mean in row 0 and a sample standard deviation in row 1. This
        /// matches the default order of TrainingDataStatNames. It keeps the results in memory and
        /// writes no file.
        /// </summary>
        public virtual void BuildTrainingSetStats()
        {
        	TrainingDataStats = new float[ 2 ][] {
        		new float[Wavelengths.Length],
        		new float[Wavelengths.Length]
        	};

            float[] mean = new float[Wavelengths.Length];
            TrainingDataStats[0]  = new float[Wavelengths.Length];
            TrainingDataStats[1]  = new float[Wavelengths.Length];
            
            // Mean (one float per wavelength)
            if (TrainingDataRecordCount > 0)
            {
                for (int wavelengthIndex = 0; wavelengthIndex < Wavelengths.Length; wavelengthIndex++)
                {
                	
                    for (int recordIndex = 0; recordIndex < TrainingDataRecordCount; recordIndex++)
                    {
                    	// Each call returns a cached row or re-reads the file. Both passes fetch
                    	// every record for every wavelength, so setting CachedTrainingDataSpectra
                    	// avoids many file opens.
                    	float[] spec = GetTrainingDataSpectra(recordIndex);	// get a training record as floats at the current wavelengths
                        mean[wavelengthIndex] += spec[wavelengthIndex]; // add this Spec value at this wavelength for each record in the training data 
                    }
                    mean[wavelengthIndex] = mean[wavelengthIndex] / TrainingDataRecordCount;	// average the sum so far over all records
                    TrainingDataStats[0][wavelengthIndex] = mean[wavelengthIndex];	// set the mean for this wavelength 
                }
                
                // Standard Deviation  (one float per wavelength)
                for (int wavelengthIndex = 0; wavelengthIndex < Wavelengths.Length; wavelengthIndex++)
                {
                    double standardDeviation = 0;
                    for (int i = 0; i < TrainingDataRecordCount; i++)	// read all the training data records
                    {
                    	float[] spec = GetTrainingDataSpectra(i);	// get another spectra at the same wavelength
                        standardDeviation = standardDeviation + Math.Pow((spec[wavelengthIndex] - mean[wavelengthIndex]), 2); // add this differnce squared to the standard deviation at this wavelength
                    }
                    // Divides by count - 1 to give the sample deviation. For example, values 1, 2,
                    // 3 have mean 2 and squared sum 2; 2 / 2 = 1, so the deviation is 1.
                    standardDeviation = standardDeviation / (TrainingDataRecordCount - 1);
                    TrainingDataStats[1][wavelengthIndex ] = (float)Math.Sqrt(standardDeviation);
                }
            }
          	
        }

        /// <summary>
        /// Reads the stats file into TrainingDataStats, or builds the stats when the file is
        /// missing. Any failure closes the reader and is rethrown wrapped with a fixed message.
        /// </summary>
        public virtual void LoadTrainingSetStats()
        {
            StreamReader tsw = null;
            try
            {
            	// alloc memory
            	TrainingDataStats = new float[TrainingDataStatNames.Length][];
            	
            	for(int sn = 0; sn< TrainingDataStatNames.Length; sn++)
            	{
            		TrainingDataStats[sn] = new float[Wavelengths.Length];
            	}
            	
            	// BuildTrainingSetStats as shown writes no file. When the file is missing, the
            	// in-memory stats from that build are kept and the next check skips reading.
            	if(!File.Exists(TrainingDataStatsFile))
            	{
            		BuildTrainingSetStats();
            	}
            	
                if (File.Exists(TrainingDataStatsFile))
                {
                    tsw = new StreamReader(File.OpenRead(TrainingDataStatsFile));
                    string line = null;
                    
                    int rowIndex = 0;
                    // Line n fills row n, so the file may hold no more lines than
                    // TrainingDataStatNames has entries.
                    while ((line = tsw.ReadLine()) != null)	// read a line of text
                    {
                        string[] vals = line.Split('\t');
                        if (vals.Length > 0)
                        {
                            // The first tab field becomes the stat name, which is what
                            // GetTrainingDataStats later looks up.
                            TrainingDataStatNames[rowIndex] = vals[0];
                            
                            for (int i = 0; i < Wavelengths.Length; i++)	// loop x times for the wavelengths we're using
                            {
                                // Values start at field 1. A line with fewer than
                                // Wavelengths.Length values throws, and the exception is wrapped
                                // below.
                                TrainingDataStats[rowIndex][i] = (float)double.Parse(vals[i + 1]);	// take a bunch of text , and convert the <wavelength number of tokens> into floats
                            }
                        }
                        ++rowIndex;
                    }
                    tsw.Close();
                }
            }
            catch (Exception e)
            {
                if (tsw != null) tsw.Close();
                throw new Exception("Error loading training set stats", e);
            }
        }

        /// <summary>
        /// Writes the text format LoadTrainingSetStats reads: one line per stat, with the name,
        /// then tab-separated values, ending in CRLF. Any existing file is deleted first.
        /// </summary>
        public virtual void SaveTrainingSetStats()
        {
            if (File.Exists(TrainingDataStatsFile))
            {
                File.Delete(TrainingDataStatsFile);
            }

            FileStream fs = File.OpenWrite(TrainingDataStatsFile);

            StreamWriter sw = new StreamWriter(fs);

            for (int j = 0; j < TrainingDataStatNames.Length; j++)
            {
            	// write each word out eg Average and Mean standard deviation
            	sw.Write(TrainingDataStatNames[j]);
            	
            	// write the value for that each stat for each wavelength
                for (int i = 0; i < TrainingDataStats[j].Length; i++)
                {
                    sw.Write("\t" + TrainingDataStats[j][i].ToString());
                }
                sw.Write("\r\n");
            }
            sw.Flush();
            fs.Flush();
            fs.Close();
        }
        
        public float[] GetTrainingDataStats(string aStatName)
        {
            // Returns null for an unknown name or when no stats are loaded. For example, "Average"
            // under the default names returns row 0.
            if (Array.IndexOf(TrainingDataStatNames, aStatName)== -1 || TrainingDataStats.Length == 0)
            {
                return null;
            }
            else
            {
                return TrainingDataStats[Array.IndexOf(TrainingDataStatNames, aStatName)];
            }
        }


        /// <summary>
        /// When set, these caches replace all file reads. They are indexed directly by record
        /// number, with no range check against TrainingDataRecordCount.
        /// </summary>
        public float[][] CachedTrainingDataSpectra;
        public float[] CachedTrainingDataReferenceValues;
        
        /// <summary>
        /// Returns one training spectrum of Wavelengths.Length floats, or null when the file is
        /// missing or the record number exceeds TrainingDataRecordCount.
        /// </summary>
        public float[] GetTrainingDataSpectra(int aRecordNumber)
        {
        	if(CachedTrainingDataSpectra != null)
        	{
        		return CachedTrainingDataSpectra[aRecordNumber];
        	}
        	
        	
            if (aRecordNumber <= TrainingDataRecordCount && File.Exists(TrainingDataFilePath))
            {
                FileStream fs = File.OpenRead(TrainingDataFilePath);
                
                // jump to the spectra for the desired record
                fs.Seek((4  + (4 * TrainingDataRecordCount) ) // skip the header and the number of records
                	        + (aRecordNumber * (4 * (Wavelengths.Length )) ) // then skip the prior records
                ,SeekOrigin.Begin); 

                float[] spectra = new float[Wavelengths.Length];
                
                for (int i = 0; i < spectra.Length; i++)
                {
                    spectra[i] = BitUtils.ToFloat(fs);
                }
                fs.Close();
                return spectra;
            }
            return null;
        }

        /// <summary>
        /// Returns float.MinValue when the record number exceeds the count or the file is missing,
        /// so callers can treat that value as "no value".
        /// </summary>
        public  float GetTrainingDataReferenceValue(int aRecordNumber)
        {
        	
        	if(CachedTrainingDataReferenceValues != null)
        	{
        		return CachedTrainingDataReferenceValues[aRecordNumber];
        	}
        	
            if (aRecordNumber > TrainingDataRecordCount)
            {
                return float.MinValue;
            }

            // load the record from the file
            
            float referenceValue = float.MinValue;
            
            if (File.Exists(TrainingDataFilePath))
            {
                FileStream fs = File.OpenRead(TrainingDataFilePath);
                // Reference values sit directly after the 4 leading bytes. For example, record 3
                // is at byte 16.
                fs.Seek(4 +	(4 * aRecordNumber ),SeekOrigin.Begin);
                byte[] four = new byte[4];
               
                // read the value (always a float (4 bytes))
                fs.Read(four, 0, four.Length);   
                
                referenceValue = BitUtils.ToFloat(four,0);
                
                fs.Close();
            }

            return referenceValue;
        }

        /// <summary>
        /// Returns the indexes of records whose reference value lies within the inclusive range.
        /// For example, values 1.0, 5.0, 3.0 with range 2 to 4 give [2]. It returns null, not an
        /// empty array, when nothing matches.
        /// </summary>
        public int[] GetTrainingDataRecordNumbers(float aMinReferenceValue, float aMaxReferenceValue)
        {
            float refValue = 0;
            string rns = "";
            
            int[] recs;

            for (int recordNumberIndex = 0; recordNumberIndex < TrainingDataRecordCount; recordNumberIndex++)
            {
                refValue = GetTrainingDataReferenceValue(recordNumberIndex);

                if (refValue >= aMinReferenceValue && refValue <= aMaxReferenceValue)
                {
                    // Matches are collected as comma-separated text and converted to integers
                    // after the loop.
                    rns += recordNumberIndex + ",";
                }
            }
            
            
            if (rns.Length > 0)
            {
            	// turn all the record numbers into an int array
                rns = rns.TrimEnd(new char[] { ',' });
                string[] recNums = rns.Split(new char[] { ',' });
                recs = new int[recNums.Length];
                for (int i = 0; i < recNums.Length; i++)
                {
                    recs[i] = Convert.ToInt32(recNums[i]);
                }
                return recs;
            }
            return null;
        }
        
	}
}
