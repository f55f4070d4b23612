/*
 * Holds a flow value fixed at creation and converts it on read to whatever flow unit the stored
 * settings currently select. Instances come only from FromLH, since the constructor is private.
 * Value and Unit each switch on the same setting and ToString joins them, so the printed number
 * and label follow a settings change on the next read.
 */
using System.Globalization;
using TUnit;

namespace CORE
{
    /// <summary>
    /// Volume flow. Calculation manly based on litres per hour (LH)
    /// </summary>
    public class Flow
    {
        private readonly double _lh;

        public static Flow FromLH(double lh)
        {
            return new Flow(lh);
        }

        private Flow(double lh)
        {
            _lh = lh;
        }

        public double ToLH()
        {
            return _lh;
        }

        public string ToLHString()
        {
            // Always prints litres per hour, whatever the setting. The 0.## pattern under the
            // invariant culture gives at most two decimals with a dot and drops trailing zeros,
            // followed by a space and the TVolume.LH label.
            return string.Format(CultureInfo.InvariantCulture, "{0:0.##}", _lh) + string.Format(" {0}", TVolume.LH);
        }

        /// <summary>
        /// Return value depends of Preferences
        /// </summary>
        public double Value {
            get {
                switch (CORE.Storage.Settings.CurrentVolumeUnit)
                {
                    // Example: 1000 L/h read with GPM selected gives 1000 × 0.0036661541 ≈ 3.67,
                    // and with LM selected gives 1000 / 60 ≈ 16.67.
                    case TVolume.Units.GPM: return _lh * 0.0036661541;
                    case TVolume.Units.FT3MIN: return _lh * 0.0005885778;
                    case TVolume.Units.LH: return _lh;
                    case TVolume.Units.LM: return _lh / 60;
                    case TVolume.Units.LS: return _lh / 3600;
                    case TVolume.Units.M3H: return _lh / 1000;
                    // An unmatched unit falls back to the raw litres per hour, the same fallback
                    // Unit uses, so number and label stay consistent.
                    default: return _lh;
                }
            }
        }

        public static string Unit
        {
            get {
                switch (CORE.Storage.Settings.CurrentVolumeUnit)
                {
                    case TVolume.Units.GPM: return TVolume.GPM;
                    case TVolume.Units.FT3MIN: return TVolume.FT3MIN;
                    case TVolume.Units.LH: return TVolume.LH;
                    case TVolume.Units.LM: return TVolume.LM;
                    case TVolume.Units.LS: return TVolume.LS;
                    case TVolume.Units.M3H: return TVolume.M3H;
                    default: return TVolume.LH;
                }
            }
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", string.Format(CultureInfo.InvariantCulture, "{0:0.##}", Value), Unit);
        }
    }
}
