namespace ImageViewer.Drawing
{
	/// <summary>How ImageStretcher fits an image into its bounds.</summary>
	public enum ImageStretchMode
	{
		/// <summary>Keeps the image size.</summary>
		None,
		/// <summary>Scales to fit inside the bounds, keeping the aspect ratio.</summary>
		Uniform,
		/// <summary>Scales to cover the bounds, keeping the aspect ratio; the excess is clipped.</summary>
		UniformToFill,
		/// <summary>Stretches to the bounds, ignoring the aspect ratio.</summary>
		Fill
	}
}
