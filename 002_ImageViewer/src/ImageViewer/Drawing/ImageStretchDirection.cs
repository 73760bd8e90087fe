namespace ImageViewer.Drawing
{
	/// <summary>Which way ImageStretcher may scale an image.</summary>
	public enum ImageStretchDirection
	{
		/// <summary>Up and down.</summary>
		Both
	}
}
