/*
 * Turns input from Votum remote receivers into per-remote key events for the application.
 * RCController is a singleton that connects on a thread-pool loop. It tries a HID receiver through
 * VotumReader first and a serial port found in the registry second, and VirtualVotumReader can
 * feed simulated presses into the same path. Each key, from any source, is routed by receiver id
 * and remote id to a BaseRC, which collects digit presses until a control code and raises events
 * that the controller raises again. State changes go through ExecuteOnPortStateChange, and a lost
 * device starts Connect again.
 */
using ConnectionClass;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace Dorleria.IA_Testing.RC_Controllers;

/// <summary>
/// Serial port whose Dispose also disposes the SerialPort's private internal stream, found by
/// reflection, before the normal disposal runs. Any exception from that inner Dispose is ignored.
/// </summary>
internal class ExSerialPort : SerialPort
{
	public ExSerialPort( string name ) : base( name ) {}

	protected override void Dispose( bool disposing )
	{
		var inner = (System.IO.Stream)typeof( SerialPort ).GetField( "_internalSerialStream",
			System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).GetValue( this );
		if ( inner != null )
		{
			try
			{
				inner.Dispose();
			}
			catch { /* ignored */ }
		}
		base.Dispose( disposing );
	}
}

/// <summary>
/// Per-remote state: the digits pressed since the last control code. GetRCById makes one instance
/// for each receiver and remote pair.
/// </summary>
public class BaseRC
{
	public const int InvalidId = -1;
	/// <summary>
	/// Digits collected since the last control code. NewDataEntered listeners receive this very
	/// list, and it is cleared as soon as they return, so they must copy anything they keep.
	/// </summary>
	private readonly List<int> m_currentCommandBuffer = new List<int>();
	private int m_rcId = InvalidId;
	private int m_receiverId = InvalidId;

	public int RcId
	{
		get => m_rcId;
		set => m_rcId = value;
	}

	public int ReceiverId
	{
		get => m_receiverId;
		set => m_receiverId = value;
	}

	public event Action<int, int, List<int>> NewDataEntered;

	public event Action<int, int, RCCodes> OnCommand;

	private void ExecuteOnCommmand( RCCodes code )
	{
		OnCommand?.Invoke( RcId, ReceiverId, code );
	}

	private void OnNewDataEntered()
	{
		NewDataEntered?.Invoke( RcId, ReceiverId, m_currentCommandBuffer );
	}

	/// <summary>
	/// A digit code is appended as a number, and a control code closes the entry. RcB delivers the
	/// collected digits, while any other control code clears them first, so listeners get an empty
	/// list. For Rc1, Rc2, RcB, listeners see the numbers for Rc1 and Rc2. OnCommand is raised for
	/// every code, after the data event when both fire.
	/// </summary>
	public void AddNewCode( RCCodes code )
	{
		if ( RCHelper.IsControlCode( code ) ) //встретили команду управления пультом
		{
			if (code != RCCodes.RcB)
			{
				m_currentCommandBuffer.Clear();
			}
			OnNewDataEntered();
			m_currentCommandBuffer.Clear();
		}
		else //встретили нажатие кнопок
		{
			m_currentCommandBuffer.Add( RCHelper.ToNumber( code ) );
		}

		ExecuteOnCommmand( code );
	}
}

[DebuggerStepThrough]
public class RCController
{
	/// <summary>
	/// Static stop flag read by TryConnect and WatchingPort. Disconnect sets it and Connect clears
	/// it.
	/// </summary>
	private static bool s_stopWatchingPort;
	public readonly List<int> InstructorRcids;
	/// <summary>
	/// Three-byte read buffer shared by all serial ports. It is also the lock object in
	/// port_DataReceived.
	/// </summary>
	private readonly byte[] m_buf = new byte[ 3 ];
	/// <summary>
	/// Maps a receiver id to its remotes, and each remote id to its BaseRC. GetRCById fills it on
	/// demand.
	/// </summary>
	private readonly Dictionary<int, RCIdToRCMap> m_recIdToRCMap = new Dictionary<int, RCIdToRCMap>();
	private readonly List<ExSerialPort> m_votumPorts = new List<ExSerialPort>();

	private readonly static RCController s_theController = new RCController();
	/// <summary>
	/// True while connected through VotumReader over HID rather than a serial port. It decides
	/// which path Disconnect takes, and it keeps the Open state when the virtual reader stops.
	/// </summary>
	private bool m_connectedUsingNewVersion;

