/*
 * Declares the contract a menu implements: its item labels, which item is selected by default, and
 * how it handles key presses.
 */
using System;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using Core.Hardware;

namespace Core.UI
{
    public interface IMenu
    {
        Int32 DefaultItem();
        String[] MenuItems();
        void OnKeyDown(Int32 aKeyCode, DateTime aTimestamp);
    }
}
