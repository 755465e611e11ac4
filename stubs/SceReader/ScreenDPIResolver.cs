// Stand-in for the Microsoft.SceReader framework: converts between device pixels and device-independent units at the screen DPI.
using System;
using System.Drawing;

namespace Microsoft.SceReader
{
    public static class ScreenDPIResolver
    {
        private const double DevIndDpi = 96.0;

        public static int GetDpi()
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return (int)graphics.DpiX;
            }
        }

        public static double PixToDevIndPix(double pixels)
        {
            return pixels * DevIndDpi / GetDpi();
        }

        public static double DevIndPixToPix(double devIndPixels)
        {
            return devIndPixels * GetDpi() / DevIndDpi;
        }

        /// <summary>
        /// Rounds a device-independent value to whole device pixels.
        /// </summary>
        public static double RoundToPixels(double value)
        {
            return PixToDevIndPix(Math.Round(DevIndPixToPix(value)));
        }
    }
}
