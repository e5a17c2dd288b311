/*
 * Computes statistics over float arrays and fits straight lines. MeanStandardDeviation builds on
 * MeanAverage, and MinMax, Min and Max skip 28 values at each end. LinearRegression fits a
 * least-squares line over an index range and adds R2 and an error figure, while
 * LinearRegressionNoStats fits all of x. GetLinearSlopeNative sends the fit to an SPI peer
 * instead: the float overload passes the samples to BitUtils at two fixed addresses. The address
 * overload then packs the addresses and range into slopeBuffer, exchanges it over Environment.SPI
 * and reads slope and R2 from the reply.
 */
namespace Core.Utils
{
    using System;

    using Core.Hardware;

    using Microsoft.SPOT;
    using Environment = Core.Environment;
    using Microsoft.SPOT.Hardware;

    /// <remarks/>
    public class MathUtils
    {
        /// <summary>
        /// The float overload of GetLinearSlopeNative hands these fixed addresses, with each sample
        /// index, to BitUtils.SetPixelInBytes and then sends them to the SPI peer.
        /// </summary>
        private const uint XLINE_INPUT_ADDRESS = 0x60011B44;
        private const uint YLINE_INPUT_ADDRESS = 0x60011F44;

        /// <remarks/>
        public static double MeanAverage(float[] InputData)
        {
            double Total = 0.0;
            Int32 i = 0;

            //Get  total
            for (i = 0; i < InputData.Length; i++)
            {
                Total += InputData[i];
            }

            // An empty array gives 0.0 divided by 0, so the result is NaN rather than an
            // exception.
            Total /= InputData.Length;

            return Total;
        }

        /// <remarks/>
        public static double MeanStandardDeviation(float[] InputData)
        {
            // A single sample returns 0, which also keeps the n − 1 divisor below from being zero.
            if (InputData.Length == 1)
                return 0;

            double Average = MeanAverage(InputData);
            double Total = 0.0;

            for (Int32 i = 0; i < InputData.Length; i++)
            {
                Total += Math.Pow(InputData[i] - Average, 2);
            }
            // Divides by n − 1 for the sample variance; e.g. {1,2,3} has mean 2 and squared
            // deviations summing to 2, so the variance is 1 and the result is 1.
            Total /= (InputData.Length - 1);

            return Math.Sqrt(Total);
        }

        /// <remarks/>
        public class PointF
        {
            public float Y;
            public float X;
        }

        /// <remarks/>
        public class LinearSlope
        {
            public float StandardError;
            public float Slope;
            public float Intercept;
            public float R2;
        }

        /// <remarks/>
        public class LinearSlopeNoStats
        {
            public float Slope;
            public float Intercept;

        }

        public static float[] MinMax(float[] aData)
        {

            float[] minMax = new float[2];

            float min = float.MaxValue;
            float max = float.MinValue;
            float current = 0;

            // Only indices 28 to Length − 29 are scanned; an array of 56 or fewer values never
            // enters the loop and returns float.MaxValue as min and float.MinValue as max.
            for (int i = 28; i < aData.Length - 28; i++)
            {
                current = aData[i];

                if (current > max)
                {
                    max = current;
                }

                if (current < min)
                {
                    min = current;
                }
            }

            minMax[0] = min;
            minMax[1] = max;

            return minMax;
        }

        public static float Min(float[] aData)
        {
             float min = float.MaxValue;
            float current = 0;

            // Uses the same 28-value trim at each end as MinMax.
            for (int i = 28; i < aData.Length - 28; i++)
            {
                current = aData[i];

                if (current < min)
                {
                    min = current;
                }
            }

            return min;
        }

        public static float Max(float[] aData)
        {
            float max = float.MinValue;
            float current = 0;

            for (int i = 28; i < aData.Length - 28; i++)
            {
                current = aData[i];

                if (current > max)
                {
                    max = current;
                }
            }

            return max;
        }

        /// <summary>
        /// Ordinary least squares over all of x: slope = Σ(dx·dy)/Σdx² and intercept = meanY −
        /// slope·meanX. y must be at least as long as x, because x.Length bounds both loops. For x
        /// {0,1,2} and y {1,3,5}, the means are 1 and 3, Σdx² is 2 and Σdx·dy is 4, so the slope is
        /// 2 and the intercept is 1.
        /// </summary>
        public static LinearSlopeNoStats LinearRegressionNoStats(
            float[] x, float[] y)
        {
            LinearSlopeNoStats results = new LinearSlopeNoStats();

            float SumX = 0;
            float SumY = 0;
            
            for (int i = 0; i < x.Length; i++)
            {
                SumX += x[i];
                SumY += y[i];
            }

            float MeanX = SumX / x.Length;
            float MeanY = SumY / x.Length;

            float SSqX = 0;
            float SSqXmY = 0;

            for (int i = 0; i < x.Length; i++)
            {
                SSqX += (x[i] - MeanX) * (x[i] - MeanX);
                SSqXmY += (x[i] - MeanX) * (y[i] - MeanY);
            }
            results.Slope = SSqXmY / SSqX;
            results.Intercept = MeanY - results.Slope * MeanX;


            return results;
        }

