/*
 * Builds a fixed array of seven strings, checks once whether a type can be resolved by name, and
 * translates labels between two naming schemes. Every string comes from CallerCheck.anw at run
 * time.
 */
using System;
using valtara.Business.MyBook.Model;

internal static class KeyTable
{
    public static string[] Keys = new string[]
    {
        CallerCheck.anw(1061117807),
        CallerCheck.anw(1061118890),
        CallerCheck.anw(1061117811),
        CallerCheck.anw(1061118942),
        CallerCheck.anw(1061117817),
        CallerCheck.anw(1061118916),
        CallerCheck.anw(1061118922)
    };
}

internal static class TypeDetector
{
    private static readonly bool isAvailable;

    /// <summary>
    /// Runs once, before first use, so IsTypeAvailable only returns the cached flag.
    /// </summary>
    static TypeDetector()
    {
        try
        {
            // Type.GetType returns null for an unknown type; any exception is also recorded as
            // unavailable.
            isAvailable = Type.GetType(CallerCheck.anw(1061129025)) != null;
        }
        catch
        {
            isAvailable = false;
        }
    }

    public static bool IsTypeAvailable() => isAvailable;
}

public static class LabelMapper
{
    public static string MapToCanonical(string label)
    {
        // A null or unmatched label falls through to the same result as this first match.
        if (label == CallerCheck.anw(1061143204))
            return CallerCheck.anw(1061141504);
        if (label == CallerCheck.anw(1061143208))
            return CallerCheck.anw(1061135369);
        if (label == CallerCheck.anw(1061143256))
            return CallerCheck.anw(1061135393);
        return CallerCheck.anw(1061141504);
    }

    /// <summary>
    /// Uses the same three number pairs as MapToCanonical with input and output swapped, and an
    /// unmatched label again gets the first branch's result.
    /// </summary>
    public static string MapToLegacy(string label)
    {
        if (label == CallerCheck.anw(1061141504))
            return CallerCheck.anw(1061143204);
        if (label == CallerCheck.anw(1061135369))
            return CallerCheck.anw(1061143208);
        if (label == CallerCheck.anw(1061135393))
            return CallerCheck.anw(1061143256);
        return CallerCheck.anw(1061143204);
    }
}
