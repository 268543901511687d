/*
 * Builds a command packet for a remote in a 64-byte buffer. Byte 0 is 0x02, byte 1 the total
 * length, bytes 2 and 3 ComplectId, byte 4 the remote id and byte 5 the command. Parameters start
 * at offset 6.
 */
using System;

namespace Dorleria.IA_Testing.RC_Controllers.Votum;

internal class TRemotePacket
{
	public TRemotePacket()
	{
		m_package[ 0 ] = 0x02;
		ParamsLength = 0;
	}

	public const int PackageLength = 6;

	private byte[] m_package = new byte[ 64 ];

	public int PacketLength
	{
		get => m_package[ 1 ];
		// Convert.ToByte throws OverflowException for values outside 0 to 255.
		set => m_package[ 1 ] = Convert.ToByte( value );
	}

	public int ComplectId
	{
		get => BitConverter.ToInt16( m_package, 2 );
		set
		{
			// Stored as a 16-bit value in BitConverter's byte order.
			var bytes = BitConverter.GetBytes( ( Int16 )value );
			m_package[ 2 ] = bytes[ 0 ];
			m_package[ 3 ] = bytes[ 1 ];
		}
	}

	public int RemoteId
	{
		get => m_package[ 4 ];
		set => m_package[ 4 ] = Convert.ToByte( value );
	}

	public ETRemoteCommandId RemoteCommand
	{
		get => ( ETRemoteCommandId )m_package[ 5 ];
		set => m_package[ 5 ] = Convert.ToByte( value );
	}

	public byte[] Package => m_package;

	public byte[] ToBytes()
	{
		var result = new byte[ PacketLength ];
		Array.Copy( m_package, result, PacketLength );
		return result;
	}

	/// <summary>
	/// Derived from PacketLength. Setting ParamsLength to 1 sets PacketLength to 7, and ToBytes
	/// then returns seven bytes.
	/// </summary>
	public int ParamsLength
	{
		get => PacketLength - PackageLength;
		set => PacketLength = PackageLength + value;
	}

	/// <summary>
	/// Index 0 is the first parameter, which is byte 6 of the buffer.
	/// </summary>
	public byte this[ int index ]
	{
		get => m_package[ index + PackageLength ];
		set => m_package[ index + PackageLength ] = value;
	}
}
