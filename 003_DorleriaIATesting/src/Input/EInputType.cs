namespace Dorleria.IA_Testing.Input
{
    /// <summary>
    /// Source of candidate answers: keyboard or handheld remotes.
    /// </summary>
    public enum EInputType
    {
        Keyboard,
        Rc,
    }
}
