/*
 * Holds each game image as its own byte array, decoded at class load from one of four shared
 * Base64 PNG strings. Convert.FromBase64String returns a new array on each call, so fields with
 * equal bytes are still distinct objects. The host's Dictionary keyed by byte[] compares by
 * reference, and the texture's png field keeps the very array passed to LoadImage; together they
 * tell which field an object shows.
 */
using System;
// The game's images as PNG bytes. The art is missing: each is a blank (white) placeholder of the size the layout needs.
public static class Res
{
    private const string png12x18 = "iVBORw0KGgoAAAANSUhEUgAAAAwAAAASAQAAAABH0gKhAAAADklEQVR42mP4/5+BdAQAyJcj3UxPOiYAAAAASUVORK5CYII=";
    private const string png32x32 = "iVBORw0KGgoAAAANSUhEUgAAACAAAAAgAQAAAABbAUdZAAAAD0lEQVR42mP4DwQMg5cAANrpf4Em8vpjAAAAAElFTkSuQmCC";
    private const string png48x32 = "iVBORw0KGgoAAAANSUhEUgAAADAAAAAgAQAAAAB8r8axAAAAD0lEQVR42mP4DwYMw5UCALG9v0EGwbsBAAAAAElFTkSuQmCC";
    private const string png16x64 = "iVBORw0KGgoAAAANSUhEUgAAABAAAABAAQAAAAA7Bso7AAAADklEQVR42mP4/59hKCMA04F/gdojqdEAAAAASUVORK5CYII=";
    // digits and point
    public static readonly byte[] c0 = Convert.FromBase64String(png12x18);
    /// <summary>
    /// A separate decode of the same string rather than a shared reference, so c1 and c0 stay apart
    /// as dictionary keys.
    /// </summary>
    public static readonly byte[] c1 = Convert.FromBase64String(png12x18);
    public static readonly byte[] c2 = Convert.FromBase64String(png12x18);
    public static readonly byte[] c3 = Convert.FromBase64String(png12x18);
    public static readonly byte[] c4 = Convert.FromBase64String(png12x18);
    public static readonly byte[] c5 = Convert.FromBase64String(png12x18);
    public static readonly byte[] c6 = Convert.FromBase64String(png12x18);
    public static readonly byte[] c7 = Convert.FromBase64String(png12x18);
    public static readonly byte[] c8 = Convert.FromBase64String(png12x18);
    public static readonly byte[] c9 = Convert.FromBase64String(png12x18);
    public static readonly byte[] point = Convert.FromBase64String(png12x18);
    // buttons
    public static readonly byte[] backspace = Convert.FromBase64String(png32x32);
    public static readonly byte[] question = Convert.FromBase64String(png32x32);
    public static readonly byte[] refr = Convert.FromBase64String(png32x32);
    // figures: 16 px a cell
    public static readonly byte[] f1 = Convert.FromBase64String(png48x32);
    /// <summary>
    /// Like c1, a fresh array, so f1, f2 and f3 are told apart despite equal bytes.
    /// </summary>
    public static readonly byte[] f2 = Convert.FromBase64String(png48x32);
    public static readonly byte[] f3 = Convert.FromBase64String(png48x32);
    public static readonly byte[] f4 = Convert.FromBase64String(png16x64);
}
