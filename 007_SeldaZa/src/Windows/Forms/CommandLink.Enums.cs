namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// The checked state and mouse state of a <see cref="CommandLink"/>.
    /// </summary>
    public enum CommandLinkState
    {
        UncheckedNormal,
        UncheckedHot,
        UncheckedPressed,
        UncheckedDisabled,
        CheckedNormal,
        CheckedHot,
        CheckedPressed,
        CheckedDisabled
    }
}
