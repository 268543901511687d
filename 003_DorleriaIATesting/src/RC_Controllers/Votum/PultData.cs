using System.Runtime.InteropServices;

namespace Dorleria.IA_Testing.RC_Controllers.Votum;

/// <summary>
/// A key press as the receiver of the older remotes (pid_0114) reports it, laid out from the first
/// byte of the read buffer.
/// </summary>
[StructLayout( LayoutKind.Sequential, Pack = 1 )]
internal struct PultData
{
	/// <summary>
	/// A HidMessageId; 0 when the buffer carries no message.
	/// </summary>
	public ushort MessageID;

	/// <summary>
	/// Set on the remote's answer to a T2 command, which is not a key press.
	/// </summary>
	[MarshalAs( UnmanagedType.U1 )]
	public bool T2;

	public ushort ReceiverID;

	public byte PultID;

	public byte KeyDataLength;

	[MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
	public byte[] KeyData;

	public byte KeyCode;

	/// <summary>
	/// Counts the remote's messages; a repeated value is the same press sent again.
	/// </summary>
	public byte BufferExtractIndex;
}
