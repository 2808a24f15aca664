/*
 * Returns the first element of an array or a list, or default(T) when the collection is empty; a
 * null collection throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class CollectionHelpers {

    internal static T FirstOrDefaultFromArray<T>(T[] items) {
        if (items == null) {
            throw new ArgumentNullException();
        }
        if (items.Length != 0) {
            return items[0];
        }
        // For reference types default is null, so an empty input and a null first element give the
        // same result.
        return default(T);
    }

    internal static T FirstOrDefaultFromList<T>(List<T> items) {
        if (items == null) {
            throw new ArgumentNullException();
        }
        if (items.Count > 0) {
            return items[0];
        }
        return default(T);
    }
}
