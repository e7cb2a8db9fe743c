using System;

namespace ValvoVia
{
    public static class URL
    {
        public const string SchemeSeparator = "://";
        public const char PathSeparatorChar = '/';

        public const string SchemeStart_HTTP = "http://";
        public const string SchemeStart_HTTPS = "https://";
        public const string SchemeStart_TWOFOO = "twofoo://";

        public static bool IsHttpOrHttps(string StrUrl)
        {
            if (!String.IsNullOrEmpty(StrUrl))
            {
                if (StrUrl.StartsWith(SchemeStart_HTTP, StringComparison.OrdinalIgnoreCase)
                    || StrUrl.StartsWith(SchemeStart_HTTPS, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsSameUrl(string StrUrl_1, string StrUrl_2, bool bStrict = true)
        {
            if (String.IsNullOrWhiteSpace(StrUrl_1))
            {
                StrUrl_1 = null;
            }
            else
            {
                StrUrl_1 = StrUrl_1.Trim();
                // bToggleLastSlash is left false, so passing the string by ref here only tests it
                // and does not change it.
                if (!bStrict || URL.IsHostNameOnlyUrl(ref StrUrl_1))
                {
                    StrUrl_1 = StrUrl_1.TrimEnd(PathSeparatorChar);
                }
            }

            if (String.IsNullOrWhiteSpace(StrUrl_2))
            {
                StrUrl_2 = null;
            }
            else
            {
                StrUrl_2 = StrUrl_2.Trim();
                if (!bStrict || URL.IsHostNameOnlyUrl(ref StrUrl_2))
                {
                    StrUrl_2 = StrUrl_2.TrimEnd(PathSeparatorChar);
                }
            }

            return (StrUrl_1 == StrUrl_2);
        }

        public static int GetPathStartIndex(string StrUrl, bool bTrimStartSlash)
        {
            int iPathStart = StrUrl.IndexOf(SchemeSeparator);
            if (iPathStart < 0)
            {
                iPathStart = 0;
            }
            else
            {
                iPathStart += SchemeSeparator.Length;
            }

            if (bTrimStartSlash)
            {
                for (; (iPathStart < StrUrl.Length); ++iPathStart)
                {
                    if (StrUrl[iPathStart] != PathSeparatorChar) break;
                }
            }

            return iPathStart;
        }

        public static string GetHostName(string StrUrl, bool bRemoveStartingWWW = true)
        {
            if (!String.IsNullOrWhiteSpace(StrUrl))
            {
                int iPathSep = -1;

                int iHostStart = GetPathStartIndex(StrUrl, true);
                // When nothing but slashes follows the scheme, iPathSep stays -1 and is moved to
                // the length, and the check below then returns String.Empty.
                if (iHostStart < StrUrl.Length)
                {
                    if (bRemoveStartingWWW && (String.Compare(StrUrl, iHostStart, "www.", 0, "www.".Length, StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        iHostStart += "www.".Length;
                    }

                    iPathSep = StrUrl.IndexOf(PathSeparatorChar, iHostStart);
                }

                if (iPathSep < 0)
                {
                    iPathSep = StrUrl.Length;
                }

                if (iHostStart < iPathSep)
                {
                    return (StrUrl.Substring(iHostStart, (iPathSep - iHostStart)).Trim());
                }
            }

            return String.Empty;
        }

        public static string GetRootUrl(string StrFullUrl)
        {
            if (!String.IsNullOrWhiteSpace(StrFullUrl))
            {
                int iPathSep = StrFullUrl.IndexOf(PathSeparatorChar, URL.GetPathStartIndex(StrFullUrl, true));
                if (iPathSep < 0)
                {
                    return StrFullUrl;
                }
                else
                {
                    return (StrFullUrl.Substring(0, iPathSep).Trim());
                }
            }

            return String.Empty;
        }

        public static bool IsHostNameOnlyUrl(ref string StrUrl, bool bToggleLastSlash = false)
        {
            if (StrUrl != null)
            {
                int iPathStart;
                // Testing "> 0" rather than ">= 0" rejects a string that starts with "://".
                if ((iPathStart = StrUrl.IndexOf(SchemeSeparator)) > 0)
                {
                    iPathStart += SchemeSeparator.Length;
                    for (; (iPathStart < StrUrl.Length) && (StrUrl[iPathStart] == PathSeparatorChar); ++iPathStart) { }

                    if (iPathStart < StrUrl.Length)
                    {
                        if ((iPathStart = StrUrl.IndexOf(PathSeparatorChar, iPathStart)) >= 0)
                        {
                            for (int iC = (iPathStart + 1); (iC < StrUrl.Length); ++iC)
                            {
                                if (StrUrl[iC] != PathSeparatorChar)
                                {
                                    return false;
                                }
                            }

                            if (bToggleLastSlash)
                            {
                                // Cuts at the first slash after the host, which removes the whole
                                // run of trailing slashes at once.
                                StrUrl = StrUrl.Substring(0, iPathStart);
                            }
                        }
                        else if (bToggleLastSlash)
                        {
                            StrUrl += PathSeparatorChar;
                        }

                        return true;
                    }
                }
            }

            return false;
        }
    }
}
