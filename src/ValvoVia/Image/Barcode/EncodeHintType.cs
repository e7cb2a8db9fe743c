namespace ValvoVia.Image.Barcode {
	// Hints that allow the client to specify the error correction level and
	// the character set to use when encoding strings.

	public enum EncodeHintType {

		// Specifies what degree of error correction to use, for example in QR Codes.
		// Type depends on the encoder. Valid values for QR Codes are
		// "L", "M", "Q", and "H", which are the same as error correction levels in
		// <code>ErrorCorrectionLevel</code>.
		// -- Type: string

		ERROR_CORRECTION,

		// Specifies what character encoding to use where applicable (type String)
		// -- Type: string

		CHARACTER_SET,
	}
}
