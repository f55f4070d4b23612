/*
 * Gives chart mode texts for the graph screen by forwarding to THome members on every read.
 */
using CORE;

namespace CORE.Language.Screens
{
    public static class TGraph
    {
        public static string MinMax => THome.M_MinMax;
        public static string Constant => THome.M_Constant;
        public static string Prop  => THome.M_Proportional;
        public static string Auto   => THome.M_Automatic;
    }

   
}
