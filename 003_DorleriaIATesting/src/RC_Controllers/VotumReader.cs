/*
 * Reads key presses from a Votum receiver over USB HID and raises them as KeyPressedEvent. Connect
 * tries each known product id under one vendor id and remembers the input handler for the product
 * that answered. StartRead sends a start buffer, hooks that handler and the disconnect handler and
 * begins reading; StopRead and Disconnect undo this. Both handlers decode a packet and drop
 * repeats by keeping the last message index per remote in one shared dictionary, which StartRead
 * clears. InputReadRemoteHandler also sends acknowledgements back, as RemoteCommandWatcher
 * directs. All state is static, so one receiver is served at a time.
 */
using ConnectionClass;
using Dorleria.IA_Testing.RC_Controllers.Votum;
using Dorleria.Toolkit.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using USBHIDDRIVER;
using USBHIDDRIVER.USB;

namespace Dorleria.IA_Testing.RC_Controllers;

public static class VotumReader
{
	private const int InstructorPultId = 254;
	private static readonly UsbInterface s_usbInterface;
	/// <summary>
	/// Maps a remote id to the last message index seen. -1 marks a remote with none yet.
	/// </summary>
	private static readonly Dictionary<int, int> s_pultToMessageSequences;
	private static bool s_isConnected;
	private static bool s_isReading;

	private static NLog.Logger s_logger = NLog.LogManager.GetCurrentClassLogger();

	private static string s_votumVendorId = "vid_1fc9";
	private static string s_votumRcRemoteProductId = "pid_0114";
	private static string s_votumRemoteProductId = "pid_80a6";
	private static EventHandler s_inputReadHandler;
	private static readonly RemoteCommandWatcher s_cmdWatcher = new RemoteCommandWatcher();

	/// <summary>
	/// Maps a product id to the handler that decodes that product's packets.
	/// </summary>
	private static IDictionary<string, EventHandler> s_votumProductsId =
		new Dictionary<string, EventHandler>
		{
			{ s_votumRemoteProductId, InputReadRemoteHandler },
			{ s_votumRcRemoteProductId, InputReadRCRemoteHandler }
		};
	/// <summary>
	/// Maps a key byte to RCCodes for InputReadRemoteHandler. Bytes not listed are dropped, and two
	/// different bytes both give RcStat.
	/// </summary>
	private static IDictionary<int, RCCodes> s_toRcCode =
		new Dictionary<int, RCCodes>
		{
			{ 48, RCCodes.Rc0 },
			{ 49, RCCodes.Rc1 },
			{ 50, RCCodes.Rc2 },
			{ 51, RCCodes.Rc3 },
			{ 52, RCCodes.Rc4 },
			{ 53, RCCodes.Rc5 },
			{ 54, RCCodes.Rc6 },
			{ 55, RCCodes.Rc7 },
			{ 56, RCCodes.Rc8 },
			{ 57, RCCodes.Rc9 },
			{ 127, RCCodes.RcAst },
			{ 13, RCCodes.RcB },
			{ 63, RCCodes.RcEs },
			{ 46, RCCodes.RcT },
			{ 61, RCCodes.RcStat },
			{ 2, RCCodes.RcStat }
		};

	static VotumReader()
	{
		s_usbInterface = new UsbInterface( s_votumVendorId, "" );
		s_pultToMessageSequences = new Dictionary<int, int>();
		s_isConnected = false;
		s_isReading = false;
	}

	/// <summary>
	/// Tries each product id in turn and stops at the first that connects. When already connected,
	/// it returns true without trying again.
	/// </summary>
	public static bool Connect()
	{
		if ( !s_isConnected )
		{
			foreach ( var pair in s_votumProductsId )
			{
				s_isConnected = s_usbInterface.Connect( pair.Key );
				if ( s_usbInterface.IsConnected )
				{
					s_inputReadHandler = pair.Value;
					break;
				}
			}
		}
		return s_isConnected;
	}

	/// <summary>
	/// Stops reading first if needed, then clears the handler so a later Connect picks one again.
	/// </summary>
	public static void Disconnect()
	{
		if ( !s_isConnected )
			return;
		if ( s_isReading )
			StopRead();
		s_usbInterface.Disconnect();
		s_isConnected = false;
		s_inputReadHandler = null;
	}

