/*
 * Wraps a button type and renders it as long or short text.
 */
using ConnectionClass;
using System.Linq;

namespace Dorleria.IA_Testing.RC_Controllers.Votum;

public class Button
{
	private EButtonType m_type;

	public Button( EButtonType type )
	{
		m_type = type;
	}

	public EButtonType Type => m_type;

	/// <summary>
	/// Types with enum values 1 to 10 count as number buttons.
	/// </summary>
	public bool IsNumber()
	{
		return ( int )m_type >= 1 && ( int )m_type <= 10;
	}

	/// <summary>
	/// Number buttons show the last character of their enum name. Pause, Stat and Esc map to single
	/// symbols, and all other types show the full name.
	/// </summary>
	public string ToShortString()
	{
		if ( IsNumber() )
		{
			return ToString().Last().ToString();
		}

		if ( m_type == EButtonType.Pause ) return "=";
		if ( m_type == EButtonType.Stat ) return "?";
		if ( m_type == EButtonType.Esc ) return ".";

		return ToString();
	}

	public override string ToString()
	{
		return System.Enum.GetName( typeof( EButtonType ), Type );
	}

}
