/*
 * Controller connection state: open, closed, or connection lost.
 */
namespace Dorleria.IA_Testing.RC_Controllers
{
    public enum ERCControllerState
    {
        Open,
        Close,
        LostConnect,
    }
}
