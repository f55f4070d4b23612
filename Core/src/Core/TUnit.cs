using I18NPortable;

namespace TUnit
{
    /// <summary>
    /// Volume flow unit labels; Units is saved in the settings as an int.
    /// </summary>
    public static class TVolume
    {
        public enum Units
        {
            LPerH_Lh,
            LH,
            LM,
            LS,
            M3H,
            GPM,
            FT3MIN
        }

        public static string LH => "unit_lh".Translate();
        public static string LM => "unit_lm".Translate();
        public static string LS => "unit_ls".Translate();
        public static string M3H => "unit_m3h".Translate();
        public static string GPM => "unit_gpm".Translate();
        public static string FT3MIN => "unit_ft3min".Translate();
    }

    /// <summary>
    /// Pressure (head) unit labels; Units is saved in the settings as an int.
    /// </summary>
    public static class TPressure
    {
        public enum Units
        {
            MCA,
            FT,
            LBFFT2,
            PSI,
            BAR,
            MBAR
        }

        public static string MCA => "unit_mca".Translate();
        public static string FT => "unit_ft".Translate();
        public static string LBFFT2 => "unit_lbfft2".Translate();
        public static string PSI => "unit_psi".Translate();
        public static string BAR => "unit_bar".Translate();
        public static string MBAR => "unit_mbar".Translate();
    }
}