	public ERCControllerState State { get; private set; } = ERCControllerState.Close;

	/// <summary>
	/// The only instance is Instance, created when the type loads. It subscribes to
	/// VirtualVotumReader here, so simulated presses work even before Connect.
	/// </summary>
	private RCController()
	{
		IsInitialized = false;
		VirtualVotumReader.ActiveStateChanged += VirtualVotumReader_OnActiveStateChanged;
		InstructorRcids = new List<int> { 254, 255 };
	}

	/// <summary>
	/// Activation subscribes the virtual key handler and reports Open, unless a device has already
	/// initialized the controller. Deactivation unsubscribes and reports Close, except while a HID
	/// connection is up.
	/// </summary>
	private void VirtualVotumReader_OnActiveStateChanged( bool value )
	{
		if ( value )
		{
			VirtualVotumReader.KeyPressedEvent += VotumReaderOnKeyPressedEvent;
			if ( IsInitialized )
				return;
			IsInitialized = true;
			ExecuteOnPortStateChange( ERCControllerState.Open );
		}
		else
		{
			VirtualVotumReader.KeyPressedEvent -= VotumReaderOnKeyPressedEvent;
			if ( m_connectedUsingNewVersion )
				return;
			IsInitialized = false;
			ExecuteOnPortStateChange( ERCControllerState.Close );
		}
	}

	public string Port { get; private set; }
	public bool IsInitialized { get; private set; }

	public static RCController Instance => s_theController;

	/// <summary>
	/// rcId, receiverId, code
	/// </summary>
	public event Action<int, int, RCCodes> OnCommand;

	public event Action<int, int, List<int>> NewDataReceivedFrom;

	public event Action<object, ERCControllerState> OnPortStateChange;

	public event Action<Exception> PortOpeningErrorEvent;

	#region Открытие и закрытие порта
	public void Connect()
	{
		// Connecting runs on the thread pool because it loops with one-second pauses until a
		// device is found or watching is stopped. A Disconnect before left the stop flag set.
		s_stopWatchingPort = false;
		ThreadPool.QueueUserWorkItem( state => TryConnect() );
	}

	/// <summary>
	/// Sets the stop flag and pauses half a second. It then releases the HID connection or closes
	/// every serial port, ignoring close errors, and reports Close in both cases.
	/// </summary>
	public void Disconnect()
	{
		s_stopWatchingPort = true;
		Thread.Sleep( 500 );
		if ( m_connectedUsingNewVersion )
		{
			DisconnectHidDevice();
			m_connectedUsingNewVersion = false;
			IsInitialized = false;
		}
		else
		{
			foreach ( var port in m_votumPorts )
			{
				try
				{
					port.Close();
				}
				catch
				{
				}
			}
			m_votumPorts.Clear();
			IsInitialized = false;
		}
		ExecuteOnPortStateChange( ERCControllerState.Close );
	}

	/// <summary>
	/// Opens the named port, reports Open and starts a watcher thread for it. It then sets 38400
	/// baud, 8 data bits and one stop bit and subscribes the data handler. Any exception reports
	/// Close, raises PortOpeningErrorEvent and returns false, so TryConnect tries again.
	/// </summary>
	private bool Open( string portName )
	{
		try
		{
			var port = new ExSerialPort( portName );
			port.Open();
			Port = portName;

			ExecuteOnPortStateChange( ERCControllerState.Open );

			var watchingThread = new Thread( WatchingPort );
			watchingThread.Start( port );
			port.BaudRate = 38400;
			port.DataBits = 8;
			port.StopBits = StopBits.One;
			port.DataReceived += port_DataReceived;
			IsInitialized = true;

			m_votumPorts.Add( port );

			return true;
		}
		catch ( Exception x )
		{
			ExecuteOnPortStateChange( ERCControllerState.Close );
			OnPortOpeningError( x );
			return false;
		}
	}

