// Stand-in for the Microsoft.SceReader framework: the height the taskbar takes from the primary screen.
using System.Windows;

namespace Microsoft.SceReader.Helpers
{
    public static class ScreenHelper
    {
        public static int GetTaskBarHeight()
        {
            return (int)(SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height);
        }
    }
}
