namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Parts of the TOOLTIP visual style class (uxtheme TTP_*).
    /// </summary>
    public enum ToolTipPart
    {
        Standard = 1,
        StandardTitle = 2,
        Balloon = 3,
        BalloonTitle = 4,
        Close = 5
    }

    /// <summary>
    /// States of the standard tooltip part (uxtheme TTSS_*).
    /// </summary>
    public enum ToolTipStandardState
    {
        Normal = 1,
        Link = 2
    }
}
