/*
 * Holds a byte array as a value type, treating a null array as an empty package.
 */
using System;

namespace Dorleria.IA_Testing.RC_Controllers.Votum;

internal struct Package : ICloneable
{
	public Package( byte[] bytes )
	{
		m_bytes = bytes;
	}

	private byte[] m_bytes;

	public int Count => ( m_bytes == null ) ? 0 : m_bytes.Length;

	public byte[] Bytes
	{
		get => m_bytes;
		set => m_bytes = value;
	}

	public bool IsPresent() => Count > 0;
	public bool IsBlank() => Count == 0;

	/// <summary>
	/// Clone copies the array, while the constructor and the Bytes setter keep the array they are
	/// given.
	/// </summary>
	public object Clone()
	{
		return new Package( ( byte[] )m_bytes.Clone() );
	}
}
