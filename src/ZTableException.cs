/*
 * Builds an IOException subtype whose message comes from string.Format applied to a template and
 * its arguments.
 */
using System.IO;

public sealed class ZTableException : IOException
{
internal ZTableException(string message)
    : base(message)
    {
    }

internal static ZTableException ErrorReader(string fort, params object[] args)
    {
    string message = string.Format(fort, args);
    return new ZTableException(message);
    }
}
