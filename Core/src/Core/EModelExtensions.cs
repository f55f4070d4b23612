namespace CORE
{
    public static class EModelExtensions
    {
        /// <summary>
        /// Every model, None included, gets the same fixed name, because the switch has only a
        /// default branch.
        /// </summary>
        public static string GetName (this EModel m)
        {
            switch (m)
            {
                default:
                    return "TacoFlow2";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "es40hl", a null string or any unknown text
        /// falls through to EModel.None.
        /// </summary>
        public static EModel GetModelFromString (this string m)
        {
            switch (m)
            {
                case "ES40HL":
                    return EModel.ES40HL;
                case "ES60HL":
                    return EModel.ES60HL;
                case "ES70HL":
                    return EModel.ES70HL;
                default:
                    return EModel.None;
            }
        }
    }
}