	/// <summary>
	/// Writes a probe to the port every second until the stop flag is set. A failed write counts as
	/// a lost device: the port is unhooked, dropped from the list and closed, LostConnect is
	/// reported, and Connect starts searching again.
	/// </summary>
	private void WatchingPort( object obj )
	{
		if ( !( obj is ExSerialPort port ) )
			return;

		while ( true )
		{
			try
			{
				// Проверяем порт
				if ( s_stopWatchingPort )
					break;
				port.Write( "\\0" );
			}
			catch
			{
				port.DataReceived -= port_DataReceived;
				m_votumPorts.Remove( port );
				try
				{
					port.Close();
				}
				catch
				{
				}

				ExecuteOnPortStateChange( ERCControllerState.LostConnect );
				IsInitialized = false;
				Port = string.Empty;

				Connect();
				break;
			}

			Thread.Sleep( 1000 );
		}
	}

	#endregion

	#region Обработчик события ввода с пульта

	private void port_DataReceived( object sender, SerialDataReceivedEventArgs e )
	{
		int recId, rcId, keyCode;

		// Each port raises DataReceived on a worker thread, and every port shares m_buf, so
		// reading and parsing happen under its lock. The BaseRC lookup runs afterwards on local
		// copies.
		lock ( m_buf )
		{
			// A message is three bytes; with fewer received the rest raise the event again.
			if ( ( ( ExSerialPort )sender ).BytesToRead < 3 )
				return;
			( ( ExSerialPort )sender ).Read( m_buf, 0, 3 );
			ProcessVotumData( m_buf, out recId, out rcId, out keyCode );
		}
		var rc = GetRCById( recId, rcId );
		rc.AddNewCode( ( RCCodes )( byte )keyCode );
	}

	/// <summary>
	/// Handles keys from both VotumReader and VirtualVotumReader. Virtual keys carry receiver 9999,
	/// so they get their own BaseRC objects.
	/// </summary>
	private void VotumReaderOnKeyPressedEvent( RccKeyPressedEventArgs args )
	{
		var rc = GetRCById( args.ReceiverId, args.RemoteId );
		rc.AddNewCode( ( RCCodes )( byte )args.KeyCode );
	}
	#endregion

	#region proxy Votum new driver
	/// <summary>
	/// Raised by VotumReader when the HID device goes away. It clears the HID flag and the port,
	/// reports LostConnect and restarts the search. The HID handlers stay subscribed until the next
	/// ConnectUsingHidDevice removes them.
	/// </summary>
	private void VotumReaderOnDeviceDisconnectedEvent()
	{
		m_connectedUsingNewVersion = false;
		IsInitialized = false;
		Port = string.Empty;

		ExecuteOnPortStateChange( ERCControllerState.LostConnect );

		Connect();
	}

	#endregion

	#region Маппинг пультов и генерация событий
	/// <summary>
	/// возвращает экземпляр класса для заданного ид пульта из комплекта
	/// </summary>
	private BaseRC GetRCById( int receiverId, int rcId )
	{
		// Creates the receiver map and the BaseRC the first time a pair is seen. Events are wired
		// only at creation, so repeated lookups never subscribe twice. Receiver 1 remote 5 and
		// receiver 2 remote 5 get two separate objects.
		if ( !m_recIdToRCMap.ContainsKey( receiverId ) )
			m_recIdToRCMap[ receiverId ] = new RCIdToRCMap();

		BaseRC result;
		var recMap = m_recIdToRCMap[receiverId];
		if ( !recMap.TryGetValue( rcId, out var rc ) )
		{
			result = new BaseRC();
			recMap[ rcId ] = result;

			result.ReceiverId = receiverId;
			result.RcId = rcId;
			result.NewDataEntered += res_newDataEntered;
			result.OnCommand += res_OnCommand;
		}
		else result = rc;

		return result;
	}

	/// <summary>
	/// BaseRC raises its events with RcId first, then ReceiverId, and both are passed on in that
	/// order.
	/// </summary>
	private void res_OnCommand( int rcId, int receiverId, RCCodes code )
	{
		OnCommand?.Invoke( rcId, receiverId, code );
	}

	private void res_newDataEntered( int rcId, int receiverId, List<int> newData )
	{
		OnDataReceivedFrom( rcId, receiverId, newData );
	}

	#endregion

	/// <summary>
	/// Парсинг данных из пульта
	/// </summary>
	private static void ProcessVotumData( byte[] buf, out int receiverId, out int rcId, out int keyCode )
	{
		// Byte 0 is the receiver and byte 1 the remote. Only the high four bits of byte 2 form the
		// key code, so 0x3A gives 0x30, which is 48.
		receiverId = Convert.ToInt32( buf[ 0 ] );
		rcId = Convert.ToInt32( buf[ 1 ] );
		keyCode = Convert.ToInt32( buf[ 2 ] & 0xF0 );
	}

