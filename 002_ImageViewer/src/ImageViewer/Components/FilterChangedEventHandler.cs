namespace ImageViewer.Components
{
    /// <summary>
    /// Handler of FilterManager.FilterChanged.
    /// </summary>
    internal delegate void FilterChangedEventHandler(object sender, FilterChangedEventArgs e);
}