	/// <summary>
	/// Does nothing unless connected and not yet reading. It writes a 64-byte buffer starting with
	/// 4 and 0, then enables the handlers. It also clears the sequence map so indexes from an
	/// earlier session don't hide new presses.
	/// </summary>
	public static void StartRead()
	{
		if ( !s_isConnected || s_isReading )
			return;
		var buffer = new byte[64];
		bool cicled1 = false;
		buffer[ 0 ] = 4;
		buffer[ 1 ] = ( byte )( cicled1 ? 1 : 0 );
		s_usbInterface.Write( buffer );
		s_usbInterface.EnableUsbBufferEvent( s_inputReadHandler );
		s_usbInterface.EnableUsbDisconnectedEvent( DeviceDisconnectedHandler );
		s_pultToMessageSequences.Clear();
		s_usbInterface.StartRead();
		s_isReading = true;
	}

	public static void StopRead()
	{
		if ( !s_isConnected || !s_isReading )
			return;
		s_usbInterface.DisableUsbBufferEvent( s_inputReadHandler );
		s_usbInterface.DisableUsbDisconnectedEvent( DeviceDisconnectedHandler );
		s_usbInterface.StopRead();
		s_isReading = false;
	}

	public static event Action<RccKeyPressedEventArgs> KeyPressedEvent;

	private static void OnKeyPressedEvent( int recId, int rcId, int keyCode )
	{
		KeyPressedEvent?.Invoke( new RccKeyPressedEventArgs( recId, rcId, keyCode ) );
	}

	public static event Action DeviceDisconnectedEvent;

	private static void DeviceDisconnectedHandler( object sender, EventArgs eventArgs )
	{
		DeviceDisconnectedEvent?.Invoke();
	}

	/// <summary>
	/// Ignores empty or all-zero buffers, packets with MessageID 0 and packets with T2 set.
	/// </summary>
	private static void InputReadRCRemoteHandler( object sender, EventArgs e )
	{
		if ( !( sender is ListWithEvent console ) )
			return;
		var buffer = console.Dequeue();
		if ( buffer == null || buffer.All( item => item == 0 ) )
			return;

		var s = buffer.ToStruct<PultData>();
		if ( s.MessageID == 0 || s.T2 )
			return;

		var recId = s.ReceiverID;
		var rcId = s.PultID;
		// A single key byte that is a defined RCCodes value is used as it is; otherwise KeyCode is
		// used.
		var keyCode = s.KeyDataLength == 1 && Enum.IsDefined(typeof(RCCodes), s.KeyData[0])
			? s.KeyData[0]
			: s.KeyCode;
		var sequenceIndex = s.BufferExtractIndex;

		// Repeats are recognised by remote id alone, so remotes with the same id on different
		// receivers share one entry. Indexes 5, 5, 6 raise two events.
		if ( !s_pultToMessageSequences.ContainsKey( rcId ) )
			s_pultToMessageSequences.Add( rcId, -1 );

		var oldSeqIndex = s_pultToMessageSequences[ rcId ];
		if ( sequenceIndex == oldSeqIndex )
			return;

		s_pultToMessageSequences[ rcId ] = sequenceIndex;
		OnKeyPressedEvent( recId, rcId, keyCode );

		Trace.WriteLine(
			$"msgNum = {sequenceIndex}, recId = {recId}, rcId = {rcId}, keyCode = {keyCode}, thread = {Thread.CurrentThread.ManagedThreadId}"
		);
	}

