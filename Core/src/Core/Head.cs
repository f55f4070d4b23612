/*
 * Holds a pressure fixed at creation and converts it on read to the pressure unit the stored
 * settings currently select. Instances come only from FromMCA, since the constructor is private.
 * Value and Unit each switch on the same setting and ToString joins them, so the number and label
 * follow a settings change on the next read.
 */
using System.Globalization;
using TUnit;

namespace CORE
{
    /// <summary>
    /// Pressure. Based on meters of column of water (MCA)
    /// </summary>
    public class Head
    {
        private readonly double _mca;

        public static Head FromMCA(double mca)
        {
            return new Head(mca);
        }

        private Head(double mca)
        {
            _mca = mca;
        }

        public double ToMCA()
        {
            return _mca;
        }

        public string ToMCAString()
        {
            // Always prints the raw metres of water, with at most two decimals and a dot separator
            // under the invariant culture, then a space and the TPressure.MCA label.
            return string.Format(CultureInfo.InvariantCulture, "{0:0.##}", _mca) + string.Format(" {0}", TPressure.MCA);
        }

        public double Value {
            get {
                switch (CORE.Storage.Settings.CurrnetPressureUnit)
                {
                    // Example: 10 read with FT selected gives 10 × 3.28 = 32.8, and with BAR
                    // selected gives 10 × 0.09806 ≈ 0.98.
                    case TPressure.Units.FT: return _mca * 3.28;
                    case TPressure.Units.LBFFT2: return _mca * 204.8;
                    case TPressure.Units.PSI: return _mca * 1.4224;
                    case TPressure.Units.BAR: return _mca * 0.09806;
                    case TPressure.Units.MBAR: return _mca * 98.06;
                    case TPressure.Units.MCA: return _mca;
                    // An unmatched unit falls back to the raw value, the same fallback Unit uses,
                    // so number and label agree.
                    default: return _mca;
                }
            }
        }

        public static string Unit { 
            get {
                switch (CORE.Storage.Settings.CurrnetPressureUnit)
                {
                    case TPressure.Units.FT: return TPressure.FT;
                    case TPressure.Units.LBFFT2: return TPressure.LBFFT2;
                    case TPressure.Units.PSI: return TPressure.PSI;
                    case TPressure.Units.BAR: return TPressure.BAR;
                    case TPressure.Units.MBAR: return TPressure.MBAR;
                    case TPressure.Units.MCA: return TPressure.MCA;
                    default: return TPressure.MCA;
                }
            } 
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", string.Format(CultureInfo.InvariantCulture, "{0:0.##}", Value), Unit);
        }
    }
}
