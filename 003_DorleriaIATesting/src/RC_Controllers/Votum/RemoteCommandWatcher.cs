using System.Collections.Generic;

namespace Dorleria.IA_Testing.RC_Controllers.Votum;

/// <summary>
/// Follows the messages of each remote and the command last sent to it. A remote repeats a message,
/// counting its retries, until the receiver answers it.
/// </summary>
internal class RemoteCommandWatcher
{
	private readonly Dictionary<int, (int MsgIndex, int Retry, bool IsNew)> m_lastMessages = new Dictionary<int, (int, int, bool)>();
	private readonly Dictionary<int, ERemoteCommand> m_lastCommands = new Dictionary<int, ERemoteCommand>();

	public void Tick( int msgIndex, int retry, int remoteId )
	{
		var isNew = !m_lastMessages.TryGetValue( remoteId, out var last ) || last.MsgIndex != msgIndex;
		m_lastMessages[ remoteId ] = ( msgIndex, retry, isNew );
	}

	/// <summary>
	/// True when the last tick of the remote brought a message index not seen before.
	/// </summary>
	public bool IsNewMessageReached( int remoteId )
	{
		return m_lastMessages.TryGetValue( remoteId, out var last ) && last.IsNew;
	}

	/// <summary>
	/// True when the remote is sending its message again, so it waits for an answer that stops it.
	/// </summary>
	public bool ShouldSendShutdown( int remoteId )
	{
		return m_lastMessages.TryGetValue( remoteId, out var last ) && last.Retry > 0;
	}

	public ERemoteCommand GetLastSendedCommand( int remoteId )
	{
		return m_lastCommands.TryGetValue( remoteId, out var command ) ? command : ERemoteCommand.CmdNone;
	}

	public void SetLastSendedCommand( int remoteId, ERemoteCommand command )
	{
		m_lastCommands[ remoteId ] = command;
	}
}
