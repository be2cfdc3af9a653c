using System.Collections.Generic;
using System.Linq;
using System;

namespace SyvaRel
{
    /// <summary>
    /// Lookup helpers keyed on UniId; every index variant returns -1 rather than throwing when the
    /// sequence is null or nothing matches.
    /// </summary>
    public static class UniObjectExtension
    {

        /// <summary>
        /// UniObjectType のIDと等しい UniObject を探し、 なければ null を返す。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="seq"></param>
        /// <param name="uniId"></param>
        /// <returns></returns>
        public static T FindObject<T>(this IEnumerable<T> seq, long? uniId) where T : IUniObject
        {
            // Compares long? to long? (or lifted), so a null uniId matches only objects whose
            // UniId is null. Returns default(T) on no match, which is null only for reference
            // types.
            return seq.FirstOrDefault(obj => obj.UniId == uniId);
        }

        /// <summary>
        /// UniObjectType のIDと等しい FileSavedObject を探し、 なければ null を返す。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="seq"></param>
        /// <param name="uniId"></param>
        /// <returns></returns>
        public static FileSavedObject<T> FindFileObject<T>(this IEnumerable<FileSavedObject<T>> seq, long? uniId) where T : IUniObject
        {
            // Entries whose Value is null compare as null, so passing a null uniId returns the
            // first such entry rather than skipping it.
            return seq.FirstOrDefault(obj => obj.Value?.UniId == uniId);
        }

        /// <summary>
        /// UniObjectType のIDと等しい UniObject を探し、 なければ -1 を返す。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="seq"></param>
        /// <param name="uniId"></param>
        /// <returns></returns>
        public static int FindIndex<T>(this IEnumerable<T> seq, long? uniId) where T : class, IUniObject
        {
            // A null sequence yields -1 instead of throwing. Pairing each element with its
            // position lets FirstOrDefault return null on no match, which ?? turns into -1; a null
            // element is skipped unless uniId is null.
            return seq?.Select((obj, i) => new Tuple<int, T>(i, obj)).FirstOrDefault(obj => obj.Item2?.UniId == uniId)?.Item1 ?? -1;
        }

        /// <summary>
        /// UniObjectType のIDと等しい FileSavedObject を探し、 なければ -1 を返す。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="seq"></param>
        /// <param name="uniId"></param>
        /// <returns></returns>
        public static int FindFileIndex<T>(this IEnumerable<FileSavedObject<T>> seq, long? uniId) where T : class, IUniObject
        {
            // Only the entry's Value is null-checked; a null FileSavedObject entry itself throws
            // when .Value is read.
            return seq?.Select((obj, i) => new Tuple<int, T>(i, obj.Value)).FirstOrDefault(obj => obj.Item2?.UniId == uniId)?.Item1 ?? -1;
        }

        /// <summary>
        /// UniObjectType のIDと等しい UniObject を探し、 なければ -1 を返す。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="seq"></param>
        /// <param name="uniId"></param>
        /// <returns></returns>
        public static int FindIndex<T>(this List<T> seq, long? uniId) where T : IUniObject
        {
            // Overload for List<T> that uses List.FindIndex directly; it is chosen over the
            // IEnumerable overload for List arguments and does not null-check elements.
            return seq?.FindIndex(obj => obj.UniId == uniId) ?? -1;
        }

        /// <summary>
        /// UniObjectType のIDと等しい FileSavedObject を探し、 なければ -1 を返す。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="seq"></param>
        /// <param name="uniId"></param>
        /// <returns></returns>
        public static int FindFileIndex<T>(this List<FileSavedObject<T>> seq, long? uniId) where T : IUniObject
        {
            return seq?.FindIndex(obj => obj.Value?.UniId == uniId) ?? -1;
        }

        /// <summary>
        /// 述語に合致する要素を検索する。
        /// 見つかった要素のインデックスを、見つからなかった場合は -1 を返す。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="seq"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static int FindIndex<T>(this IEnumerable<T> seq, Predicate<T> predicate)
        {
            // The predicate is not null-checked and throws if null. Wrapping in a Tuple keeps
            // index 0 distinguishable from "not found", since FirstOrDefault on an int index would
            // also return 0.
            return seq?.Select((obj, i) => new Tuple<int, T>(i, obj))
                   .FirstOrDefault(tpl => predicate(tpl.Item2))?.Item1
                   ?? -1;
        }
    }
}
