using System;
using System.IO;

/// <summary>
/// Reads the binary stream of a record field, from its start, in order.
/// </summary>
public sealed class HandleStream : Stream
{
    private PropertyStore record;
    private int field;
    private long position;

    public HandleStream(PropertyStore record, int field)
    {
        this.record = record;
        this.field = field;
    }

    public override bool CanRead
    {
        get { return true; }
    }

    public override bool CanSeek
    {
        get { return false; }
    }

    public override bool CanWrite
    {
        get { return false; }
    }

    /// <summary>
    /// The size of the field's stream in bytes.
    /// </summary>
    public override long Length
    {
        get { return record.GetLength(field); }
    }

    /// <summary>
    /// The number of bytes read so far; it cannot be set, the stream only reads forward.
    /// </summary>
    public override long Position
    {
        get { return position; }
        set { throw new NotSupportedException(); }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (buffer == null) throw new ArgumentNullException("buffer");
        byte[] target = offset == 0 ? buffer : new byte[count];
        uint size = checked((uint) count);
        uint result = NativeMethods.OuReadStream((int) record.handle, (uint) field, target, ref size);
        if (result != 0) throw ComExceptionFactory.GetError(result);
        if (target != buffer) Array.Copy(target, 0, buffer, offset, (int) size);
        position += size;
        return (int) size;
    }

    /// <summary>
    /// Nothing to flush: the stream is read-only.
    /// </summary>
    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        throw new NotSupportedException();
    }
}
