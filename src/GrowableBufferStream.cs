using System;
using System.IO;

/// <summary>
/// An in-memory byte stream backed by a single byte array.
/// It either wraps an existing array (optionally a slice of it) or allocates
/// its own buffer, which grows on demand when the stream is expandable.
/// </summary>
sealed class GrowableBufferStream : ByteStreamBase, IDisposable
{
    private byte[] _buffer;
    /// <summary>
    /// _origin, _position, _length and _capacity are absolute buffer indexes; public Length and
    /// Position subtract _origin.
    /// </summary>
    private int _origin;
    private int _position;
    private int _length;
    private int _capacity;

    private bool _expandable;
    private bool _canWrite;
    private bool _isOpen;

    private bool _isDisposed;



    #region Constructors

    /// <summary>
    /// Creates an empty, expandable stream.
    /// </summary>
    public GrowableBufferStream()
        : this(0)
    {
    }


    /// <summary>
    /// Creates an empty, expandable stream with the given initial capacity.
    /// </summary>
    /// <param name="requestedSize">The initial capacity</param>
    /// <exception cref="ArgumentOutOfRangeException">Requested size is negative</exception>
    public GrowableBufferStream(int requestedSize)
    {
        if (requestedSize < 0)
            throw new ArgumentOutOfRangeException();

        this._buffer = new byte[requestedSize];
        this._capacity = requestedSize;
        this._expandable = true;
        this._canWrite = true;
        this._origin = 0;
        this._isOpen = true;
    }

    /// <summary>
    /// Creates a writable, non-expandable stream over an existing byte buffer.
    /// </summary>
    /// <param name="buffer">The byte buffer to use as content.</param>
    /// <exception cref="ArgumentNullException">Buffer is null</exception>
    public GrowableBufferStream(byte[] buffer)
        : this(buffer, true)
    {
    }


    /// <summary>
    /// Creates a non-expandable stream over an existing byte buffer.
    /// </summary>
    /// <param name="buffer">The byte buffer to use as content.</param>
    /// <param name="writable">Indicates whether the stream can be written</param>
    /// <exception cref="ArgumentNullException">Buffer is null</exception>
    public GrowableBufferStream(byte[] buffer, bool writable)
    {
        if (buffer == null)
            throw new ArgumentNullException();

        this._buffer = buffer;
        // The whole array is content; _expandable stays false, so writes cannot grow past
        // buffer.Length.
        this._length = this._capacity = buffer.Length;
        this._canWrite = writable;
        this._origin = 0;
        this._isOpen = true;
    }


    /// <summary>
    /// Creates a writable, non-expandable stream over a region of an existing byte buffer.
    /// </summary>
    /// <param name="buffer">The byte buffer to use</param>
    /// <param name="offset">The offset to start at</param>
    /// <param name="count">The number of bytes in the region</param>
    /// <exception cref="ArgumentNullException">Buffer is null</exception>
    /// <exception cref="ArgumentOutOfRangeException">Offset or count are negative</exception>
    /// <exception cref="ArgumentException">Offset subtracted from the buffer length is less than count</exception>
    public GrowableBufferStream(byte[] buffer, int offset, int count)
        : this(buffer, offset, count, true)
    {
    }


