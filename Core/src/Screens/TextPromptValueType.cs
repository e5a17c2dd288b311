using System;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using Core.Hardware;
using Core.UI;
using Core.Utils;

namespace Core.Screens
{
    /// <summary>
    /// Supports showing a string prompt where each individual letter can be altered.
    /// </summary>
    public enum TextPromptValueType
    {
        /// <summary>
        /// Selects how the prompt text is read and edited. The Decimal_ values seem to give the
        /// number of decimal places. Because Float comes before Decimal_4, the numeric values are
        /// not in digit order.
        /// </summary>
        String,
        Integer,
        Decimal_1,
        Decimal_2,
        Decimal_3,
        Float,
        Decimal_4,
        Decimal_5
    }
}
