namespace Dorleria.IA_Testing.Input
{
    /// <summary>
    /// Source of candidate answers: keyboard or handheld remotes.
    /// </summary>
    public enum EInputType
    {
        Keyboard,
        Rc,
        /// <summary>
        /// No input at all; the service never reports it, so any input type counts as one.
        /// </summary>
        None,
    }
}
