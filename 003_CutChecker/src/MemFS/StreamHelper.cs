using System;
using System.IO;

namespace MemFS
{
	public class StreamHelper
	{
		#region Private Fields

		/// <summary>
		/// Constains the maximum size of the buffer.
		/// </summary>
		private readonly int _maxBufferSize;

		/// <summary>
		/// Buffer, to transfer current part of data from streams.
		/// </summary>
		private byte[] _buffer;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="StreamHelper"/> class which has the specified buffer size.
		/// </summary>
		/// <param name="maxBufferSize">The size of the transfer buffer.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="maxBufferSize"/> is less than zero or equal to zero.</exception>
		public StreamHelper ( int maxBufferSize ) {
			if ( maxBufferSize > 0 ) {
				_maxBufferSize = maxBufferSize;
				_buffer = new byte [ _maxBufferSize ];
			} else {
				throw new ArgumentOutOfRangeException ( "maxBufferSize", "Zero buffer size or less than zero is not suitable." );
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Copies from source stream to destination stream all data.
		/// </summary>
		/// <param name="readStream">Stream from which is to happen copying of data.</param>
		/// <param name="writeStream">Stream on which is to happen copying of data.</param>
		/// <returns>Size of copyed data.</returns>
		public long CopyFromStreamToStream ( Stream readStream, Stream writeStream ) {
			// UInt64.MaxValue goes to the chunked branch, which reads until the source stream is
			// exhausted.
			return CopyFromStreamToStream ( readStream, writeStream, UInt64.MaxValue );
		}

		/// <summary>
		/// Copies from source stream to destination stream all data.
		/// </summary>
		/// <param name="readStream">Stream from which is to happen copying of data.</param>
		/// <param name="writeStream">Stream on which is to happen copying of data.</param>
		/// <param name="dataLength">Size of data that should be transfered.</param>
		/// <returns>Size of copyed data.</returns>
		public long CopyFromStreamToStream ( Stream readStream, Stream writeStream, ulong dataLength ) {
			if ( readStream == null ) {
				throw new ArgumentNullException ( "readStream" );
			}

			if ( writeStream == null ) {
				throw new ArgumentNullException ( "writeStream" );
			}

			if ( !readStream.CanRead ) {
				throw new ArgumentException ( "Stream is not readable.", "readStream" );
			}

			if ( !writeStream.CanWrite ) {
				throw new ArgumentException ( "Stream is not writable.", "writeStream" );
			}

			// The constructor guarantees a positive size, so this cast to uint keeps the value.
			uint maxBuffer = (uint)_maxBufferSize;
			long readLength = 0;

			// Lengths up to the buffer size are read into the buffer. Read may return fewer bytes than
			// asked, so it is called again until the length is read or the stream ends.
			if ( dataLength <= maxBuffer ) {
				int dLen = (int)dataLength;
				int partRead;
				do {
					partRead = readStream.Read ( _buffer, (int)readLength, dLen - (int)readLength );
					readLength += partRead;
				}
				while ( partRead > 0 && readLength < dLen );
				writeStream.Write ( _buffer, 0, (int)readLength );
			} else {
				ulong leftBytes = dataLength;
				int bytesRead;
				do {
					// The Min is never above maxBuffer, so the cast to int is in range; e.g. 10000
					// bytes left with a 4096 buffer reads 4096.
					int maxReadSize = (int)Math.Min ( leftBytes, maxBuffer );
					bytesRead = readStream.Read ( _buffer, 0, maxReadSize );
					writeStream.Write ( _buffer, 0, bytesRead );

					readLength += bytesRead;
					leftBytes -= (uint)bytesRead;
				}
				while ( bytesRead > 0 );
			}

			return readLength;
		}
		#endregion
	}
}
