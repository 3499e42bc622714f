using System;

namespace CaldaRel
{
    /// <summary>
    /// Define bound of bit.
    /// Format is U/L ( upperLimit/lowerLimit ). 
    /// </summary>
    public struct RangePair
    {
        public readonly uint upperLimit;

        public readonly uint lowerLimit;

        /// <summary>
        /// Range pair constructor.
        /// </summary>
        /// <param name="upperLimit">upper limit</param>
        /// <param name="lowerLimit">lower limit</param>
        public RangePair(uint upperLimit, uint lowerLimit)
        {
            if (upperLimit < lowerLimit)
            {
                throw new ArgumentOutOfRangeException("lowerLimit greater than upperLimit");
            }

            this.upperLimit = upperLimit;
            this.lowerLimit = lowerLimit;
        }
    }
}
