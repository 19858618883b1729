/*
 * Holds seven numeric state codes, one through seven, and the status strings shown for a
 * conversion, as static readonly fields.
 */
using System;

internal class StatusMessages
{
    /// <summary>
    /// These are static readonly rather than const, so other code reads their values at run time
    /// instead of having them copied in when compiled.
    /// </summary>
    internal static readonly int StateCode1 = 1;

    internal static readonly int StateCode2 = 2;

    internal static readonly int StateCode3 = 3;

    internal static readonly int StateCode4 = 4;

    internal static readonly int StateCode5 = 5;

    internal static readonly int StateCode6 = 6;

    internal static readonly int StateCode7 = 7;

    internal static readonly string WaitingMessage = "waiting process";

    internal static readonly string ConvertedPageRange = "Converted Page Range";

    internal static readonly string LockedMessage = "Encrypted Or Locked by User Password";

    internal static readonly string UnlockedStatus = "Unlocked";

    internal static readonly string TotalPages = "Total Page";
}
