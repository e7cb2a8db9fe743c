namespace ValvoVia.Image.Barcode.Common
{
    /// <summary>
    /// A character set ECI: one of the values from 0 to 899 that ISO 18004 assigns to a character
    /// set.
    /// </summary>
    public sealed class CharacterSetECI : ECI
    {
        private CharacterSetECI(int value_Renamed) : base(value_Renamed)
        {
        }

        /// <returns> the CharacterSetECI of the value, or null if the value is legal but not
        /// assigned to a character set
        /// </returns>
        public static CharacterSetECI getCharacterSetECIByValue(int value_Renamed)
        {
            // 0 to 30 are assigned but for 14 and 19; 170 is ISO 646 invariant.
            if (((value_Renamed >= 0) && (value_Renamed <= 30) && (value_Renamed != 14) && (value_Renamed != 19))
                || (value_Renamed == 170))
            {
                return new CharacterSetECI(value_Renamed);
            }

            return null;
        }
    }
}
