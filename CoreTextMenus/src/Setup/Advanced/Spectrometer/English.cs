/*
 * Sets English labels for spectrometer calibration, a progress message, an error message and three
 * numeric entry prompts. Each prompt is split into two lines by \n.
 */
using System.Linq;

namespace Core.Text.Menus.Setup.Advanced.Spectrometer
{
    public class English : AbstractBaseClass
    {
        public English()
            : base()
        {
            SPECTROMETER_PIXEL_COEFFICIENTS = "Spectrometer Pixel Coefficients";
            SPECTROMETER_DAC_OFFSET = "Spectrometer DAC Offset";
            COLLECT_DATA = "Collect Data";
            CALCULATING_CORRECTION = "Calculating correction...";
            ERROR_SAVING_DATA = "Error saving data.";
            LINEARITY_CRITERIA_PROMPT = "Enter the spectrometer linearity\ncriteria below (%).";
            DAC_OFFSET_PROMPT = "Enter the spectrometer DAC offset\nbelow (scale from 0 - 1).";
            // The literal %C token appears in this prompt in the English, Portuguese and Chinese
            // packs alike. Here the \n puts it on the second line.
            PIXEL_COEFFICIENT_PROMPT = "Enter the pixel wavelength calibration\ncoefficient %C below";
        }
    }
}
