/*
 * Holds the spectrometer calibration labels, the progress and error texts, and the prompts for
 * three entered values, for a language subclass to fill.
 */
namespace Core.Text.Menus.Setup.Advanced.Spectrometer 
{ 
	public abstract class AbstractBaseClass 
	{
		public string SPECTROMETER_PIXEL_COEFFICIENTS;
		public string SPECTROMETER_DAC_OFFSET;
		public string COLLECT_DATA;
		public string CALCULATING_CORRECTION;
		public string ERROR_SAVING_DATA;
		public string LINEARITY_CRITERIA_PROMPT;
		public string DAC_OFFSET_PROMPT;
		public string PIXEL_COEFFICIENT_PROMPT;
	} 
}
