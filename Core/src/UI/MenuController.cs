/*
 * Holds one active menu in static state and draws it as small-font rows 29 pixels apart, starting
 * at y 10. Setup must come first, because Draw returns early while no menu is set. Draw resets the
 * selection to the menu's DefaultItem and highlights it by inverting its row. ScrollDown and
 * ScrollUp move CurrentMenuItem by one, inverting the old row back and the new row on. When the
 * selection leaves the eight visible rows, they shift the buffer by one row and draw the newly
 * shown item.
 */
using System;
using System.Runtime.CompilerServices;
using Core.Hardware;
using Core.Screens;
using Core.Utils;
using Core.Text;

namespace Core.UI
{
    public class MenuController
    {
        public static int CurrentMenuItem = 1;

        public static IMenu CurrentMenu = null;

        static int fontHeight = 0;

        static int lastVisibleRow = 0;

        static int rows = 8;

        static int firstVisibleRow = 0;

        static int offsetY = 10;

        /// <summary>
        /// When false, scrolling only updates CurrentMenuItem and firstVisibleRow and leaves the
        /// display untouched.
        /// </summary>
        public static bool Render = true;

        public static void Setup(IMenu aMenu)
        {
            Setup(aMenu, true);
        }

        public static void Setup(IMenu aMenu, bool aShowProcessing)
        {
            CurrentMenu = aMenu;
            aMenu.MenuItems();
        }

        public static void Draw()
        {
            // if the app is closing during a event that needed to redraw, don't draw.
            if ((Environment.CurrentApp != null) && (Environment.CurrentApp.ExitAppMenu)) return;
            if (CurrentMenu == null) return;
            fontHeight = 29;
            lastVisibleRow = fontHeight * (rows - 1);
            CurrentMenuItem = CurrentMenu.DefaultItem();
            firstVisibleRow = 1;
            string[] menuItems = CurrentMenu.MenuItems();
            // With firstVisibleRow set to 1 this is the 0-based row; e.g. DefaultItem 2 highlights
            // row 1, inverted from y 38 for 29 pixels.
            int currentVisibleItem = CurrentMenuItem - firstVisibleRow;
            Drawing.ClearScreenBuffer(false);
            for (int index = 0; index < menuItems.Length; index++)
            {
                Utils.SmallFont.DrawString(ref Hardware.Display.Buffer, menuItems[index], 10, offsetY + fontHeight * index);
            }
            InvertBufferRow(currentVisibleItem);
        }

        public static void ScrollDown()
        {
            int currentVisibleItem = CurrentMenuItem - firstVisibleRow;
            if (CurrentMenuItem == CurrentMenu.MenuItems().Length)
            {
                if (Environment.KeyPad.Sounds > 0)
                {
                    Beeper.On(Environment.KeyPad.Sounds * 50);
                }
                return;
            }
            // Inverting the selected row a second time removes its highlight before the selection
            // moves.
            if (Render) InvertScreenRow(currentVisibleItem);
            CurrentMenuItem++;
            currentVisibleItem = CurrentMenuItem - firstVisibleRow;
            // The selection has left the eighth visible row; e.g. with firstVisibleRow 1, item 9
            // reaches row 8, so firstVisibleRow becomes 2 and the item is shown on row 7.
            if (currentVisibleItem == rows)
            {
                if (currentVisibleItem == CurrentMenu.MenuItems().Length)
                {
                    return;
                }
                firstVisibleRow += 1;
                currentVisibleItem = CurrentMenuItem - firstVisibleRow;
                if (Render)
                {
                    Hardware.Display.ShiftBufferBlock(ref Hardware.Display.Buffer, fontHeight, fontHeight, 0);
                    // The strip from y 213 (10 + 29 * 7) to the bottom is set to 0xFF before the
                    // new item is drawn there.
                    for (int i = offsetY + lastVisibleRow; i < Hardware.Display.Height; i++)
                    {
                        for (int j = 0; j < 50; j++)
                        {
                            Hardware.Display.Buffer[Hardware.Display.GetScreenBufferIndex(j + 1, i)] = 0xFF;
                        }
                    }

                    Utils.SmallFont.DrawString(ref Hardware.Display.Buffer, CurrentMenu.MenuItems()[CurrentMenuItem - 1], 10, offsetY + lastVisibleRow);
                    InvertScreenRow(currentVisibleItem);
                }
            }
            else
            {
                if (Render) InvertScreenRow(currentVisibleItem);
            }
        }

        public static void ScrollUp()
        {
            int currentVisibleItem = CurrentMenuItem - firstVisibleRow;
            if (CurrentMenuItem == 1)
            {
                KeyPad.PlaySound();
                return;
            }
            if (Render) InvertScreenRow(currentVisibleItem);
            currentVisibleItem = CurrentMenuItem - firstVisibleRow;
            // At the top visible row both CurrentMenuItem and firstVisibleRow drop by one and the
            // new item is drawn at y 10; elsewhere only the highlight moves, e.g. item 4 on row 2
            // becomes item 3 on row 1.
            if (currentVisibleItem == 0)
            {
                if (firstVisibleRow == 0)
                {
                    return;
                }
                CurrentMenuItem -= 1;
                firstVisibleRow -= 1;
                if (Render)
                {
                    // The rows move down by one and the top row is cleared for the new item.
                    Hardware.Display.ShiftBufferBlock(ref Hardware.Display.Buffer, 0, -fontHeight, fontHeight);
                    for (int i = offsetY - 1; i < offsetY + fontHeight - 1; i++)
                    {
                        for (int j = 0; j < 50; j++)
                        {
                            Hardware.Display.Buffer[Hardware.Display.GetScreenBufferIndex(j + 1, i)] = 0xFF;
                        }
                    }
                    Utils.SmallFont.DrawString(ref Hardware.Display.Buffer, CurrentMenu.MenuItems()[CurrentMenuItem - 1], 10, offsetY);
                    InvertScreenRow(currentVisibleItem);
                }
            }
            else
            {
                CurrentMenuItem -= 1;
                currentVisibleItem = CurrentMenuItem - firstVisibleRow;
                if (Render) InvertScreenRow(currentVisibleItem);
            }
        }

        static void InvertScreenRow(int aRow)
        {
            // Row n starts one pixel above its text, e.g. row 0 at y 9.
            Hardware.Display.Invert((offsetY + aRow * fontHeight) - 1, fontHeight);
        }
        static void InvertBufferRow(int aRow)
        {
            InvertScreenRow(aRow);
        }
    }
}
