namespace ValvoVia.Image.Barcode.Common
{
    /// <summary>
    /// A character set ECI: one of the values from 0 to 899 that ISO 18004 assigns to a character
    /// set.
    /// </summary>
    public sealed class CharacterSetECI : ECI
    {
        private CharacterSetECI(int value) : base(value)
        {
        }

        /// <returns> the CharacterSetECI of the value, or null if the value is legal but not
        /// assigned to a character set
        /// </returns>
        public static CharacterSetECI getCharacterSetECIByValue(int value)
        {
            // 0 to 30 are assigned but for 14 and 19; 170 is ISO 646 invariant.
            if (((value >= 0) && (value <= 30) && (value != 14) && (value != 19))
                || (value == 170))
            {
                return new CharacterSetECI(value);
            }

            return null;
        }
    }
}
