/*
 * Holds bytes between the network and their consumer in one array, with the live data between
 * _startPos and _endPos. Writers append at the end, either through Write or by filling the array
 * directly and then calling DataAdded. Readers consume from the start through Read or RemoveData.
 * After each read the array is compacted or reset. One lock guards every position change; the
 * properties take the same lock again, which works because C# locks are reentrant.
 */
using System;
using System.Linq;

public class ClientNetworkBuffer
{
	private readonly object _buffLock = new object();

	public byte[] _buffer;
	public int _startPos;
	public int _endPos;
	public int MaxTransferSize;
	public int ShortReadCount;
	public int ShortWriteCount;
	public long TotalBytesSent;
	public long TotalBytesRead;

	public ClientNetworkBuffer(int initialSize)
	{
		// The array is twice MaxTransferSize, so up to MaxTransferSize bytes fit after any start
		// position below MaxTransferSize, and compaction keeps the start below that.
		_buffer = new byte[initialSize * 2];
		MaxTransferSize = initialSize;
	}

	public int StartPos
	{
		get{ lock (_buffLock) { return _startPos; } }
		set
		{
			lock (_buffLock) 
			{
				if (_startPos > _endPos)
				{
					throw new IndexOutOfRangeException("Attempted to set NetworkBuffer.StartPos beyond NetworkBuffer.EndPos");
				}
				_startPos = value;
			}
		}
	}

	public int EndPos
	{
		get{ lock (_buffLock) { return _endPos; } }
		set
		{ 
			lock (_buffLock) 
			{
				if (_endPos < _startPos)
				{
					throw new IndexOutOfRangeException("Attempted to set NetworkBuffer.EndPos to less then NetworkBuffer.StartPos");
				}
				_endPos = value;
			}
		}
	}

	private int _size{ get{ return EndPos - StartPos; } }
	public int Size{ get{ lock (_buffLock) { return _size; } } }

	private int _free{ get { return Math.Min(MaxTransferSize, MaxTransferSize - _size); } }
	public int Free{ get{ lock (_buffLock) { return _free; } } }

	public int Write(byte[] buff, int count)
	{
		return Write(buff, 0, count);
	}

	public int Write(byte[] buff, int idx, int count)
	{
		int byteCount = 0;
		lock (_buffLock)
		{
			// Writes at most MaxTransferSize minus the bytes stored: with 1024 and 1000 stored, a
			// 100-byte write copies 24 and counts a short write; no space at all throws.
			byteCount = Math.Min(count, MaxTransferSize - _size);

			if (byteCount <= 0)
			{
				throw new IndexOutOfRangeException("Attempt to write to a full transfer buffer");
			}

			Buffer.BlockCopy(buff, idx, _buffer, EndPos, byteCount);
			EndPos += byteCount;
			if (count > byteCount)
			{
				ShortWriteCount++;
			}
			return byteCount;
		}
	}

	public int Read(byte[] buff, int count)
	{
		return Read(buff, 0, count);
	}

	public void Reset()
	{
		lock (_buffLock){ _startPos = _endPos = 0; }
	}

	/// <summary>
	/// Runs after every read: an empty buffer resets both positions to 0; leftover bytes count as a
	/// short read and move to the front once StartPos reaches MaxTransferSize.
	/// </summary>
	private void _compactBuffer()
	{
		if (_size > 0)
		{
			ShortReadCount ++;
			if (StartPos >= MaxTransferSize)
			{
				int size = _size;
				Buffer.BlockCopy(_buffer, StartPos, _buffer, 0, size);
				StartPos = 0;
				EndPos=size;
			}
		}
		else
		{
			Reset();
		}
	}

	public byte[] Read(int count)
	{
		lock (_buffLock)
		{
			int byteCount = Math.Min(_size, count);
			byte[] buff = new byte[byteCount];
			Buffer.BlockCopy(_buffer, StartPos, buff, 0, byteCount);
			StartPos += byteCount;
				
			_compactBuffer();
				
			return buff;
		}
	}

	public int Read(byte[] buff, int idx, int count)
	{
		int byteCount = 0;
		lock (_buffLock)
		{
			byteCount =  Math.Min(_size, count);
			Buffer.BlockCopy(_buffer, StartPos, buff, idx, byteCount);
			StartPos += byteCount;

			_compactBuffer();

			return byteCount;
		}
	}

	/// <summary>
	/// Commits bytes the caller has already copied into _buffer at EndPos.
	/// </summary>
	public void DataAdded(int byteCount)
	{
		lock (_buffLock)
		{
			if (byteCount > _free)
			{
				throw new InvalidOperationException("NetworkBuffer.DataAdded was called with a byte count that exeeds the capacity of the buffer");
			}
			EndPos += byteCount;
		}
	}

	public void RemoveData(int byteCount)
	{
		lock (_buffLock)
		{
			if (byteCount > _size)
			{
				throw new InvalidOperationException("NetworkBuffer.RemoveData was called with a byte count greater than the contents of the buffer");
			}
			StartPos += byteCount;

			_compactBuffer();
		}
	}
}