	private static void InputReadRemoteHandler( object sender, EventArgs e )
	{
		if ( !( sender is ListWithEvent console ) )
			return;
		var buffer = console.Dequeue();
		if ( buffer == null || buffer.All( item => item == 0 ) )
			return;

		// Drops the first byte of the buffer and keeps all the rest.
		var b = new byte[ buffer.Length - 1 ];
		Array.Copy( buffer, 1, b, 0, b.Length );
		var pack = new TRemoteData( b );

		// Only HidRemoteData packets are handled.
		if ( pack.MessageId != EThidMessageId.HidRemoteData )
			return;

		// One watcher follows all packets, so the state it keeps carries over between them.
		var cmdWatcher = s_cmdWatcher;
		cmdWatcher.Tick( pack.MsgIndex, pack.TransmitRetry, pack.RemoteId );

		// When the watcher reports a new message, the packet is ticked and checked once more. A
		// pending tag read with more than one parameter is then cleared, and a pending SetT2 is
		// cleared and followed by command 3. If a shutdown is due, an ack without parameters goes
		// out when no command is pending, and command 1 goes out otherwise.
		if ( cmdWatcher.IsNewMessageReached( pack.RemoteId ) )
		{
			cmdWatcher.Tick( pack.MsgIndex, pack.TransmitRetry, pack.RemoteId );

			if ( cmdWatcher.IsNewMessageReached( pack.RemoteId ) )
			{
				if ( cmdWatcher.GetLastSendedCommand( pack.RemoteId ) == ERemoteCommand.CmdTagRead && pack.ParamsLength > 1 )
				{
					cmdWatcher.SetLastSendedCommand( pack.RemoteId, ERemoteCommand.CmdNone );
				}
				else if ( cmdWatcher.GetLastSendedCommand( pack.RemoteId ) == ERemoteCommand.CmdSetT2 )
				{
					cmdWatcher.SetLastSendedCommand( pack.RemoteId, ERemoteCommand.CmdNone );
					SendCommandToRemote( pack.ReceiverId, pack.RemoteId, ( ERemoteCommand )3 );
				}
			}

			if ( cmdWatcher.ShouldSendShutdown( pack.RemoteId ) )
			{
				if ( cmdWatcher.GetLastSendedCommand( pack.RemoteId ) == 0 )
				{
					SendDefaultCommandToRemote( pack.ReceiverId, pack.RemoteId );
				}
				else
				{
					SendCommandToRemote( pack.ReceiverId, pack.RemoteId, ( ERemoteCommand )1 );
				}
			}
		}

		var receiver = pack.ReceiverId;
		var remote = pack.RemoteId;

		// The first key byte must be in s_toRcCode, or the packet raises no event. Any
		// acknowledgement above has already been sent by then.
		if ( !s_toRcCode.TryGetValue( pack.KeyData.First(), out var code ) )
			return;

		var sequenceIndex = pack.MsgIndex;

		// The same per-remote repeat check as InputReadRCRemoteHandler, using MsgIndex.
		if ( !s_pultToMessageSequences.ContainsKey( remote ) )
			s_pultToMessageSequences.Add( remote, -1 );

		var oldSeqIndex = s_pultToMessageSequences[ remote ];
		if ( sequenceIndex == oldSeqIndex )
			return;

		s_pultToMessageSequences[ remote ] = sequenceIndex;
		OnKeyPressedEvent( receiver, remote, ( int )code );
	}

	private static void SendCommandToRemote( TRemotePacket packet )
	{
		if ( !s_isConnected || s_isReading )
			return;
		s_usbInterface.Write( packet.Package );
	}

	/// <summary>
	/// Sends RfAck with no parameters. The full 64-byte buffer is written, not just the six bytes
	/// given by PacketLength.
	/// </summary>
	private static void SendDefaultCommandToRemote( int receiver, int remote )
	{
		var packet = new TRemotePacket();
		packet.ComplectId = receiver;
		packet.RemoteId = remote;
		packet.RemoteCommand = ETRemoteCommandId.RfAck;
		packet.ParamsLength = 0;
		s_usbInterface.Write( packet.Package );
	}

	/// <summary>
	/// Sends RfAck with the command as its one parameter, so PacketLength is 7.
	/// </summary>
	private static void SendCommandToRemote( int receiver, int remote, ERemoteCommand cmd )
	{
		var packet = new TRemotePacket();
		packet.ComplectId = receiver;
		packet.RemoteId = remote;
		packet.RemoteCommand = ETRemoteCommandId.RfAck;
		packet[ 0 ] = ( byte )cmd;
		packet.ParamsLength = 1;
		s_usbInterface.Write( packet.Package );
	}
}
