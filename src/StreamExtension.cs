using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

/// <summary>
/// Stream extensions, specialized support for compressing or decompressing a stream.
/// </summary>
public static class StreamExtension
{
    // Same as a .Net Framework 4 enhancement
    public static void CopyTo(this Stream source, Stream destination)
    {
        // Each call has its own buffer, so copies may run at once on different threads.
        var buffer = new byte[16 * 1024];
        var count = 0;
        while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
        {
            destination.Write(buffer, 0, count);
        }
    }

    // Compression/Decompression
    public static byte[] Compress(this Stream source)
    {
        var stream = new MemoryStream();
        try
        {
            // Disposing the BZip2 stream flushes the final block, so the array must be taken only
            // after this using block ends.
            using (var compressed = new BZip2OutputStream(stream))
            {
                source.CopyTo(compressed);
            }
        }
        catch
        {
            // A failure inside the copy reaches the caller instead of a short result.
            throw;
        }

        return stream.ToArray();
    }

    public static byte[] Uncompress(this Stream source)
    {
        var stream = new MemoryStream();
        try
        {
            using (var uncompressed = new BZip2InputStream(source))
            {
                uncompressed.CopyTo(stream);
            }
        }
        catch
        {
            // A corrupt or truncated input throws instead of yielding the bytes decoded so far.
            throw;
        }

        return stream.ToArray();
    }
}