	/// <summary>
	/// Waits a second before each attempt. The COM port is tried only when the HID connection
	/// fails, and the loop ends on success or when Disconnect sets the stop flag.
	/// </summary>
	private void TryConnect()
	{
		while ( !s_stopWatchingPort )
		{
			Thread.Sleep( 1000 );
			if ( ConnectUsingHidDevice() || ConnectUsingComPort() ) break;
		}
	}

	private bool ConnectUsingHidDevice()
	{
		try
		{
			// Removing the handlers first means a retry after a lost device subscribes each
			// handler only once.
			DisconnectHidDevice();

			var result = VotumReader.Connect();
			if ( result )
			{
				VotumReader.KeyPressedEvent += VotumReaderOnKeyPressedEvent;
				VotumReader.DeviceDisconnectedEvent += VotumReaderOnDeviceDisconnectedEvent;

				VotumReader.StartRead();

				m_connectedUsingNewVersion = true;
				IsInitialized = true;

				ExecuteOnPortStateChange( ERCControllerState.Open );
			}
			return result;
		}
		catch ( Exception x )
		{
			// Any exception reports Close and raises PortOpeningErrorEvent. TryConnect then moves
			// on to the COM port.
			ExecuteOnPortStateChange( ERCControllerState.Close );
			OnPortOpeningError( x );
			return false;
		}
	}

	private void DisconnectHidDevice()
	{
		VotumReader.KeyPressedEvent -= VotumReaderOnKeyPressedEvent;
		VotumReader.DeviceDisconnectedEvent -= VotumReaderOnDeviceDisconnectedEvent;

		VotumReader.StopRead();
		VotumReader.Disconnect();
	}

	/// <summary>
	/// Looks up the port name in the registry. It reads Comport1 under the user's Software\Votum
	/// key if that key exists. Otherwise it takes the first SERIALCOMM value whose name contains
	/// SILABSER, and failing that the value named \Device\slabser0. Any exception, such as a
	/// missing value, leaves the name empty, and Open is then not called.
	/// </summary>
	private bool ConnectUsingComPort()
	{
		var votType = string.Empty;
		RegistryKey registryKey = null;
		try
		{
			//Проверяем тип сборки по Вотуму
			//Полный
			registryKey = Registry.CurrentUser.OpenSubKey( @"Software\Votum" );
			if ( registryKey != null )
			{
				// Случай когда установлен полный комплекс
				votType = registryKey.GetValue( "Comport1" ).ToString();
			}
			else
			{
				// Случай когда отдельно установлен драйвер CommPort
				// Без приложения Votum
				registryKey = Registry.LocalMachine.OpenSubKey( @"HARDWARE\DEVICEMAP\SERIALCOMM" );
				if ( registryKey != null )
				{
					var valueList = registryKey.GetValueNames();
					foreach ( var item in valueList )
					{
						if ( item.ToUpperInvariant().Contains( "SILABSER" ) )
						{
							votType = registryKey.GetValue( item ).ToString();
							break;
						}
					}
					if ( votType == string.Empty )
					{
						registryKey.Dispose();
						registryKey = Registry.LocalMachine.OpenSubKey( @"HARDWARE\DEVICEMAP\SERIALCOMM" );
						votType = registryKey != null ? 
							registryKey.GetValue( @"\Device\slabser0" ).ToString() : string.Empty;
					}
				}
			}
		}
		catch ( Exception )
		{
			votType = string.Empty;
		}
		finally
		{
			registryKey?.Dispose();
		}

		return votType != string.Empty && Open( votType );
	}

	/// <summary>
	/// Handlers run before State is updated, so during the callback State still holds the previous
	/// value.
	/// </summary>
	private void ExecuteOnPortStateChange( ERCControllerState state )
	{
		OnPortStateChange?.Invoke( this, state );
		State = state;
	}

	private void OnDataReceivedFrom( int rcId, int rcControllerId, List<int> data )
	{
		NewDataReceivedFrom?.Invoke( rcId, rcControllerId, data );
	}

	private void OnPortOpeningError( Exception x )
	{
		PortOpeningErrorEvent?.Invoke( x );
	}

	private class RCIdToRCMap : Dictionary<int, BaseRC>
	{
	}
}
