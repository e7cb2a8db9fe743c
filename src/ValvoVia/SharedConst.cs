/*
 * Shared constants for Windows path separators, characters not allowed in file names, line endings
 * and text or HTML file extensions.
 */
namespace ValvoVia
{
	public static class SharedConst
	{
		public const char   DirectorySeparatorChar	= '\\';
		public const string InvalidFileNameChars	= "\\/:*?\"<>|";

		public const string LineEnd_CR				= "\r";
		public const string LineEnd_CRLF			= "\r\n";

		public const string FileExt_TXT				= ".txt";
		public const string FileExt_HTM				= ".htm";
		public const string FileExt_HTML			= ".html";
	}
}
