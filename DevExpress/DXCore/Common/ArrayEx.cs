using System;

namespace DevExpress.DXCore.Common
{
    /// <summary>
    /// Array helpers used by the assembly reader.
    /// </summary>
    internal static class ArrayEx
    {
        /// <summary>
        /// Returns a new array holding <paramref name="length"/> elements of <paramref name="array"/> from <paramref name="start"/>.
        /// </summary>
        internal static T[] Copy<T>(T[] array, Int32 start, Int32 length)
        {
            T[] result = new T[length];
            Array.Copy(array, start, result, 0, length);
            return result;
        }

        /// <summary>
        /// Returns a copy of <paramref name="array"/> without the trailing elements that match <paramref name="predicate"/>.
        /// </summary>
        internal static T[] TrimEnd<T>(T[] array, Predicate<T> predicate)
        {
            Int32 length = array.Length;
            while (length > 0 && predicate(array[length - 1]))
                length--;
            return Copy(array, 0, length);
        }
    }
}
