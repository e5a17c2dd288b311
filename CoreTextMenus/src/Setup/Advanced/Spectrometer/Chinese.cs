/*
 * Sets the spectrometer calibration labels, a progress message, an error message and three entry
 * prompts. The DAC offset prompt keeps a \n break, and the pixel prompt keeps the %C token.
 */
namespace Core.Text.Menus.Setup.Advanced.Spectrometer
{
    public class Chinese : AbstractBaseClass
    {
        public Chinese()
            : base()
        {
            SPECTROMETER_PIXEL_COEFFICIENTS = "光谱仪像素系数";
            SPECTROMETER_DAC_OFFSET = "光谱仪DAC失调";
            COLLECT_DATA = "收集数据";
            CALCULATING_CORRECTION = "计算校正...";
            ERROR_SAVING_DATA = "错误保存数据.";
            LINEARITY_CRITERIA_PROMPT = "在下面输入光谱仪的稳定性标准 (%).";
            DAC_OFFSET_PROMPT = "进入光谱仪低于DAC偏移量\n(范围从0 - 1).";
            PIXEL_COEFFICIENT_PROMPT = "输入像素波长校准系数 %C 下面";
        }
    }
}
