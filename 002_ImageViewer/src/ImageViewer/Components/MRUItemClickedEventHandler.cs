namespace ImageViewer.Components
{
    // MRU item clicked event handler
    internal delegate void MRUItemClickedEventHandler(object sender, MRUItemClickedEventArgs e);
}
