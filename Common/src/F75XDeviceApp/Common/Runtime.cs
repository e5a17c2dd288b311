/*
 * Holds one static, writable flag, IsNETMF, which starts false.
 */
namespace F75XDeviceApp.Common {
	public class Runtime {
		public static bool IsNETMF = false;
	}
}
