/*
 * Static helpers for opening paths through the shell, finding and creating the downloads folder,
 * converting between bytes and ASCII or hex text, slicing byte arrays, testing flag bits, and
 * handling paths, file names and size text. The only shared state is the size constants. ShellOpen
 * and CheckFileOrFolderName report problems to the user through UIHelper.MsgBox and return false.
 * GetOsDownloadsPath ends by calling EnsurePath, which builds the path one level at a time with
 * CombinePath.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace ValvoVia
{
    public static class SharedUtil
    {
        /// <summary>
        /// These are doubles, so dividing a long size by them keeps the fraction for the
        /// two-decimal formatting in GetFileSizeAsString.
        /// </summary>
        public const double SizeOfKB = 1024;
        public const double SizeOfMB = 1024 * 1024;
        public const double SizeOfGB = 1024 * 1024 * 1024;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)] private static extern int SHGetKnownFolderPath(ref Guid id, int flags, IntPtr token, out IntPtr path);

        /// <summary>
        /// With UseShellExecute set, the path may be a URL, a document or a folder, and it opens in
        /// its associated handler. Any exception is shown in a message box, and false is returned.
        /// </summary>
        public static bool ShellOpen(string StrPath)
        {
            string StrErr = null;
            try
            {
                Process.Start(new ProcessStartInfo(StrPath) { UseShellExecute = true });
                return true;
            }
            catch (Exception ex)
            {
                StrErr = ex.Message;
            }

            if (!string.IsNullOrEmpty(StrErr))
            {
                UIHelper.MsgBox(StrErr);
            }

            return false;
        }

        public static string GetOsDownloadsPath(string StrSubFolderName = null)
        {
            string path = null;
            // On major version 6 and up, the shell known-folder API is used. On older versions,
            // the path is built from the parent of the Personal folder plus "Downloads".
            if (Environment.OSVersion.Version.Major >= 6)
            {
                IntPtr outPath;
                Guid downloads = new Guid("374DE290-123F-4565-9164-39C4925E467B");
                // Zero is the success HRESULT. The returned string is allocated by the shell, so
                // it is copied and then released with FreeCoTaskMem.
                if (SHGetKnownFolderPath(ref downloads, 0, IntPtr.Zero, out outPath) == 0)
                {
                    path = Marshal.PtrToStringUni(outPath);
                    Marshal.FreeCoTaskMem(outPath);
                }
            }
            else
            {
                path = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                path = Path.Combine(path, "Downloads");
            }

            if (!string.IsNullOrEmpty(StrSubFolderName))
            {
                path = Path.Combine(path, StrSubFolderName);
            }

            EnsurePath(path);
            return path;
        }

        /// <summary>
        /// Each byte becomes the char with the same code, so 0x41 gives 'A'. A null source gives an
        /// empty string.
        /// </summary>
        public static string ByteArrayToAsciiString(byte[] BLOB_src, int iOffset, int iSize)
        {
            string result = string.Empty;
            if (BLOB_src != null)
            {
                while (iSize-- > 0)
                {
                    result += (char)BLOB_src[iOffset++];
                }
            }

            return result;
        }

        /// <summary>
        /// Each char keeps only its low 8 bits. Null or empty input returns null rather than an
        /// empty array.
        /// </summary>
        public static byte[] StringToAsciiByteArray(string StrSrc)
        {
            if (!string.IsNullOrEmpty(StrSrc))
            {
                byte[] tmp = new byte[StrSrc.Length];
                for (int i = 0; i < StrSrc.Length; i++)
                {
                    tmp[i] = (byte)StrSrc[i];
                }

                return tmp;
            }

            return null;
        }

        /// <summary>
        /// Reads two hex digits per byte and skips spaces that fall before a pair. Parsing stops at
        /// the first bad pair, and bytes read so far are kept. A single trailing character is
        /// ignored. Forward, "1234" gives {0x12, 0x34}. Reversed, bytes fill tmp from its end: 0x12
        /// goes to slot 3 and 0x34 to slot 2, then index is raised to 2, giving {0x34, 0x12}.
        /// </summary>
        public static byte[] HexStringToByteArray(string StrHex, bool bReverse = false)
        {
            if (string.IsNullOrWhiteSpace(StrHex))
            {
                return null;
            }

            byte b;
            byte[] buf = null;
            byte[] tmp = new byte[StrHex.Length];
            int index = bReverse ? StrHex.Length - 1 : 0;

            for (int i = 0; i < StrHex.Length; i++)
            {
                if ((StrHex[i] != ' ') && ((i + 1) < StrHex.Length))
                {
                    if (!byte.TryParse(StrHex.Substring(i, 2), NumberStyles.HexNumber, null, out b))
                    {
                        break;
                    }
                    i++;

                    //1234, 3412
                    tmp[index] = b;
                    if (bReverse)
                    {
                        //Backwards
                        if (--index < 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        //Forwards
                        if (++index >= StrHex.Length)
                        {
                            break;
                        }
                    }
                }
            }

            if (bReverse)
            {
                index++;
                buf = new byte[(tmp.Length - index)];
                Array.Copy(tmp, index, buf, 0, buf.Length);
            }
            else
            {
                buf = new byte[index];
                Array.Copy(tmp, 0, buf, 0, buf.Length);
            }
            return buf;
        }

        /// <summary>
        /// Accepts upper or lower case. For example, 'c' and 'C' both give 12, and any other
        /// character gives 0 and false.
        /// </summary>
        public static bool HexToByte(char chSrc, out byte btRet)
        {
            if ((chSrc >= 'a') && (chSrc <= 'f'))
            {
                btRet = (byte)(10 + (chSrc - 'a'));
                return true;
            }
            else if ((chSrc >= 'A') && (chSrc <= 'F'))
            {
                btRet = (byte)(10 + (chSrc - 'A'));
                return true;
            }
            else if ((chSrc >= '0') && (chSrc <= '9'))
            {
                btRet = (byte)(chSrc - '0');
                return true;
            }

            // error
            btRet = 0;
            return false;
        }

        public static bool HexToChar(char chHigh, char chLow, out char chRet)
        {
            chRet = (char)0;

            byte bt;
            if (!HexToByte(chHigh, out bt))
            {
                return false;
            }

            // The high digit goes in the upper nibble. For example, 'A' and 'f' give 0xA0, then OR
            // with 0x0F gives 0xAF.
            chRet = (char)(bt << 4);

            if (!HexToByte(chLow, out bt))
            {
                chRet = (char)0;
                return false;
            }

            chRet |= (char)bt;
            return true;
        }

        /// <summary>
        /// Writes two lowercase digits per byte, so {0x0A, 0xFF} gives "0aff". An empty array gives
        /// "" and null gives null.
        /// </summary>
        public static string ByteArrayToHexString(byte[] BLOB_bytes)
        {
            if (BLOB_bytes != null)
            {
                string str = "";
                for (int i = 0; i < BLOB_bytes.Length; i++)
                {
                    str += string.Format("{0:x2}", BLOB_bytes[i]);
                }

                return str;
            }

            return null;
        }

        /// <summary>
        /// With skipping, {0, 0, 5, 6} from start 0 and length 4 moves to start 2 and length 2,
        /// giving {5, 6}. If nothing is left, the result is null.
        /// </summary>
        public static byte[] ExtractByteArray(byte[] BLOB_src, int iStart, int iLen, bool bSkipLeadingZeros = false)
        {
            if (bSkipLeadingZeros)
            {
                for (; iLen > 0 && (iStart < (iStart + iLen) && (BLOB_src[iStart] == 0)); iStart++, iLen--)
                {
                }
            }

            if (iLen > 0)
            {
                byte[] BLOB_ret = new byte[iLen];
                Array.Copy(BLOB_src, iStart, BLOB_ret, 0, iLen);
                return BLOB_ret;
            }

            return null;
        }

        /// <summary>
        /// True if any bit of the mask is set. For example, 0x06 tested with 0x0C is true because
        /// they share 0x04.
        /// </summary>
        public static bool IsBitSet(this byte btFlags, byte btFlagToCheck)
        {
            return ((btFlags & btFlagToCheck) != 0);
        }

        public static bool IsBitSet(this ushort uFlags, ushort uFlagToCheck)
        {
            return ((uFlags & uFlagToCheck) != 0);
        }

        public static bool IsBitSet(this uint uFlags, uint uFlagToCheck)
        {
            return ((uFlags & uFlagToCheck) != 0);
        }

        /// <summary>
        /// An empty side returns the other side unchanged, so EnsurePath can pass empty segments
        /// without changing the path.
        /// </summary>
        public static string CombinePath(string StrBase, string StrAppend)
        {
            if (string.IsNullOrEmpty(StrBase))
            {
                return StrAppend;
            }

            if (string.IsNullOrEmpty(StrAppend))
            {
                return StrBase;
            }

            return Path.Combine(StrBase, StrAppend);
        }

        /// <summary>
        /// Only paths containing ":\" are split and created. For example, "C:\a\b" starts from
        /// "C:\", then creates "C:\a" and "C:\a\b" if each is missing.
        /// </summary>
        public static void EnsurePath(string StrPath)
        {
            if (!string.IsNullOrEmpty(StrPath))
            {
                if (!Directory.Exists(StrPath))
                {
                    string[] arr = null;
                    int i = StrPath.IndexOf(@":\");
                    if (i >= 0)
                    {
                        i += @":\".Length;
                        arr = StrPath.Substring(i).Split(Path.DirectorySeparatorChar);
                        StrPath = StrPath.Substring(0, i);
                    }

                    if (arr != null)
                    {
                        for (int j = 0; j < arr.Length; j++)
                        {
                            StrPath = CombinePath(StrPath, arr[j]);
                            if (!Directory.Exists(StrPath))
                            {
                                Directory.CreateDirectory(StrPath);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For example, "a/b/c" with "/" gives "a/b". If there is no separator, the result is
        /// empty.
        /// </summary>
        public static string RemoveLastPathItem(string StrPath, string StrPathItemSep)
        {
            int i = StrPath.LastIndexOf(StrPathItemSep);
            return ((i >= 0) ? StrPath.Substring(0, i) : string.Empty);
        }

        public static bool CheckFileOrFolderName(string StrName, string StrNameLabel = "File")
        {
            string StrErr = null;

            if (string.IsNullOrWhiteSpace(StrName))
            {
                StrErr = string.Format("{0} name cannot be empty.", StrNameLabel ?? string.Empty);
            }
            else if (StrName.IndexOfAny(SharedConst.InvalidFileNameChars.ToCharArray()) >= 0)
            {
                StrErr = string.Format("{0} name cannot contain any of the following characters:  ", StrNameLabel ?? string.Empty)
                        + string.Join(" ", SharedConst.InvalidFileNameChars.ToCharArray());
            }

            if (!string.IsNullOrEmpty(StrErr))
            {
                UIHelper.MsgBox(StrErr);
                return false;
            }

            return true;
        }

        /// <summary>
        /// If a base name is given, " (n)" is appended until no file exists. For example, if
        /// scan.png exists, "scan (1).png" is tried next. With no base name, the current tick count
        /// is used and incremented until the name is unused.
        /// </summary>
        public static string GetNewFileName(string StrLocalFolderPath, string StrBaseName = null, string StrFileExt = null)
        {
            long iCtr = 0;
            string StrNewName = StrBaseName;

            if (StrFileExt == null)
            {
                StrFileExt = string.Empty;
            }

            if (string.IsNullOrEmpty(StrNewName))
            {
                StrNewName = (iCtr = DateTime.Now.Ticks).ToString();
                while (File.Exists(CombinePath(StrLocalFolderPath, StrNewName + StrFileExt)))
                {
                    StrNewName = (++iCtr).ToString();
                }

                return StrNewName;
            }

            while (File.Exists(CombinePath(StrLocalFolderPath, StrNewName + StrFileExt)))
            {
                StrNewName = string.Format("{0} ({1})", StrBaseName, (++iCtr).ToString());
            }

            return StrNewName + StrFileExt;
        }

        /// <summary>
        /// For example, 1536 gives "1.50 KB", and 1023 gives "1023 Bytes". The thresholds are 1024,
        /// 1024² and 1024³.
        /// </summary>
        public static string GetFileSizeAsString(long iSize)
        {
            if (iSize >= SizeOfKB)
            {
                if (iSize >= SizeOfMB)
                {
                    if (iSize >= SizeOfGB)
                    {
                        return string.Format("{0:n2} GB", iSize / SizeOfGB);
                    }
                    return string.Format("{0:n2} MB", iSize / SizeOfMB);
                }
                return string.Format("{0:n2} KB", iSize / SizeOfKB);
            }

            return string.Format("{0} Bytes", iSize);
        }

        /// <summary>
        /// A dot counts only if no backslash follows it. For example, "report.txt" with ".pdf"
        /// gives "report.pdf", while "C:\a.b\file" only gets the extension appended.
        /// </summary>
        public static string AlterFileExt(string StrSrcPath, string StrFileExt)
        {
            int i = StrSrcPath.LastIndexOf('.');
            if (i >= 0)
            {
                int j = StrSrcPath.LastIndexOf('\\');
                if ((j < 0) || (i >= j))
                {
                    return StrSrcPath.Substring(0, i) + StrFileExt;
                }
            }

            return StrSrcPath + StrFileExt;
        }

        /// <summary>
        /// Returns the extension with its dot, under the same backslash rule as AlterFileExt. A
        /// dotless name gives an empty string.
        /// </summary>
        public static string GetFileExt(string StrFileName)
        {
            int i = StrFileName.LastIndexOf('.');
            if (i >= 0)
            {
                int j = StrFileName.LastIndexOf('\\');
                if ((j < 0) || (i >= j))
                {
                    return StrFileName.Substring(i);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Splits at the last dot anywhere in the string, without checking for separators. The
        /// returned extension includes the dot, and null input gives a null name and an empty
        /// extension.
        /// </summary>
        public static string SplitFileName(string StrFileName, out string StrName)
        {
            int index;
            if ((StrFileName != null) && ((index = StrFileName.LastIndexOf('.')) >= 0))
            {
                string StrExt = StrFileName.Substring(index);
                StrName = StrFileName.Substring(0, index);
                return StrExt;
            }

            StrName = StrFileName;
            return string.Empty;
        }
    }
}
