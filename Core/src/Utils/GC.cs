/*
 * Runs a forced garbage collection through the NETMF Debug.GC call.
 */
namespace Core.Utils
{
    public static class GC
    {
        public static void Collect()
        {
            Microsoft.SPOT.Debug.GC(true);
        }
    }
}
