using System;

namespace Core.Utils
{
    /// <summary>
    /// Maps spectrometer pixels to wavelengths by the polynomial
    /// C0 + C1 p + C2 p^2 + C3 p^3 + C4 p^4 + C5 p^5 and resamples spectra on an even wavelength grid.
    /// </summary>
    public static class SpectraUtils
    {
        public static float C0 = 300f;
        public static float C1 = 3.3f;
        public static float C2 = 0f;
        public static float C3 = 0f;
        public static float C4 = 0f;
        public static float C5 = 0f;

        /// <summary>
        /// The wavelengths of the last GetInterpolatedSpectra result, whole multiples of its step.
        /// </summary>
        public static float[] InterpolatedWavelengths = new float[0];

        /// <summary>
        /// Linear interpolation of the pixel spectrum at every multiple of aDX between the
        /// wavelengths of the first and the last pixel.
        /// </summary>
        public static float[] GetInterpolatedSpectra(float aC0, float aC1, float aC2, float aC3, float aC4, float aC5, float[] aPixelSpectrum, float aDX)
        {
            int pixels = aPixelSpectrum.Length;
            double[] pixelWavelengths = new double[pixels];
            for (int p = 0; p < pixels; p++)
            {
                pixelWavelengths[p] = aC0 + p * (aC1 + p * (aC2 + p * (aC3 + p * (aC4 + p * (double)aC5))));
            }

            int firstStep = (int)Math.Ceiling(pixelWavelengths[0] / aDX);
            int count = Math.Max(0, (int)Math.Floor(pixelWavelengths[pixels - 1] / aDX) - firstStep + 1);
            float[] wavelengths = new float[count];
            float[] result = new float[count];
            int pixel = 0;
            for (int i = 0; i < count; i++)
            {
                wavelengths[i] = (float)((firstStep + i) * (double)aDX);
                while (pixel < pixels - 2 && pixelWavelengths[pixel + 1] < wavelengths[i])
                {
                    pixel++;
                }
                double t = (wavelengths[i] - pixelWavelengths[pixel]) / (pixelWavelengths[pixel + 1] - pixelWavelengths[pixel]);
                result[i] = (float)(aPixelSpectrum[pixel] + t * (aPixelSpectrum[pixel + 1] - aPixelSpectrum[pixel]));
            }
            InterpolatedWavelengths = wavelengths;
            return result;
        }
    }
}
