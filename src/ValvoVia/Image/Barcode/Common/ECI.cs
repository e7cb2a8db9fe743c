using System;

namespace ValvoVia.Image.Barcode.Common
{
    /// <summary>
    /// Encapsulates a Character Set ECI, according to "Extended Channel Interpretations" 5.3.1.1
    /// of ISO 18004.
    /// </summary>
    public abstract class ECI
    {
        public virtual int Value
        {
            get
            {
                return value;
            }

        }
        private int value;

        /// <summary>
        /// Internal, so only types in this assembly can derive from it and supply values.
        /// </summary>
        internal ECI(int value)
        {
            this.value = value;
        }

        /// <param name="value">character set ECI value
        ///
        /// </param>
        /// <returns> <see cref="CharacterSetECI"/> representing ECI of given value, or null if it is legal but
        /// unsupported
        /// </returns>
        /// <exception cref="ArgumentException">if ECI value is invalid</exception>
        public static ECI getECIByValue(int value)
        {
            // Values outside 0 to 999999 are rejected.
            if (value < 0 || value > 999999)
            {
                throw new ArgumentException("Bad ECI value: " + value);
            }
            // Values of 900 and above are legal here but return null.
            if (value < 900)
            {
                // Character set ECIs use 000000 - 000899
                return CharacterSetECI.getCharacterSetECIByValue(value);
            }
            return null;
        }
    }
}
