/*
 * Sets the spectrometer calibration labels, a progress message, an error message and three entry
 * prompts, each prompt split into two lines by an embedded \n.
 */
using System.Linq;

namespace Core.Text.Menus.Setup.Advanced.Spectrometer
{
    public class Portuguese : AbstractBaseClass
    {
        public Portuguese()
            : base()
        {
            SPECTROMETER_PIXEL_COEFFICIENTS = "Spectrometer Pixel Coefficients";
            SPECTROMETER_DAC_OFFSET = "Spectrometer DAC Offset";
            COLLECT_DATA = "Collect Data";
            CALCULATING_CORRECTION = "Calculating correction...";
            ERROR_SAVING_DATA = "Error saving data.";
            LINEARITY_CRITERIA_PROMPT = "Enter the spectrometer stability\ncriteria below (%).";
            // The 0 - 1 scale is part of the prompt text only, and nothing in this class limits
            // the value entered.
            DAC_OFFSET_PROMPT = "Enter the spectrometer DAC offset\nbelow (scale from 0 - 1).";
            PIXEL_COEFFICIENT_PROMPT = "Enter the pixel wavelength calibration\ncoefficient %C below";
        }
    }
}
