namespace CORE
{
    /// <summary>
    /// The pump's mode as it reads it (register 040): each value is the mode number, so a read
    /// value casts straight to it. MinMaxMCIIa is the MinMax curve of its model.
    /// </summary>
    public enum PumpModeChartType
    {
        Default = -1,
        MinMax0 = 0,
        MinMaxMCIIa = MinMax0,
        C16 = 16, C17, C18, C19, C20, C21, C22, C23, C24,
        P32 = 32, P33, P34, P35, P36, P37, P38, P39, P40,
        A48 = 48, A49, A50, A51, A52, A53, A54
    }
}
