/*
 * Lets a tester simulate remote key presses without hardware. TryStart succeeds only when the
 * reader is not already active and the protection service reports the tester feature. TryStart and
 * Stop raise ActiveStateChanged, which RCController uses to subscribe to KeyPressedEvent, and
 * PressKey raises that event only while active.
 */
using ConnectionClass;
using Dorleria.IA_Testing.Protection;
using System;

namespace Dorleria.IA_Testing.RC_Controllers;

public record RccKeyPressedEventArgs(int ReceiverId, int RemoteId, int KeyCode);

public static class VirtualVotumReader
{
	private const int VirtualReceiverId = 9999;

	public static event Action<RccKeyPressedEventArgs> KeyPressedEvent;

	public static event Action<bool> ActiveStateChanged;

	public static bool IsActive { get; private set; }

	public static bool TryStart()
	{
		if ( IsActive || !ObjectFactory.Resolve<IProtectionService>().HasTesterFeature() )
			return false;
		IsActive = true;
		ActiveStateChanged?.Invoke( IsActive );
		return true;
	}

	public static void Stop()
	{
		if ( !IsActive )
			return;
		IsActive = false;
		ActiveStateChanged?.Invoke( IsActive );
	}

	public static void PressKey( int controllerId, RCCodes key )
	{
		if ( !IsActive )
			return;
		// Receiver 9999 keeps simulated remotes apart from real ones in RCController's
		// per-receiver map.
		KeyPressedEvent?.Invoke( new RccKeyPressedEventArgs( VirtualReceiverId, controllerId, ( int )key ) );
	}
}
