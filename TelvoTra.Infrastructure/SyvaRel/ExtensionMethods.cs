/*
 * Static extension helpers for writing binary records, loading images and several small
 * conversions. Every binary record starts with a 4-byte id and a 4-byte payload length written
 * with BitConverter; objects follow these with ids and a serial number, and properties with an
 * 8-byte type code and the payload. The image helpers turn files or pack resources into byte
 * arrays. Names ending in ".9.png" get special handling: their transparent one-pixel frame is
 * measured into margins and then cropped away. The rest converts colors to and from packed
 * AARRGGBB integers, parses strings with fallbacks, converts Unix seconds, reads enum
 * descriptions, deserializes XML through an XmlDocument and maps booleans to Visibility.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Security.Permissions;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml;

namespace SyvaRel
{
    /// <summary>共有ユーティリティ集</summary>
    public static class ExtensionMethods
    {
        #region バイナリ関連
        /// <summary>バイト配列の書き込み</summary>
        /// <param name="stream"></param>
        /// <param name="buffer"></param>
        public static void Write(this Stream stream, byte[] buffer)
        {
            // Writes the whole array from offset 0, so every record writer below can pass
            // BitConverter output or a payload directly.
            stream.Write(buffer, 0, buffer.Length);
        }
        /// <summary>オブジェクトの書き込み</summary>
        /// <param name="stream"></param>
        /// <param name="jid">JID</param>
        /// <param name="parentId">親ID</param>
        /// <param name="uniId">UniID</param>
        /// <param name="serialNumber">シリアル番号。テキストブロック等に使用</param>
        /// <param name="data">中身のデータ、無ければnull</param>
        public static void WriteObject(this Stream stream, UNIJID jid, long uniId, long parentId, int serialNumber,
            Stream data)
        {
            // The object header is 32 bytes: id (4), payload length (4), uniId (8), parentId (8),
            // serial number (4) and a constant zero (4), followed by the data stream's contents if
            // there are any.
            stream.Write(BitConverter.GetBytes((uint)jid));
            // A null data stream is written as length 0 with no payload. Stream.Length is a long
            // narrowed here to a 32-bit field.
            stream.Write(BitConverter.GetBytes((int)(data != null ? data.Length : 0)));
            stream.Write(BitConverter.GetBytes(uniId));
            stream.Write(BitConverter.GetBytes(parentId));
            stream.Write(BitConverter.GetBytes(serialNumber));
            // This fixed zero int completes the 32-byte header. Readers that expect this layout
            // depend on it being present.
            stream.Write(BitConverter.GetBytes(0));
            if (data != null)
            {
                // Rewinds first so the whole stream is copied whatever its current position. This
                // means data must be seekable, and its position is left at the end afterwards.
                data.Seek(0, SeekOrigin.Begin);
                data.CopyTo(stream);
            }
        }
        /// <summary>プロパティの書き込み（ブール型）</summary>
        /// <param name="stream"></param>
        /// <param name="jid"></param>
        /// <param name="value"></param>
        public static void WriteProperty(this Stream stream, UNIJID jid, bool value)
        {
            // Property record layout: id (4), payload length (4), type code as an 8-byte long,
            // then the payload. The type codes written in this file are 3 for bool, byte, short,
            // int and long, 4 for double, 1 for string, and 2 for byte[] and DateTime.
            stream.Write(BitConverter.GetBytes((uint)jid));
            stream.Write(BitConverter.GetBytes(1));
            stream.Write(BitConverter.GetBytes((long)(3)));
            // BitConverter.GetBytes(bool) yields exactly one byte, which matches the declared
            // length of 1.
            stream.Write(BitConverter.GetBytes(value));
        }
        /// <summary>プロパティの書き込み（バイト型）</summary>
        /// <param name="stream"></param>
        /// <param name="jid"></param>
        /// <param name="value"></param>
        public static void WriteProperty(this Stream stream, UNIJID jid, byte value)
        {
            stream.Write(BitConverter.GetBytes((uint)jid));
            stream.Write(BitConverter.GetBytes(1));
            stream.Write(BitConverter.GetBytes((long)(3)));
            stream.WriteByte(value);
        }
        /// <summary>プロパティの書き込み（16bit整数型）</summary>
        /// <param name="stream"></param>
        /// <param name="jid"></param>
        /// <param name="value"></param>
        public static void WriteProperty(this Stream stream, UNIJID jid, short value)
        {
            stream.Write(BitConverter.GetBytes((uint)jid));
            // The declared length must equal the size of the value's bytes: 2 for short, 4 for
            // int, 8 for long and double.
            stream.Write(BitConverter.GetBytes(2));
            stream.Write(BitConverter.GetBytes((long)(3)));
            stream.Write(BitConverter.GetBytes(value));
        }
        /// <summary>プロパティの書き込み（32bit整数型）</summary>
        /// <param name="stream"></param>
        /// <param name="jid"></param>
        /// <param name="value"></param>
        public static void WriteProperty(this Stream stream, UNIJID jid, int value)
        {
            stream.Write(BitConverter.GetBytes((uint)jid));
            stream.Write(BitConverter.GetBytes(4));
            stream.Write(BitConverter.GetBytes((long)(3)));
            stream.Write(BitConverter.GetBytes(value));
        }
        /// <summary>プロパティの書き込み（64bit整数型）</summary>
        /// <param name="stream"></param>
        /// <param name="jid"></param>
        /// <param name="value"></param>
        public static void WriteProperty(this Stream stream, UNIJID jid, long value)
        {
            stream.Write(BitConverter.GetBytes((uint)jid));
            stream.Write(BitConverter.GetBytes(8));
            stream.Write(BitConverter.GetBytes((long)(3)));
            stream.Write(BitConverter.GetBytes(value));
        }
        /// <summary>プロパティの書き込み（浮動小数点型）</summary>
        /// <param name="stream"></param>
        /// <param name="jid"></param>
        /// <param name="value"></param>
        public static void WriteProperty(this Stream stream, UNIJID jid, double value)
        {
            stream.Write(BitConverter.GetBytes((uint)jid));
            stream.Write(BitConverter.GetBytes(8));
            stream.Write(BitConverter.GetBytes((long)(4)));
            stream.Write(BitConverter.GetBytes((double)value));
        }
        /// <summary>プロパティの書き込み（文字列型）</summary>
        /// <param name="stream"></param>
        /// <param name="jid"></param>
        /// <param name="value"></param>
        public static void WriteProperty(this Stream stream, UNIJID jid, string value)
        {
            stream.Write(BitConverter.GetBytes((uint)jid));
            // Null and empty strings both produce length 0 with no payload, so a reader sees them
            // as the same value.
            if (string.IsNullOrEmpty(value))
            {
                stream.Write(BitConverter.GetBytes(0));
                stream.Write(BitConverter.GetBytes((long)(1)));
            }
            else
            {
                var data = Encoding.UTF8.GetBytes(value);
                // The length is the UTF-8 byte count, not the character count. For example, "あ" is
                // one character but writes a length of 3.
                stream.Write(BitConverter.GetBytes(data.Length));
                stream.Write(BitConverter.GetBytes((long)1));
                stream.Write(data);
            }
        }
        /// <summary>プロパティの書き込み（バイナリ型）</summary>
        /// <param name="stream"></param>
        /// <param name="jid"></param>
        /// <param name="value"></param>
        public static void WriteProperty(this Stream stream, UNIJID jid, byte[] value)
        {
            stream.Write(BitConverter.GetBytes((uint)jid));
            // A null array is written like an empty one: length 0 and no payload bytes.
            if (value == null)
            {
                stream.Write(BitConverter.GetBytes(0));
                stream.Write(BitConverter.GetBytes((long)(2)));
            }
            else
            {
                stream.Write(BitConverter.GetBytes(value.Length));
                stream.Write(BitConverter.GetBytes((long)2));
                stream.Write(value);
            }
        }
        /// <summary>プロパティの書き込み（日時）</summary>
        /// <param name="stream"></param>
        /// <param name="jid"></param>
        /// <param name="value"></param>
        public static void WriteProperty(this Stream stream, UNIJID jid, DateTime value)
        {
            // Builds a fixed 37-byte payload. It holds int 2 at offset 0, byte 4 at offset 4, int
            // 24 at offset 5 and int 0 at offset 9, then six ints for year, month, day, hour,
            // minute and second at offsets 13 to 33. The 24 equals those six ints times 4 bytes,
            // and 13 + 24 gives the total of 37. Milliseconds and DateTimeKind are not stored.
            var data = new byte[37];
            BitConverter.GetBytes(2).CopyTo(data, 0);
            data[4] = 4;
            BitConverter.GetBytes(24).CopyTo(data, 5);
            BitConverter.GetBytes(0).CopyTo(data, 9);
            BitConverter.GetBytes(value.Year).CopyTo(data, 13);
            BitConverter.GetBytes(value.Month).CopyTo(data, 17);
            BitConverter.GetBytes(value.Day).CopyTo(data, 21);
            BitConverter.GetBytes(value.Hour).CopyTo(data, 25);
            BitConverter.GetBytes(value.Minute).CopyTo(data, 29);
            BitConverter.GetBytes(value.Second).CopyTo(data, 33);
            stream.Write(BitConverter.GetBytes((uint)jid));
            stream.Write(BitConverter.GetBytes(data.Length));
            stream.Write(BitConverter.GetBytes((long)(2)));
            stream.Write(data);
        }

        #region 画像関連
        /// <summary>画像ファイル名をバイト配列に変換</summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static byte[] FileToBytes(this string fileName)
        {
            var bytes = (byte[])null;
            // The extension is compared in lower case. PDF, MP4 and MP3 files are copied byte for
            // byte. Every other file, including one with no extension, is opened as a
            // System.Drawing bitmap and re-encoded as PNG, so a non-image file throws here.
            var ext = Path.GetExtension(fileName).ToLower();
            if ((ext == ".pdf") || (ext == ".mp4") || (ext == ".mp3"))
            {
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, bytes.Length);
                }
            }
            else
            {
                using (var bmp = new System.Drawing.Bitmap(fileName))
                {
                    // A bitmap with zero width or height leaves the result null.
                    if (bmp.Width > 0 && bmp.Height > 0)
                    {
                        using (var ms = new MemoryStream())
                        {
                            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            bytes = ms.ToArray();
                        }
                    }
                }
            }
            return bytes;
        }
        /// <summary>リソースをバイト配列に変換</summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static byte[] ResourceToBytes(this string fileName)
        {
            var bytes = (byte[])null;
            using (var ms = new MemoryStream())
            {
                // A null or empty name returns an empty array, not null, because the empty
                // MemoryStream is still converted.
                if (!string.IsNullOrEmpty(fileName))
                {
                    // The name is treated as a relative URI and resolved through the WPF
                    // application's resources, so Application must be available when this runs.
                    using (var stream = Application.GetResourceStream(new Uri(fileName, UriKind.Relative)).Stream)
                    {
                        stream.CopyTo(ms);
                    }
                }
                bytes = ms.ToArray();
            }
            return bytes;
        }
        /// <summary>ファイル名から画像情報を取得</summary>
        /// <param name="fileName"></param>
        /// <param name="align"></param>
        /// <returns></returns>
        public static UniBinaryPictureInfo GetPictureInfo(this string fileName, byte align = 0)
        {
            // These defaults are returned unchanged for a ".9.png" image of 2 pixels or less in
            // either dimension, which leaves image null. The caller's align is kept unless the
            // nine-patch branch replaces it.
            var info = new UniBinaryPictureInfo { image = null, sx = 0, sy = 0, ex = 0, ey = 0, align = align };
            // The suffix test ignores case and needs more than 6 characters, so a name that is
            // exactly ".9.png" goes to the ordinary branch.
            if (fileName.Length > 6 && fileName.Substring(fileName.Length - 6, 6).ToLower() == ".9.png")
            {
                using (var bmp = new System.Drawing.Bitmap(fileName))
                {
                    if (bmp.Width > 2 && bmp.Height > 2)
                    {
                        // 角丸情報を算出（左）
                        int x1 = 1;
                        // Scans the top row rightward from x = 1 until it meets a non-transparent
                        // pixel. For a 10-pixel-wide image whose top row is opaque only at x = 3
                        // to 6, x1 stops at 3, so sx = 2.
                        while ((x1 < bmp.Width) && (bmp.GetPixel(x1, 0).A == 0))
                        {
                            x1++;
                        }
                        // 角丸情報を算出（右）
                        int x2 = 1;
                        // Scans the top row leftward from x = Width - 2. In the same 10-pixel
                        // example it checks x = 8, then 7, then stops at the opaque 6 with x2 = 3,
                        // so ex = 2. In the 8-pixel cropped image the marked span 2..5 then lies 2
                        // pixels from each edge.
                        while ((x2 < bmp.Width) && (bmp.GetPixel(bmp.Width - x2 - 1, 0).A == 0))
                        {
                            x2++;
                        }
                        // 角丸情報を算出（上）
                        int y1 = 1;
                        // Works the same way on the left column to find the top and bottom
                        // margins. If a row or column has no opaque pixel, its counter runs to the
                        // full size, giving a margin of Width - 1 or Height - 1.
                        while ((y1 < bmp.Height) && (bmp.GetPixel(0, y1).A == 0))
                        {
                            y1++;
                        }
                        // 角丸情報を算出（下）
                        int y2 = 1;
                        while ((y2 < bmp.Height) && (bmp.GetPixel(0, bmp.Height - y2 - 1).A == 0))
                        {
                            y2++;
                        }
                        using (var ms = new MemoryStream())
                        using (var cropped = bmp.Clone(new System.Drawing.Rectangle(1, 1, bmp.Width - 2, bmp.Height - 2), bmp.PixelFormat))
                        {
                            cropped.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            info.image = ms.ToArray();
                            info.sx = x1 - 1;
                            info.sy = y1 - 1;
                            info.ex = x2 - 1;
                            info.ey = y2 - 1;
                            // Nine-patch images always get align 0x88, whatever value the caller
                            // passed.
                            info.align = 0x88;
                        }
                    }
                }
            }
            else
            {
                // Ordinary files go through FileToBytes, so their margins stay 0 and image can be
                // raw PDF or media bytes instead of PNG.
                info.image = fileName.FileToBytes();
            }

            return info;
        }

        /// <summary>
        /// Returns null if the file does not exist or has no size. A nine-patch image loses its
        /// one-pixel frame. The result is a clone because the loaded bitmap is disposed when the
        /// using block ends, so the caller owns the returned bitmap and must dispose it.
        /// </summary>
        public static System.Drawing.Bitmap ToBitmap(this string fileName)
        {
            var bitmap = (System.Drawing.Bitmap)null;
            if (File.Exists(fileName))
            {
                using (var bmp = new System.Drawing.Bitmap(fileName))
                {
                    if (fileName.Length > 6 && fileName.Substring(fileName.Length - 6, 6).ToLower() == ".9.png")
                    {
                        if (bmp != null && bmp.Width > 2 && bmp.Height > 2)
                        {
                            bitmap = bmp.Clone(new System.Drawing.Rectangle(1, 1, bmp.Width - 2, bmp.Height - 2), bmp.PixelFormat);
                        }
                    }
                    else
                    {
                        if (bmp != null && bmp.Width > 0 && bmp.Height > 0)
                        {
                            bitmap = (System.Drawing.Bitmap)bmp.Clone();
                        }

                    }
                }
            }
            return bitmap;
        }
        public static byte[] ToImageByteArray(this System.Drawing.Bitmap bmp, int width, int height, int quality, System.Drawing.Imaging.ImageFormat format)
        {
            var bytes = (byte[])null;
            if (bmp != null && bmp.Width > 0 && bmp.Height > 0)
            {
                var saveBmp = bmp;
                // Resizes only when at least one target dimension is positive. If one of them is 0
                // it is derived from the source aspect ratio and truncated: a 400x300 source with
                // width 200 and height 0 gives height 200 / 400 * 300 = 150. When both are given
                // the image is stretched to exactly that size.
                if (width > 0 || height > 0)
                {
                    if (width == 0)
                    {
                        width = (int)((double)height / bmp.Height * bmp.Width);
                    }
                    else if (height == 0)
                    {
                        height = (int)((double)width / bmp.Width * bmp.Height);
                    }
                    saveBmp = new System.Drawing.Bitmap(width, height);
                    // Draws the source into a new bitmap of the target size using bicubic
                    // interpolation. The Graphics object is disposed before the bitmap is encoded.
                    var g = System.Drawing.Graphics.FromImage(saveBmp);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(bmp, 0, 0, width, height);
                    g.Dispose();
                }

                using (var ms = new MemoryStream())
                {
                    // Encodes in the caller's format. A null bitmap or one with no size returns
                    // null without encoding anything.
                    saveBmp.Save(ms, format);
                    bytes = ms.ToArray();
                }
                // A scaled copy made here is released; the caller's bitmap is left to the caller.
                if (saveBmp != bmp)
                {
                    saveBmp.Dispose();
                }
            }
            return bytes;
        }
        /// <summary>
        /// Result of GetPictureInfo. sx, sy, ex and ey are the left, top, right and bottom margins,
        /// in pixels of the cropped image. image holds the encoded bytes, or null when a nine-patch
        /// file was too small. align is either the caller's value or 0x88.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UniBinaryPictureInfo
        {
            public byte[] image;
            public int sx;
            public int sy;
            public int ex;
            public int ey;
            public byte align;
        }
        #endregion

        #endregion

        #region 色のキャスト

        public const int UV_VERSION = 2;
        /// <summary>色をDorrafen用のAARRGGBB形式の32ビット整数値に変換</summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static int ToArgb(this Color color)
        {
            // When alpha is 128 or more the top bit is set, so the int is negative. For example,
            // opaque white packs to 0xFFFFFFFF, which is -1.
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | (color.B);
        }
        /// <summary>Dorrafen用のAARRGGBB形式の32ビット整数値を色に変換</summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Color ToColor(this uint value)
        {
            // Each byte is masked out and shifted down. For example, 0x80FF0000 becomes A = 0x80,
            // R = 0xFF, G = 0 and B = 0.
            var a = (byte)((value & 0xff000000) >> 24);
            var r = (byte)((value & 0x00ff0000) >> 16);
            var g = (byte)((value & 0x0000ff00) >> 8);
            var b = (byte)(value & 0x000000ff);
            return Color.FromArgb(a, r, g, b);
        }
        /// <summary>Dorrafen用のAARRGGBB形式の32ビット整数値を色に変換</summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Color ToColor(this int value)
        {
            // The uint cast keeps the same bits, so negative values from ToArgb, such as -1,
            // round-trip back to the same color.
            return ((uint)value).ToColor();
        }
        #endregion

        /// <summary>文字列から安全にデータ型に変換する（byte）</summary>
        /// <param name="s"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static byte ToByteOrDefault(this string s, byte defaultValue = default(byte))
        {
            // TryParse uses the current culture. Null, empty, malformed or out-of-range input all
            // return defaultValue; for example, "300".ToByteOrDefault() returns 0.
            if (byte.TryParse(s, out byte result))
            {
                return result;
            }
            else
            {
                return defaultValue;
            }
        }
        /// <summary>文字列から安全にデータ型に変換する（int）</summary>
        /// <param name="s"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int ToIntOrDefault(this string s, int defaultValue = default(int))
        {
            if (int.TryParse(s, out int result))
            {
                return result;
            }
            else
            {
                return defaultValue;
            }
        }
        /// <summary>文字列から安全にデータ型に変換する（short）</summary>
        /// <param name="s"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static short ToShortOrDefault(this string s, short defaultValue = default(short))
        {
            if (short.TryParse(s, out short result))
            {
                return result;
            }
            else
            {
                return defaultValue;
            }
        }
        /// <summary>文字列から安全にデータ型に変換する（long）</summary>
        /// <param name="s"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static long ToLongOrDefault(this string s, long defaultValue = default(long))
        {
            if (long.TryParse(s, out long result))
            {
                return result;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The epoch is marked as UTC, so ToDateTime returns DateTime values whose Kind is Utc.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>UNIXエポックから経過した秒数をDateTime型に変換する</summary>
        /// <param name="unixTime"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(this long unixTime)
        {
            return UnixEpoch.AddSeconds(unixTime);
        }
        /// <summary>DateTimeをUNIXエポックから経過した秒数に変換する</summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long ToUnixTime(this DateTime dateTime)
        {
            // DateTime subtraction ignores Kind, so a local time is counted as if it were UTC. The
            // caller must pass UTC to get true Unix seconds. Fractional seconds are cut off toward
            // zero.
            return (long)(dateTime - UnixEpoch).TotalSeconds;
        }

        /// <summary>列挙型の説明を取得</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerationValue"></param>
        /// <returns></returns>
        public static string GetDescription<T>(this T enumerationValue)
        {
            // Non-enum values return null. A null value (a reference type or an empty nullable)
            // also returns null.
            if (enumerationValue == null)
            {
                return null;
            }
            var type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                return null;
            }
            //Tries to find a DescriptionAttribute for a potential friendly name
            //for the enum
            var members = type.GetMember(enumerationValue.ToString());
            if (members != null && members.Length > 0)
            {
                var attributes = members[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                if ((attributes != null) && (attributes.Length > 0))
                {
                    //Pull out the description value
                    return ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description;
                }
            }
            //If we have no description attribute, just return the ToString of the enum
            return enumerationValue.ToString();
        }
        /// <summary>コントロールタイプの説明を返す</summary>
        /// <param name="controlType"></param>
        /// <returns></returns>
        public static string GetDescription(this CONTROL_TYPE controlType)
        {
            // For a CONTROL_TYPE argument, C# picks this non-generic overload over the generic
            // one. So these fixed Japanese labels apply instead of any DescriptionAttribute, and
            // values not listed here return null.
            switch (controlType)
            {
                case CONTROL_TYPE.BUTTON: return "ボタン";
                case CONTROL_TYPE.CALENDAR_DAY: return "カレンダー（日）";
                case CONTROL_TYPE.CALENDAR_MONTH: return "カレンダー（月）";
                case CONTROL_TYPE.CALENDAR_RESERVE: return "日付予約";
                case CONTROL_TYPE.CALENDAR_WEEK: return "カレンダー（週）";
                case CONTROL_TYPE.CALENDAR_WEEK2: return "カレンダー（週:日毎）";
                case CONTROL_TYPE.CHECK : return "チェック";
                case CONTROL_TYPE.COMBO : return "コンボ";
                case CONTROL_TYPE.DRAWVIEW: return "手書きビュー";
                case CONTROL_TYPE.GRID: return "表";
                case CONTROL_TYPE.LABEL : return "ラベル";
                case CONTROL_TYPE.RADIO : return "ラジオ";
                case CONTROL_TYPE.SLIDER: return "スライダー";
                case CONTROL_TYPE.SUBFORM: return "サブフォーム";
                case CONTROL_TYPE.TEXT : return "テキスト";
                case CONTROL_TYPE.WEBVIEW: return "ウェブビュー";
            }
            return null;
        }

        /// <summary>TをXMLでデシリアライズするルーチンの最終手段</summary>
        /// <param name="serializer"></param>
        /// <param name="sr"></param>
        /// <returns></returns>
        public static object DeserializeEx(this XmlSerializer serializer, StreamReader sr)
        {
            object result = null;

            // xmlDocを使って、XmlNodeReaderを作成する（ココ重要）
            var xmlDoc = new XmlDocument() { PreserveWhitespace = true, XmlResolver = null };
            xmlDoc.Load(sr);
            // The serializer reads from the root element node of the in-memory document rather
            // than from the raw stream.
            using (var nodeReader = new XmlNodeReader(xmlDoc.DocumentElement))
            {
                result = serializer.Deserialize(nodeReader);
            }

            return result;
        }

        /// <summary>真偽値を可視性列挙型に変換</summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Visibility ToVisibility(this bool value, Visibility falseVisibility = Visibility.Collapsed)
        {
            // true always gives Visible. false gives Collapsed unless the caller passes another
            // value, for example Hidden.
            return value ? Visibility.Visible : falseVisibility;
        }
    }
}