        /// <summary>
        /// Performs a linear regression to calculate the slope and intercept of a line and the standard error.
        /// Uses start and end indices to look only at a part of the data array
        /// </summary>
        /// <param name="x">The x values array</param>
        /// <param name="y">The y values array</param>
        /// <param name="aStartIndex">The start index</param>
        /// <param name="aEndIndex">The end index</param>
        /// <returns><see cref="LinearSlope"/> object containing slope, intercept and standard error</returns>
        public static LinearSlope LinearRegression(
            float[] x, float[] y, int aStartIndex, int aEndIndex)
        {
            // aEndIndex is exclusive, so length counts indices aStartIndex to aEndIndex − 1.
            int length = aEndIndex - aStartIndex;
            LinearSlope results = new LinearSlope();

            float SumX = 0.0F;
            float SumY = 0.0F;

            float SumXSqr = 0.0F;

            for (int i = aStartIndex; i < aEndIndex; i++)
            {
                SumX += x[i];
                SumXSqr += x[i] * x[i];
                SumY += y[i];
            }

            float MeanX = SumX / length;
            float MeanY = SumY / length;

            float SSqX = 0.0F;
            float SSqY = 0.0F;
            float SSqXmY = 0.0F;

            for (int i = aStartIndex; i < aEndIndex; i++)
            {
                SSqX += (x[i] - MeanX) * (x[i] - MeanX);
                SSqY += (y[i] - MeanY) * (y[i] - MeanY);
                SSqXmY += (x[i] - MeanX) * (y[i] - MeanY);
            }

            // When every x in the range is equal the slope is undefined, so fixed values are
            // returned, with StandardError −1 marking the case.
            if (SSqX == 0.0)
            {
                results.Slope = 0.01F;
                results.Intercept = 0.0F;
                results.R2 = 0.0F;
                results.StandardError = -1;
                return results;
            }
            
            float slope = SSqXmY / SSqX;
            float intercept = MeanY - slope * MeanX;
            
            // DF is the sample count itself, so SSE below is the mean squared residual.
            int DF = length;

            float Sum1m2Sqr = 0.0F;
            float SSqReg = 0.0F;

            for (int i = aStartIndex; i < aEndIndex; i++)
            {
                float AFit = slope * x[i] + intercept;
                Sum1m2Sqr += (AFit - y[i]) * (AFit - y[i]);
                SSqReg += (AFit - MeanY) * (AFit - MeanY);
            }

            // R2 is the regression sum of squares over the total. Equal y values make SSqY zero,
            // and float division then gives NaN or infinity rather than an exception. For x
            // {0,1,2} and y {1,3,5} the fit is exact: SSqReg 8, SSqY 8, R2 1 and StandardError 0.
            float R2 = SSqReg / SSqY;
            float SSE = Sum1m2Sqr / DF;
            // StandardError is the mean squared residual divided by SSqX, with no square root
            // taken.
            float sErrYdivX = SSE / SSqX;

            results.Slope = slope;
            results.Intercept = intercept;
            results.R2 = R2;
            results.StandardError = sErrYdivX;

            return results;
        }

        /// <summary>
        /// Every native call shares this buffer as both the outgoing request and the incoming reply
        /// of one 160-byte SPI exchange.
        /// </summary>
        static byte[] slopeBuffer = new byte[160];

        public static LinearSlope GetLinearSlopeNative(
            float[] x, float[] y, int aStart, int aEnd)
        {
            for (uint i = (uint)aStart; i < aEnd; ++i)
            {
                BitUtils.SetPixelInBytes(
                    XLINE_INPUT_ADDRESS, i, x[i]);

                BitUtils.SetPixelInBytes(
                    YLINE_INPUT_ADDRESS, i, y[i]);
            }

            return GetLinearSlopeNative(
                XLINE_INPUT_ADDRESS,
                YLINE_INPUT_ADDRESS,
                aStart,
                aEnd);
        }

        /// <remarks/>
        public static LinearSlope GetLinearSlopeNative(
            uint aXAddress, uint aYAddress, int aStart, int aEnd)
        {
            LinearSlope results = new LinearSlope();

            // Chip select is GPIO_NONE, and the transfer uses SPI1 with MCU.Pins.SPECTROMETER_BUSY
            // as the busy pin.
            SPI.Configuration SPIConfig = new SPI.Configuration(
                Cpu.Pin.GPIO_NONE,
                false,
                0,
                0,
                true,
                false,
                79,
                SPI.SPI_module.SPI1,
                MCU.Pins.SPECTROMETER_BUSY,
                false,
                int.MinValue,
                0);

            byte[] b = new byte[4];

            b = BitUtils.GetBytes(aXAddress);

            // Each of the four words is stored with its bytes in the reverse of BitUtils.GetBytes
            // order: X address at 0–3, Y address at 4–7, start at 8–11 and end at 12–15.
            slopeBuffer[0] = b[3];
            slopeBuffer[1] = b[2];
            slopeBuffer[2] = b[1];
            slopeBuffer[3] = b[0];

            b = BitUtils.GetBytes(aYAddress);

            slopeBuffer[4] = b[3];
            slopeBuffer[5] = b[2];
            slopeBuffer[6] = b[1];
            slopeBuffer[7] = b[0];

            b = BitUtils.GetBytes((uint)aStart);

            slopeBuffer[8] = b[3];
            slopeBuffer[9] = b[2];
            slopeBuffer[10] = b[1];
            slopeBuffer[11] = b[0];

            b = BitUtils.GetBytes((uint)aEnd);

            slopeBuffer[12] = b[3];
            slopeBuffer[13] = b[2];
            slopeBuffer[14] = b[1];
            slopeBuffer[15] = b[0];

            // The shared Environment.SPI gets this config before each transfer, and WriteRead then
            // overwrites slopeBuffer in place with the reply.
            Environment.SPI.Config = SPIConfig;
            Environment.SPI.WriteRead(slopeBuffer, slopeBuffer);

            // Only Slope and R2 come from the reply, read as floats at offsets 5 and 9; Intercept
            // and StandardError stay 0.
            results.Slope = BitUtils.ToFloat(slopeBuffer, 5);
            results.R2 = BitUtils.ToFloat(slopeBuffer, 9);

            return results;
        }
    }
}
