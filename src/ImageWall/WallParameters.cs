/*
 * Supplies the wall grid size and cell layout for a given screen orientation. Landscape uses a
 * grid of 26 columns by 7 rows and the HCellDefinition entries. Every other orientation, including
 * any value besides Landscape, uses 13 columns by 11 rows and VCellDefinition. GetCellDefinition
 * returns the static arrays themselves rather than copies, so a caller that writes to the result
 * changes the layout for every later caller.
 */
using Microsoft.SceReader;

namespace Wpf.ImageWall
{
    public static class WallParameters
    {
        /// <summary>
        /// In both this array and Rows, index 0 holds the landscape value and index 1 the value for
        /// every other orientation.
        /// </summary>
        private static readonly int[] Columns = { 26, 13 };
        private static readonly int[] Rows = { 7, 11 };

        /// <summary>
        /// Layout entries for landscape, returned as they are by GetCellDefinition.
        /// </summary>
        private static readonly string[] HCellDefinition =
        {
            "ba0", "sa4", "ma5", "sb3", "mc0", "sc2", "sc4", "sc5", "bd3", "sd6", "se1", "se2", "sf0", "sf1", "sf3",
            "sf5", "sf6", "sg0", "sg2", "sg3", "sg4", "sg6", "mh1", "sh4", "sh5", "sh6", "si0", "bi3", "sj0", "sj1",
            "sj6", "sk1", "sk2", "sk4", "mk5", "bl0", "sl3", "sm4", "sm5", "mn0", "bn3", "sn6", "so2", "sp1", "mp2",
            "sp4", "sp5", "sp6", "sq0", "sq1", "sq4", "sq6", "sr0", "sr2", "sr3", "sr5", "ss1", "ss3", "bs4", "st0",
            "st1", "st2", "su0", "mu1", "su3", "su4", "su5", "sv4", "sv6", "sw0", "sw1", "bw3", "sw6", "sx0", "sx2",
            "sy1", "my2", "sy5", "sy6", "sz0", "sz4", "sz6"
        };

        /// <summary>
        /// Layout entries for every non-landscape orientation.
        /// </summary>
        private static readonly string[] VCellDefinition =
        {
            "sa0", "sa2", "sa3", "ba4", "sa8", "ma9", "sb0", "mb1", "sb3", "sb7", "mc4", "sc6", "sc8", "sc9", "md0",
            "sd2", "sd3", "sd7", "sd9", "sd10", "se2", "se4", "se5", "se6", "be7", "se10", "sf0", "sf1", "bf3", "sg0",
            "sg2", "sg6", "sg8", "sg9", "sg10", "sh0", "sh1", "sh3", "sh4", "sh5", "bh6", "sh9", "sh10", "bi1", "si4",
            "si10", "sj0", "sj5", "mj6", "sj8", "mj9", "sk0", "sk1", "sk3", "sk4", "sl1", "ml3", "sl5", "sl7", "sl8",
            "sl9", "sm0", "sm2", "sm6", "sm9", "sm10"
        };

        public static int GetColumns(ScreenOrientation orientation)
        {
            // The test is written as "not Landscape", so any orientation other than Landscape
            // falls through to the non-landscape value.
            return orientation != ScreenOrientation.Landscape ? Columns[1] : Columns[0];
        }

        public static int GetRows(ScreenOrientation orientation)
        {
            return orientation != ScreenOrientation.Landscape ? Rows[1] : Rows[0];
        }

        public static string[] GetCellDefinition(ScreenOrientation orientation)
        {
            return orientation != ScreenOrientation.Landscape ? VCellDefinition : HCellDefinition;
        }
    }
}
