/*
 * Sets up the application's identity, log file and storage folders, then builds the single
 * PLSModel it runs with. The model's paths are built from Core.Environment.SettingsFolder, so the
 * folder assignments must come before the model is created.
 */
using System;
using Core;
using Core.Utils;
using Common;

namespace F75XDeviceApp
{
    public class GeneratedCode
    {
	    /// <summary>
	    /// Fills in the supplied app and replaces app.Models with a one-element array.
	    /// </summary>
	    public static void Init(F75XApp app)
	    {
	    	app.BootText = "";
	    	app.Name = @"DisplayTest";
	    	app.TextOutputFile = "DisplayTest_AppLog.txt";
	    	app.BuildDate = new DateTime(637423435210979629);
	    	app.ID = new Guid(new byte[] {113,89,156,201,111,137,142,77,191,27,171,54,130,19,141,51});
	    	    	
	    	// SettingsFolder is read later when the two training file paths are built. Moving this
	    	// assignment below the model setup would build those paths from an earlier value.
	    	Core.Environment.SettingsFolder = @"\SD\Apps\DisplayTest\Settings\";    	
	    	Core.Environment.ArchiveFolder = @"\SD\Apps\DisplayTest\Archive\";
	    	LotUtils.Root = @"\SD\Apps\DisplayTest\Data\";
																
	    	
					// MeanCentering and ZMUV are left at false, so BuildSpectra applies no
					// training-set scaling for this model.
					PLSModel model0 = new PLSModel();
					
				
				model0.BuildDate = new DateTime(637423435211057580);
				model0.ID = new Guid(new byte[] {254,219,86,234,68,75,57,66,191,40,120,97,253,235,175,209});
				model0.Name = @"DM";
				model0.PredictionName = @"DM";
				
					// 76 wavelengths from 750 to 975 in steps of 3. BuildSpectra takes dX from the
					// first two values: 753 - 750 = 3.
					model0.Wavelengths = new float[] {
						750f, 753f, 756f, 759f, 762f, 765f, 768f, 771f, 774f, 777f, 780f, 783f, 786f, 789f, 792f, 795f, 798f, 801f, 804f, 807f, 810f, 813f, 816f, 819f, 822f, 825f, 828f, 831f, 834f, 837f, 840f, 843f, 846f, 849f, 852f, 855f, 858f, 861f, 864f, 867f, 870f, 873f, 876f, 879f, 882f, 885f, 888f, 891f, 894f, 897f, 900f, 903f, 906f, 909f, 912f, 915f, 918f, 921f, 924f, 927f, 930f, 933f, 936f, 939f, 942f, 945f, 948f, 951f, 954f, 957f, 960f, 963f, 966f, 969f, 972f, 975f, 
						}
						;
					// 76 coefficients, one per wavelength. SetPrediction multiplies them into the
					// spectrum only when the two lengths match.
					model0.RegressionCoefficients = new float[] {
						-10703.103f, 1526.178f, 8584.397f, 9939.593f, 4084.1511f, -5661.118f, -12362.214f, -9608.368f, -6104.3833f, 562.94336f, 3810.1929f, 6303.222f, 4668.8594f, 1757.4567f, -1959.2987f, -7077.8687f, -8784.469f, -8344.521f, -4862.4907f, -337.23044f, 775.53094f, -377.9484f, -2055.859f, -3235.3625f, -3946.4253f, -4130.7007f, -2181.193f, -20.06145f, 1552.0743f, 1301.1997f, 2079.4019f, 4711.6777f, 6692.208f, 5683.0356f, 1973.601f, 470.19904f, 1036.339f, 1432.0259f, 2901.477f, 6034.3037f, 6878.4683f, 5440.437f, 2782.1702f, 2682.7617f, 3097.5017f, 1936.358f, -298.93356f, -1358.6233f, -882.47266f, 3275.4412f, 3624.3335f, 2360.652f, -692.55664f, -4303.9414f, -6493.784f, -7277.347f, -8854.446f, -6309.8794f, -5825.117f, -3336.3381f, -3203.8716f, -7544.7075f, -7188.409f, -7807.483f, -5731.719f, 4804.972f, 12254.031f, 11432.3125f, 2318.4075f, -8440.781f, -7145.591f, -6714.7954f, -4080.878f, 9.386629f, -731.64716f, -4439.2783f, 
						}
						;
					// When the coefficient and spectrum lengths differ, this intercept alone
					// becomes the prediction.
					model0.Intercept = 23f;
					model0.TrainingDataStatsFile = Core.Environment.SettingsFolder + "ea56dbfe-4b44-4239-bf28-7861fdebafd1.TrainingSetStats.txt";
					
					model0.TrainingDataFilePath = Core.Environment.SettingsFolder + "ea56dbfe-4b44-4239-bf28-7861fdebafd1.F75XTrainingSetData.bin";
					
				// Assigning a new array replaces any models the app already had.
				app.Models = new Model[]
				{
						
					model0,
				};
	    	
			    }
    }
}