    /// <summary>
    /// Creates a non-expandable stream over a region of an existing byte buffer.
    /// </summary>
    /// <param name="buffer">The byte buffer to use</param>
    /// <param name="offset">The offset to start at</param>
    /// <param name="count">The number of bytes in the region</param>
    /// <param name="writable">Indicates whether the stream can be written</param>
    /// <exception cref="ArgumentNullException">Buffer is null</exception>
    /// <exception cref="ArgumentOutOfRangeException">Offset or count are negative</exception>
    /// <exception cref="ArgumentException">Offset subtracted from the buffer length is less than count</exception>
    public GrowableBufferStream(byte[] buffer, int offset, int count, bool writable)
    {
        if (buffer == null)
            throw new ArgumentNullException();
        if (offset < 0)
            throw new ArgumentOutOfRangeException();
        if (count < 0)
            throw new ArgumentOutOfRangeException();
        if (buffer.Length - offset < count)
            throw new ArgumentException();

        this._buffer = buffer;
        this._origin = this._position = offset;
        // Length and capacity are the absolute end of the slice, so origin 10 with count 5 gives
        // 15.
        this._length = this._capacity = offset + count;
        this._canWrite = writable;
        this._expandable = false;
        this._isOpen = true;
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Disposing only closes the stream and clears the flags; the buffer reference is kept and
    /// GetBuffer still returns it.
    /// </summary>
    protected override void ReleaseResources(bool disposing)
    {
        if (this._isDisposed)
            return;

        if (disposing)
        {
            this._isOpen = false;
            this._canWrite = false;
            this._expandable = false;
        }

        this._isDisposed = true;
    }

    #endregion

    #region Stream implementation

    /// <summary>
    /// Whether the stream can currently read
    /// </summary>
    public override bool CanRead
    {
        get
        {
            return this._isOpen;
        }
    }

    /// <summary>
    /// Whether the stream can currently seek
    /// </summary>
    public override bool CanSeek
    {
        get
        {
            return this._isOpen;
        }
    }

    /// <summary>
    /// Whether the stream can currently write
    /// </summary>
    public override bool CanWrite
    {
        get
        {
            return this._canWrite;
        }
    }

    /// <summary>
    /// Returns the length of the stream in bytes
    /// </summary>
    public override long Length
    {
        get
        {
            if (!this._isOpen)
                throw new Exception();
            // Length counts from the origin, so a slice reports its own size.
            return this._length - this._origin;
        }
    }

    /// <summary>
    /// Gets or sets the current position in the stream
    /// </summary>
    public override long Position
    {
        get
        {
            if (!this._isOpen)
                throw new Exception();
            return this._position - this._origin;
        }
        set
        {
            if (!this._isOpen)
                throw new Exception();
            if (value < 0)
                throw new ArgumentOutOfRangeException();
            // Position is capped at int.MaxValue; it may be set past the end, and a later write
            // zero-fills the gap.
            if (value > int.MaxValue)
                throw new ArgumentOutOfRangeException();

            this._position = this._origin + (int)value;
        }
    }

    public override void Flush()
    {
    }

    internal byte[] GetBuffer()
    {
        return this._buffer;
    }

    /// <summary>
    /// Returns where the data starts in the buffer and where it ends.
    /// </summary>
    /// <param name="origin">The offset at which data starts in the buffer</param>
    /// <param name="length">The end of the data in the buffer</param>
    internal void GetBufferBounds(out int origin, out int length)
    {
        if (!this._isOpen)
            throw new Exception();

        origin = this._origin;
        length = this._length;
    }

    internal int GetPosition()
    {
        if (!this._isOpen)
            throw new Exception();
        return this._position;
    }

    /// <summary>
    /// Moves the position forward by at most the given count, without passing the end.
    /// </summary>
    /// <returns>The number of bytes skipped.</returns>
    public int Advance(int count)
    {
        if (!this._isOpen)
            throw new Exception();

        // Negative when the position lies past the end; it is clamped to 0 so nothing moves.
        int available = this._length - this._position;
        if (available > count)
            available = count;
        if (available < 0)
            available = 0;

        this._position += available;
        return available;
    }

    public int CapacityRemaining()
    {
        if (!this._isOpen)
            throw new Exception();
        // Measured from the origin, not from the current position or length.
        return this._capacity - this._origin;
    }

    public void SetCapacity(int value)
    {
        if (!this._isOpen)
            throw new Exception();

        if (value == this._capacity)
            return;

        // Fixed-buffer streams cannot change capacity; an equal value returns earlier and is
        // tolerated.
        if (!this._expandable)
            throw new Exception();
        if (value < this._length)
            throw new ArgumentOutOfRangeException();

        if (value > 0)
        {
            // The copy starts at index 0, which is correct because expandable streams always have
            // origin 0.
            byte[] newBuffer = new byte[value];
            if (this._length > 0)
                Buffer.BlockCopy(this._buffer, 0, newBuffer, 0, this._length);
            this._buffer = newBuffer;
        }
        else
        {
            // Capacity 0 drops the buffer entirely; allowed only when length is 0.
            this._buffer = null;
        }

        this._capacity = value;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (!this._isOpen)
            throw new Exception();

        if (buffer == null)
            throw new ArgumentNullException();
        if (offset < 0)
            throw new ArgumentOutOfRangeException();
        if (count < 0)
            throw new ArgumentOutOfRangeException();
        if (buffer.Length - offset < count)
            throw new ArgumentException();

        int amountRead = this._length - this._position;
        if (amountRead > count)
            amountRead = count;
        if (amountRead <= 0)
            return 0;

        // Small reads copy byte by byte, larger ones use Buffer.BlockCopy.
        if (amountRead <= 8)
        {
            int byteCount = amountRead;
            while (--byteCount >= 0)
                buffer[offset + byteCount] = this._buffer[this._position + byteCount];
        }
        else
        {
            Buffer.BlockCopy(this._buffer, this._position, buffer, offset, amountRead);
        }

        this._position += amountRead;
        return amountRead;
    }

    public override int ReadByte()
    {
        if (!this._isOpen)
            throw new Exception();

        if (this._position >= this._length)
            return -1;

        return this._buffer[this._position++];
    }

    public override long Seek2(long offset, int origin)
    {
        if (!this._isOpen)
            throw new Exception();
        if (offset > int.MaxValue)
            throw new ArgumentOutOfRangeException();

        switch (origin)
        {
            case (int)SeekOrigin.Begin:
                if (offset < 0)
                    throw new IOException();
                this._position = this._origin + (int)offset;
                break;
            case (int)SeekOrigin.Current:
                // Positions may not fall before the origin; moving past the end is allowed.
                if (offset + this._position < this._origin)
                    throw new IOException();
                this._position += (int)offset;
                break;
            case (int)SeekOrigin.End:
                if (this._length + offset < this._origin)
                    throw new IOException();
                this._position = this._length + (int)offset;
                break;
            default:
                throw new ArgumentException();
        }

        return this._position - this._origin;
    }

    /// <summary>
    /// Sets the length of the stream, clearing any newly exposed bytes.
    /// </summary>
    public override void SetPosition(long value)
    {
        if (!this._canWrite)
            throw new Exception();
        if (value > int.MaxValue)
            throw new ArgumentOutOfRangeException();
        // Bounds include the origin so origin plus value cannot overflow an int.
        if (value < 0 || value > int.MaxValue - this._origin)
            throw new ArgumentOutOfRangeException();

        int newLength = this._origin + (int)value;
        // Fresh buffers from EnsureCapacity are already zeroed, so clearing is needed only when
        // the old buffer is reused for growth.
        if (!this.EnsureCapacity(newLength) && newLength > this._length)
        {
            Array.Clear(this._buffer, this._length, newLength - this._length);
        }

        this._length = newLength;

        if (this._position > newLength)
        {
            // Shrinking pulls the position back to the new end.
            this._position = newLength;
        }
    }

    public byte[] ToArray()
    {
        byte[] newBuffer = new byte[this._length - this._origin];
        Buffer.BlockCopy(this._buffer, this._origin, newBuffer, 0, this._length - this._origin);
        return newBuffer;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (!this._isOpen)
            throw new Exception();
        if (!this._canWrite)
            throw new Exception();

        if (buffer == null)
            throw new ArgumentNullException();
        if (offset < 0)
            throw new ArgumentOutOfRangeException();
        if (count < 0)
            throw new ArgumentOutOfRangeException();
        if (buffer.Length - offset < count)
            throw new ArgumentException();

        int end = this._position + count;
        // Check for overflow
        if (end < 0)
            throw new IOException();

        if (end > this._length)
        {
            // A position past the end leaves a gap holding stale bytes from earlier data; it is
            // zeroed unless a new buffer was allocated.
            bool fillGap = this._position > this._length;
            if (end > this._capacity && this.EnsureCapacity(end))
                fillGap = false;

            if (fillGap)
                Array.Clear(this._buffer, this._length, end - this._length);

            this._length = end;
        }

        // Copy the data into the buffer
        if (count <= 8)
        {
            int byteCount = count;
            while (--byteCount >= 0)
                this._buffer[this._position + byteCount] = buffer[offset + byteCount];
        }
        else
        {
            Buffer.BlockCopy(buffer, offset, this._buffer, this._position, count);
        }

        this._position = end;
    }

    public override void WriteByte(byte value)
    {
        if (!this._isOpen)
            throw new Exception();
        if (!this._canWrite)
            throw new Exception();

        if (this._position >= this._length)
        {
            int newLength = this._position + 1;
            bool fillGap = this._position > this._length;
            // Growth happens at newLength equal to capacity too, though an index equal to
            // newLength minus one would still fit.
            if (newLength >= this._capacity && this.EnsureCapacity(newLength))
                fillGap = false;

            if (fillGap)
                Array.Clear(this._buffer, this._length, this._position - this._length);

            this._length = newLength;
        }

        this._buffer[this._position++] = value;
    }

    /// <summary>
    /// Writes the stream's content to the target stream.
    /// </summary>
    /// <param name="stream">Destination stream</param>
    public void WriteTo(Stream stream)
    {
        if (!this._isOpen)
            throw new Exception();
        if (stream == null)
            throw new ArgumentNullException();

        stream.Write(this._buffer, this._origin, this._length - this._origin);
    }

    /// <summary>
    /// Reads a 4-byte integer from the stream.
    /// </summary>
    /// <returns>The integer read from the stream.</returns>
    internal int ReadInt32Le()
    {
        if (!this._isOpen)
            throw new Exception();

        int newPos;
        // The position advances before the bounds check; on failure it is left at the end of data.
        this._position = newPos = this._position + 4;
        if (newPos > this._length)
        {
            this._position = this._length;
            throw new Exception();
        }

        // The bytes are combined in little-endian order: the lowest address is the lowest byte.
        return this._buffer[newPos - 1] << 24 | this._buffer[newPos - 2] << 16 |
            this._buffer[newPos - 3] << 8 | this._buffer[newPos - 4];
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Ensures that the capacity of this stream is at least the given value.
    /// </summary>
    /// <param name="value">The minimum capacity.</param>
    /// <returns>true if the capacity was increased, false if it was already sufficient.</returns>
    private bool EnsureCapacity(int value)
    {
        if (value < 0)
            throw new IOException();

        if (value > this._capacity)
        {
            int newCapacity = value;
            // Growth is at least 256 bytes and at least double the old capacity, e.g. 300 grows to
            // 600, so repeated writes grow in amortized steps.
            if (newCapacity < 256)
                newCapacity = 256;
            if (newCapacity < this._capacity * 2)
                newCapacity = this._capacity * 2;

            this.SetCapacity(newCapacity);
            return true;
        }
        return false;
    }

    #endregion
}
