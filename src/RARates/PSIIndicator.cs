/*
 * Gives names to PSI and CASI indicator numbers as plain int constants, which C# copies into each
 * use at compile time.
 */
namespace RARates
{
    /// <summary>
    /// PSI numbers of the risk-adjusted measures, passed as N to PSIIndicatorRA.PSISetModule.
    /// </summary>
    static class PSIIndicator
    {
        /// <summary>
        /// Numbers 1 and 5 have no constant here, so these values are not a continuous run from 1
        /// to 15.
        /// </summary>
        public const int MHV = 2;
        public const int PTX = 3;
        public const int HIP = 4;
        public const int PDX = 6;
        public const int PSA = 7;
        public const int CND = 8;
        public const int CLC = 9;
        public const int DAC = 10;
        public const int HIA = 11;
        public const int LOW = 12;
        public const int NEO = 13;
        public const int GSU = 14;
        public const int EXH = 15;

        // CASI indicators
        public const int CHF = 42;
        /// <summary>
        /// The CASI numbers run without gaps from 42 to 46.
        /// </summary>
        public const int CDE = 43;
        public const int CNI = 44;
        public const int CPP = 45;
        public const int CRT = 46;
    }
}
