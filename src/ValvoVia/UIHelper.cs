/*
 * Extension helpers for WPF code: queueing work on an element's dispatcher, raising events without
 * a null check, toggling visibility, and converting colours between packed 32-bit ARGB values,
 * Color structs, hex or rgba() strings and named colours. ToColor and ToUInt32 use the same
 * A-R-G-B byte order, so each undoes the other. The string parsers accept only the 7-character
 * "#rrggbb" form and return a caller-supplied default instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Reflection;

namespace ValvoVia
{
    public static class UIHelper
    {
        /// <summary>
        /// BeginInvoke queues the action on the element's dispatcher, so this method returns before
        /// the action runs.
        /// </summary>
        public static void DispatchToUI(
            this DependencyObject DepObj
            , Action CallFromUI)
        {
            DepObj.Dispatcher.BeginInvoke(CallFromUI);
        }

        public static void MsgBox(String StrMsg) { MessageBox.Show(StrMsg); }

        /// <summary>
        /// The handler is invoked only when at least one subscriber is attached, so callers can
        /// raise events without their own null check.
        /// </summary>
        public static void SafeEventHandlerCall<T>(
            this EventHandler<T> EventHandlerFunc
            , Object ObjSender, T EventArgsParam)
        {
            if (EventHandlerFunc != null) EventHandlerFunc(ObjSender, EventArgsParam);
        }

        public static void SafeEventHandlerCall(
            this EventHandler EventHandlerFunc
            , Object ObjSender, EventArgs EventArgsParam = null)
        {
            // A null argument is replaced with EventArgs.Empty, so subscribers never receive null
            // event data.
            if (EventHandlerFunc != null) EventHandlerFunc(ObjSender, (EventArgsParam ?? EventArgs.Empty));
        }

        /// <summary>
        /// Hiding uses Collapsed rather than Hidden, so the element also gives up its layout space;
        /// a null control is ignored.
        /// </summary>
        public static void SetVisibility(this UIElement TargetCtrl, bool bShow)
        {
            if (TargetCtrl != null)
            {
                TargetCtrl.Visibility = (bShow ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Hidden and Collapsed both count as not visible, and so does a null control.
        /// </summary>
        public static bool IsVisible(this UIElement TargetCtrl)
        {
            if (TargetCtrl == null) return false;
            return (TargetCtrl.Visibility == Visibility.Visible);
        }

        /// <summary>
        /// Bytes are unpacked from high to low as alpha, red, green, blue; for example 0x80FF0000
        /// gives A=128, R=255, G=0, B=0.
        /// </summary>
        public static Color ToColor(this UInt32 uColorARGB)
        {
            return (Color.FromArgb(
                (byte)((uColorARGB & 0xff000000) >> 24)
                , (byte)((uColorARGB & 0x00ff0000) >> 16)
                , (byte)((uColorARGB & 0x0000ff00) >> 8)
                , (byte)(uColorARGB & 0x000000ff)));
        }

        public static SolidColorBrush ToSolidColorBrush(this UInt32 uColorARGB)
        {
            return (new SolidColorBrush(uColorARGB.ToColor()));
        }

        /// <summary>
        /// Alpha is not written out; each channel is instead scaled toward black by A/255 and
        /// truncated by the byte cast. For example A=51 gives a ratio of 0.2, so R=200 becomes 40
        /// and is written as "28".
        /// </summary>
        public static string ToRGB(this Color clSrc)
        {
            if (clSrc.A < 255)
            {
                double dRatio = ((double)clSrc.A / 255);
                return String.Format(
                    "#{0:x2}{1:x2}{2:x2}"
                    , (byte)(clSrc.R * dRatio)
                    , (byte)(clSrc.G * dRatio)
                    , (byte)(clSrc.B * dRatio)
                    );
            }
            else
            {
                return String.Format("#{0:x2}{1:x2}{2:x2}", clSrc.R, clSrc.G, clSrc.B);
            }
        }

        /// <summary>
        /// Colour channels are written unscaled and alpha is appended as a 0–1 fraction. An opaque
        /// colour gives "1.0"; otherwise two decimals with a culture-independent dot are used, e.g.
        /// A=51 gives "0.20".
        /// </summary>
        public static string ToRGBA(this Color clSrc)
        {
            string StrAlpha = "1.0";
            if (clSrc.A < 255)
            {
                double dRatio = ((double)clSrc.A / 255);
                StrAlpha = dRatio.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            }

            return String.Format("rgba({0},{1},{2},{3})", clSrc.R, clSrc.G, clSrc.B, StrAlpha);
        }

        public static UInt32 ToUInt32(this Color clSrc)
        {
            return ((UInt32)clSrc.A << 24)
                | ((UInt32)clSrc.R << 16)
                | ((UInt32)clSrc.G << 8)
                | ((UInt32)clSrc.B);
        }

        /// <summary>
        /// Only a seven-character string starting with '#' is parsed, and the result is always
        /// opaque. Null, other lengths such as "#rgb" or "#aarrggbb", and non-hex digits all yield
        /// clDefault, because the FormatException is swallowed.
        /// </summary>
        public static Color ToColorFromRGBString(this String StrSrc, Color clDefault)
        {
            if (!String.IsNullOrEmpty(StrSrc))
            {
                if (StrSrc.Length == ("#rrggbb".Length))    // RGB
                {
                    if (StrSrc[0] == '#')
                    {
                        try
                        {
                            return Color.FromArgb(0xff
                                , Convert.ToByte(StrSrc.Substring(1, 2), 16)
                                , Convert.ToByte(StrSrc.Substring(3, 2), 16)
                                , Convert.ToByte(StrSrc.Substring(5, 2), 16));
                        }
                        catch
                        {
                            // rock-'n'-rollin through
                        }
                    }
                }
            }

            return clDefault;
        }

        /// <summary>
        /// The "#rrggbb" form is tried first, exactly as in ToColorFromRGBString. If it does not
        /// apply or fails to parse, the whole string is matched case-insensitively against the
        /// property names of Colors, so "red" or "RED" returns Colors.Red.
        /// </summary>
        public static Color ToColorFromNameOrRGB(this String StrSrc, Color clDefault)
        {
            if (!String.IsNullOrEmpty(StrSrc))
            {
                if (StrSrc.Length == ("#rrggbb".Length))    // RGB
                {
                    if (StrSrc[0] == '#')
                    {
                        try
                        {
                            return Color.FromArgb(0xff
                                , Convert.ToByte(StrSrc.Substring(1, 2), 16)
                                , Convert.ToByte(StrSrc.Substring(3, 2), 16)
                                , Convert.ToByte(StrSrc.Substring(5, 2), 16));
                        }
                        catch
                        {
                            // rock-'n'-rollin through
                        }
                    }
                }

                var colorProperties = typeof(Colors).GetRuntimeProperties();
                foreach (var prop in colorProperties)
                {
                    if (String.Compare(prop.Name, StrSrc,
                        StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Colors exposes its values as static properties, so GetValue takes a null
                        // target; the first matching name wins.
                        return (Color)prop.GetValue(null);
                    }
                }
            }

            return clDefault;
        }
    }
}
