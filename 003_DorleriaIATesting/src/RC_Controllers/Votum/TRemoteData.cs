using System;
using System.Linq;

namespace Dorleria.IA_Testing.RC_Controllers.Votum;

/// <summary>
/// A message of the newer receiver (pid_80a6): byte 0 the message id, byte 1 the remote's message
/// index, byte 2 its retry count, bytes 3 to 4 the receiver id, byte 5 the remote id, byte 6 the
/// number of key bytes, which follow from byte 7.
/// </summary>
internal class TRemoteData
{
	private const int KeyDataStart = 7;

	public TRemoteData( byte[] data )
	{
		MessageId = ( EThidMessageId )data[ 0 ];
		MsgIndex = data[ 1 ];
		TransmitRetry = data[ 2 ];
		ReceiverId = BitConverter.ToInt16( data, 3 );
		RemoteId = data[ 5 ];
		ParamsLength = Math.Min( data[ 6 ], data.Length - KeyDataStart );
		KeyData = ParamsLength > 0 ? data.Skip( KeyDataStart ).Take( ParamsLength ).ToArray() : new byte[ 1 ];
	}

	public EThidMessageId MessageId { get; }

	public int MsgIndex { get; }

	public int TransmitRetry { get; }

	public int ReceiverId { get; }

	public int RemoteId { get; }

	public int ParamsLength { get; }

	/// <summary>
	/// The key bytes; one byte, zero, when the message carries none.
	/// </summary>
	public byte[] KeyData { get; }
}
