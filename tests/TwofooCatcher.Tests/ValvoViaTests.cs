/*
 * Checks the helper library against fixed inputs: URL parsing and comparison, hex conversion, file
 * name and size helpers, and ECI lookup. Each assertion pins the result the test expects for one
 * input, including edge cases such as odd-length or broken hex and names without an extension.
 */
using System;
using System.IO;
using ValvoVia;
using ValvoVia.Image.Barcode.Common;
using Xunit;

namespace TwofooCatcher.Tests
{
	public class ValvoViaTests
	{
		[Fact]
		public void Url()
		{
			Assert.Equal( "example.com", URL.GetHostName( "http://www.example.com/a/b" ) );
			Assert.Equal( "www.example.com", URL.GetHostName( "http://www.example.com/a/b", false ) );
			Assert.Equal( "https://example.com", URL.GetRootUrl( "https://example.com/a/b" ) );

			// The test expects surrounding spaces and a trailing slash on a bare host to be
			// ignored by default, while a trailing slash after a path only matches when false is
			// passed.
			Assert.True( URL.IsSameUrl( "http://a.com/", " http://a.com" ) );
			Assert.False( URL.IsSameUrl( "http://a.com/b/", "http://a.com/b" ) );
			Assert.True( URL.IsSameUrl( "http://a.com/b/", "http://a.com/b", false ) );

			string StrUrl = "http://a.com/";
			// With true, the test expects the ref string's trailing slash to be toggled: the first
			// call removes it and the second adds it back.
			Assert.True( URL.IsHostNameOnlyUrl( ref StrUrl, true ) );
			Assert.Equal( "http://a.com", StrUrl );
			Assert.True( URL.IsHostNameOnlyUrl( ref StrUrl, true ) );
			Assert.Equal( "http://a.com/", StrUrl );
			StrUrl = "http://a.com/b";
			Assert.False( URL.IsHostNameOnlyUrl( ref StrUrl, true ) );
		}

		[Fact]
		public void HexAndBytes()
		{
			// With true, the bytes are expected in reverse order: "12 34" gives 0x34, 0x12.
			Assert.Equal( new byte[] { 0x12, 0xab }, SharedUtil.HexStringToByteArray( "12 ab" ) );
			Assert.Equal( new byte[] { 0x34, 0x12 }, SharedUtil.HexStringToByteArray( "12 34", true ) );
			// An odd final digit is dropped, and conversion is expected to stop at the first pair
			// that is not hex, so "12zz34" yields only 0x12.
			Assert.Equal( new byte[] { 0x12 }, SharedUtil.HexStringToByteArray( "123" ) );
			Assert.Equal( new byte[] { 0x12 }, SharedUtil.HexStringToByteArray( "12zz34" ) );
			Assert.Equal( "0aff", SharedUtil.ByteArrayToHexString( new byte[] { 0x0a, 0xff } ) );

			char ch;
			// 'A' and '7' combine as the high and low nibble into 0xa7; an invalid digit returns
			// false with a zero char.
			Assert.True( SharedUtil.HexToChar( 'A', '7', out ch ) );
			Assert.Equal( (char)0xa7, ch );
			Assert.False( SharedUtil.HexToChar( 'A', 'g', out ch ) );
			Assert.Equal( (char)0, ch );
		}

		[Fact]
		public void FileNames()
		{
			string StrDir = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() );
			Directory.CreateDirectory( StrDir );
			try
			{
				// With a.txt and a (1).txt present, the first free numbered name is a (2).txt.
				Assert.Equal( "a.txt", SharedUtil.GetNewFileName( StrDir, "a", ".txt" ) );
				File.WriteAllText( Path.Combine( StrDir, "a.txt" ), "" );
				File.WriteAllText( Path.Combine( StrDir, "a (1).txt" ), "" );
				Assert.Equal( "a (2).txt", SharedUtil.GetNewFileName( StrDir, "a", ".txt" ) );
			}
			finally
			{
				Directory.Delete( StrDir, true );
			}

			string StrName;
			// Only the last dot splits the extension, and a name without a dot has an empty
			// extension.
			Assert.Equal( ".gz", SharedUtil.SplitFileName( "a.tar.gz", out StrName ) );
			Assert.Equal( "a.tar", StrName );
			Assert.Equal( "", SharedUtil.SplitFileName( "readme", out StrName ) );
			Assert.Equal( "readme", StrName );

			// The dot in the folder name "a.b" must not be taken as the file's extension.
			Assert.Equal( @"C:\a.b\file.txt", SharedUtil.AlterFileExt( @"C:\a.b\file", ".txt" ) );
			Assert.Equal( @"C:\a.b\file.txt", SharedUtil.AlterFileExt( @"C:\a.b\file.htm", ".txt" ) );
			Assert.Equal( "", SharedUtil.GetFileExt( @"C:\a.b\file" ) );
			Assert.Equal( ".htm", SharedUtil.GetFileExt( @"C:\a.b\file.htm" ) );

			Assert.Equal( "512 Bytes", SharedUtil.GetFileSizeAsString( 512 ) );
			// The expected texts are built with string.Format because n2 follows the current
			// culture's number format.
			Assert.Equal( string.Format( "{0:n2} KB", 1.5 ), SharedUtil.GetFileSizeAsString( 1536 ) );
			Assert.Equal( string.Format( "{0:n2} MB", 2.0 ), SharedUtil.GetFileSizeAsString( 2 * 1024 * 1024 ) );
		}

		[Fact]
		public void Eci()
		{
			// 19 is legal but unassigned, so the lookup is expected to give null; 900 also gives
			// null, while -1 is expected to throw.
			Assert.Equal( 26, ECI.getECIByValue( 26 ).Value );
			Assert.Equal( 170, ECI.getECIByValue( 170 ).Value );
			Assert.Null( ECI.getECIByValue( 19 ) );
			Assert.Null( ECI.getECIByValue( 900 ) );
			Assert.Throws<ArgumentException>( () => ECI.getECIByValue( -1 ) );
		}
	}
}
