/*
 * Declares an empty utility class whose only member is a parameterless constructor.
 */
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using Core.Settings.Units;
using Core.UI;
using GHI.OSHW.Hardware;

namespace Core.Utils
{
    public class MeasurementUtils
    {
        public MeasurementUtils()
        {
        }
    }
}
