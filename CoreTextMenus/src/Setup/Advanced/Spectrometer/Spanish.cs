/*
 * Spanish spectrometer texts; each prompt uses \n for a two-line layout and names its unit, a
 * percentage or a 0-1 scale.
 */
namespace Core.Text.Menus.Setup.Advanced.Spectrometer 
{ 	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	SPECTROMETER_PIXEL_COEFFICIENTS = "Coeficientes de píxel";
			SPECTROMETER_DAC_OFFSET = "Espectrómetro DAC offset";
			COLLECT_DATA = "Recopilar datos";
			CALCULATING_CORRECTION = "Calculando la corrección...";
			ERROR_SAVING_DATA = "Error al guardar datos.";
			LINEARITY_CRITERIA_PROMPT = "Introduzca los criterios de linealidad\ndel espectrómetro (%).";
			DAC_OFFSET_PROMPT = "Introduzca el offset DAC del\nespectrómetro (escala de 0-1).";
			// To C# the %C is plain text; string.Format placeholders use braces.
			PIXEL_COEFFICIENT_PROMPT = "Introducir coeficiente de calibración\nde longitud de onda %C";
		}
	} 
}
