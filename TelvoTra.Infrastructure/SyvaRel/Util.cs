/*
 * Static helpers: null-aware sequence comparison, SHA-256 hashing, random 64-bit IDs kept unique
 * within the process, absolute and relative path conversion through Uri, numbered file naming,
 * saved/dirty checks over RollbackableModel sequences, point rotation and bounding boxes, a shell
 * lookup of a file's associated program, and byte-to-image conversion. The only shared state is
 * the ID registry and the locked Random that GenerateUniId uses together. The other methods keep
 * no state between calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    /// <summary>
    /// Dorrafenに依存しない汎用クラス群
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Every ID GenerateUniId has returned in this process; entries are only added, never
        /// removed here, and the bool values carry no meaning beyond presence.
        /// </summary>
        private static ConcurrentDictionary<long, bool> UniIdBag = new ConcurrentDictionary<long, bool>();
        /// <summary>
        /// Random is not thread-safe, so this shared instance is used under a lock on itself.
        /// </summary>
        private static readonly Random cRandom = new Random();

        /// <summary>
        /// Win32 shell call that writes the program associated with a file into the buffer; return
        /// values of 32 or less signal failure.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern int FindExecutable(string lpFile, string lpDirectory, StringBuilder lpResult);


        /// <summary>
        /// コレクションが等しいか判定しますが null チェックをするよう拡張しています
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static bool SequenceEqualEx<TSource>(IEnumerable<TSource> first, IEnumerable<TSource> second)
        {
            // Catches both arguments being null, which returns true; if only one is null the next
            // line returns false instead of throwing.
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            return first != null && second != null && first.SequenceEqual(second);
        }

        /// <summary>
        /// Encode SHA256
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static byte[] EncodeSHA256(string source)
        {
            // Encoding.UTF8.GetBytes throws on a null string, so the null return of the byte
            // overload is reached only by passing a null array directly.
            return EncodeSHA256(Encoding.UTF8.GetBytes(source));
        }

        /// <summary>
        /// Encode SHA256
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static byte[] EncodeSHA256(byte[] source)
        {
            if (source == null)
            {
                return null;
            }

            // The result is always 32 bytes for non-null input, including an empty array.
            using (var sha256 = new SHA256CryptoServiceProvider())
            {
                return sha256.ComputeHash(source);
            }
        }

        /// <summary>
        /// Generate the Id as universal-unique-identifier.
        /// </summary>
        /// <returns></returns>
        public static long GenerateUniId()
        {
            var bytes = new byte[8];
            long id;
            do
            {
                lock (cRandom)
                {
                    cRandom.NextBytes(bytes);
                }
                // Folds the 8 bytes big-endian: bytes 00 00 00 00 00 00 01 02 give 1*256+2 = 258.
                // The top byte overflows into the sign under the default unchecked arithmetic, so
                // IDs can be negative.
                id = bytes.Select(b => (long)(b)).Aggregate((left, right) => left * 256 + right);
            } while (!UniIdBag.TryAdd(id, true));
            return id;
        }

        /// <summary>
        /// 相対パスのファイル名を絶対パスで取得
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="relativePath"></param>
        /// <returns></returns>
        public static string GetFullPath(string basePath, string relativePath)
        {
            // %はuriスキームがescapeしていなくても%25に変える
            string Escape(string path)
            {
                // Doubling % before building the Uri keeps a name such as "a%41.png" from being
                // read as an escape for "A"; the last line turns %25 back into %.
                return path.Replace("%", "%25");
            }

            basePath = Escape(basePath);
            relativePath = Escape(relativePath);

            var baseUri = new Uri(basePath);
            // The relative part replaces the base's last segment unless the base ends in a
            // separator: base "C:\p\proj.xml" with "img\a.png" gives "C:\p\img\a.png", and base
            // "C:\p" gives "C:\img\a.png". A base that is not absolute throws UriFormatException.
            var fullUri = new Uri(baseUri, relativePath);
            return fullUri.LocalPath.Replace("%25", "%");
        }

        /// <summary>
        /// ファイルパスを相対パスで取得
        /// </summary>
        /// <param name="basePath">この相対パスで出力する</param>
        /// <param name="fullPath">フルパス</param>
        /// <returns></returns>
        public static string GetRelativePath(string basePath, string fullPath)
        {
            // %はuriスキームがescapeしていなくても%25に変える
            string Escape(string path)
            {
                return path.Replace("%", "%25");
            }

            basePath = Escape(basePath);
            fullPath = Escape(fullPath);

            var currentUri = new Uri(basePath);
            var fileUri = new Uri(fullPath);

            // Result uses forward slashes, e.g. base "C:\a\b\" and full "C:\a\c\d.txt" give
            // "../c/d.txt". When the paths share no root, such as different drives, the URI comes
            // back absolute rather than relative.
            return Uri.UnescapeDataString(currentUri.MakeRelativeUri(fileUri).ToString()).Replace("%25", "%");
        }

        public static string GetUniqueFileName(string @base, string body, string @extension)
        {
            string newName;
            int i = 1;
            while (true)
            {
                // Numbering starts at 1 and the bare body is never returned: with "Form1.xml"
                // present, body "Form" and extension ".xml" give "Form2.xml". The extension must
                // include its dot.
                newName = $"{body}{i}{@extension}";
                // Only file existence is checked at this moment; a directory of the same name does
                // not count as taken.
                if (!File.Exists(@base + "\\" + newName))
                {
                    break;
                }

                ++i;
            }

            return newName;
        }

        internal static void MarkSaved<T>(this IEnumerable<T> seq) where T : RollbackableModel
        {
            // Calls MarkSaved on each element in turn.
            foreach (T item in seq)
            {
                item.MarkSaved();
            }
        }
        internal static void MarkFileSaved<T>(this IEnumerable<FileSavedObject<T>> seq) where T : RollbackableModel
        {
            foreach (FileSavedObject<T> item in seq)
            {
                item.Value.MarkSaved();
            }
        }

        public static bool CheckDirty<T>(this IEnumerable<T> seq) where T : RollbackableModel
        {
            // Any stops at the first dirty element, and an empty sequence is never dirty.
            return seq.Any(item => item.CheckDirty());
        }
        public static bool CheckFileDirty<T>(this IEnumerable<FileSavedObject<T>> seq) where T : RollbackableModel
        {
            return seq.Any(item => item.Value.CheckDirty());
        }

        public static (double x, double y) Rotate(double origX, double origY, double angle, double centerX, double centerY)
        {
            // 結果格納用
            double xa1;
            double ya1;

            //一時的に中心位置を0にし、計算を簡単にする
            var posX = origX - centerX;
            var posY = origY - centerY;

            // 傾けた座標を求める
            angle = angle * Math.PI / 180;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            // Standard 2D rotation about the origin: (1,0) by 90 gives roughly (0,1), with a tiny
            // rounding residue in x. On a y-down screen a positive angle turns clockwise.
            xa1 = cos * posX - sin * posY;
            ya1 = sin * posX + cos * posY;
            
            var resultX = xa1 + centerX;
            var resultY = ya1 + centerY;
            return (resultX, resultY);
        }

        public static Point Rotate(Point orig, double angle, Point center)
        {
            var (x, y) = Rotate(orig.X, orig.Y, angle, center.X, center.Y);
            return new Point(x, y);
        }


        public static Point Center(this Rect rect)
        {
            // Midpoint of the rectangle, e.g. left 10, top 20, 100 by 40 gives (60, 40).
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }


        public static Rect GetBoundingBox(this IEnumerable<FormInfo.ControlLayout> layouts, bool angleEnabled = false)
        {
            // Materialised once so each layout's box is computed a single time rather than once
            // for each of the four Min and Max passes.
            var points = layouts.Select(c => c.BoundingBox(angleEnabled)).ToList();
            // Min throws InvalidOperationException on an empty sequence, so callers must pass at
            // least one layout.
            double left = points.Min(b => b.x1);
            double top = points.Min(b => b.y1);
            double right = points.Max(b => b.x2);
            double bottom = points.Max(b => b.y2);
            return new Rect(left, top, right - left, bottom - top);
        }


        public static string FindExecutableFile(string fileName)
        {
            var directory = new StringBuilder(255);
            // On any failure code the caller receives an empty string rather than an exception.
            if (FindExecutable(fileName, null, directory) <= 32)
            {
                return string.Empty;
            }
            return directory.ToString();
        }

        public static BitmapImage ByteArrayToBitmapImage(byte[] b)
        {
            var img = new BitmapImage();
            using (var stream = new MemoryStream(b))
            {
                img.BeginInit();
                // OnLoad decodes the whole image during EndInit, which is what lets the stream be
                // disposed right after; invalid image bytes make EndInit throw.
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.StreamSource = stream;
                img.EndInit();
                // Freezing makes the image read-only and usable from threads other than the one
                // that created it.
                img.Freeze();
            }
            return img;
        }
    }
}
