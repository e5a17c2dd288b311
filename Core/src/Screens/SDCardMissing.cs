/*
 * Draws a fixed screen into the shared display buffer. It draws a white filled rectangle, trims
 * its top-right corner into a stepped diagonal and its other three corners into small triangles
 * using black rectangles and pixels, writes the caption beneath it, and then passes the finished
 * buffer to Display.Update.
 */
using Core.Utils;

namespace Core.Screens
{
    /// <summary>
    /// Class containing the logic for drawing the SD Card Missing screen.
    /// </summary>
    public class SDCardMissing
    {
        /// <summary>
        /// Draws the contents of the SD Card Missing screen.
        /// </summary>
        public void Draw()
        {
            // Runs before any shape is drawn, so every mark below lands after the reset.
            Drawing.ClearScreenBuffer(true);

            // The white body spans x 149 to 254 and y 34 to 164 (149 + 106 - 1, 34 + 131 - 1).
            // Every black mark below lies on or inside this box, so each one reads as a cut-out.
            Drawing.DrawRectangle(149, 34, 106, 131, true, Drawing.PixelColor.White);
            // A 10x10 square is removed from the top-right corner. The smaller blocks that follow
            // extend the cut along the diagonal as stair steps, for example x 240 to 244 on top
            // and y 44 to 48 on the right.
            Drawing.DrawRectangle(245, 34, 10, 10, true, Drawing.PixelColor.Black);
            Drawing.DrawRectangle(240, 34, 5, 5, true, Drawing.PixelColor.Black);
            Drawing.DrawRectangle(250, 44, 5, 5, true, Drawing.PixelColor.Black);
            Drawing.DrawRectangle(248, 44, 2, 3, true, Drawing.PixelColor.Black);
            Drawing.DrawRectangle(243, 39, 2, 3, true, Drawing.PixelColor.Black);
            Drawing.DrawRectangle(238, 34, 2, 3, true, Drawing.PixelColor.Black);
            Drawing.DrawRectangle(253, 49, 2, 3, true, Drawing.PixelColor.Black);
            // Single pixels fill in the stair steps, so the diagonal runs from about (236, 34)
            // down to (254, 52).
            Drawing.SetPixel(254, 52, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(252, 50, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(252, 49, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(251, 49, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(249, 47, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(247, 45, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(247, 44, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(246, 44, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(244, 42, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(242, 40, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(242, 39, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(241, 39, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(239, 37, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(237, 35, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(237, 34, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(236, 34, true, Drawing.PixelColor.Black);
            // Six-pixel triangles blacken the top-left, bottom-left and bottom-right corners of
            // the white body.
            Drawing.SetPixel(149, 34, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(149, 35, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(149, 36, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(150, 34, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(150, 35, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(151, 34, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(149, 162, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(149, 163, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(149, 164, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(150, 163, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(150, 164, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(151, 164, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(254, 162, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(254, 163, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(254, 164, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(252, 164, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(253, 164, true, Drawing.PixelColor.Black);
            Drawing.SetPixel(253, 163, true, Drawing.PixelColor.Black);

            // The caption starts at y 171, just below the body's bottom edge at 164. It is written
            // straight into Hardware.Display.Buffer by reference rather than through Drawing.
            SmallFont.DrawString(ref Hardware.Display.Buffer, "SD Card Missing", 115, 171, false);
            // Update is called only once, after every shape and the caption are in the buffer.
            Hardware.Display.Update(Hardware.Display.Buffer);
        }
    }
}
