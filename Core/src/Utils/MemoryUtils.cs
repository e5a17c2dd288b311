/*
 * Loads a plug-in assembly from bytes and makes its F75XDeviceApp.CustomAppCode type the current
 * app. The app ID and ModelID are set only on the load that reads the bytes.
 */
namespace Core.Utils
{
    using System;
    using System.Reflection;

    using Microsoft.SPOT;
    using Environment = Core.Environment;

    using Common;

    /// <remarks/>
    public class MemoryUtils
    {
        public static Assembly pluginAssembly = null;
        private static Type pluginType = null;
        public static Guid ModelID = Guid.Empty;

        /// <remarks/>
        public static bool LoadAssembly(ref byte[] assmbytes)
        {
            // Only one plug-in is ever loaded per run; later calls make its app again without
            // reading assmbytes.
            if (pluginAssembly != null)
            {
                Environment.CurrentApp = (Common.App)AppDomain.CurrentDomain.CreateInstanceAndUnwrap(pluginAssembly.FullName, "F75XDeviceApp.CustomAppCode");
                return true;
            }
            else
            {
                try
                {
                    // The collections before and after the load, with the caller's array dropped
                    // through the ref parameter between them, free the raw bytes once the assembly
                    // exists.
                    Debug.GC(true);

                    pluginAssembly = System.Reflection.Assembly.Load(
                        assmbytes);

                    assmbytes = null;

                    Debug.GC(true);

                    Environment.CurrentApp =
                        (Common.App)
                        AppDomain.CurrentDomain.CreateInstanceAndUnwrap(
                            pluginAssembly.FullName,
                            "F75XDeviceApp.CustomAppCode");

                    Environment.CurrentApp.ID = new Guid();

                    // ModelID copies the ID just given to this first app instance.
                    ModelID = Environment.CurrentApp.ID;

                    pluginType = pluginAssembly.GetType(
                        "F75XDeviceApp.CustomAppCode");

                    return true;
                }
                catch (Exception ex)
                {
                    // Failure is reported only through the return value. If Assembly.Load
                    // succeeded before the throw, pluginAssembly stays set and the next call takes
                    // the first branch.
                    Debug.Print(ex.Message);

                    return false;
                }
            }
        }
    }
}
