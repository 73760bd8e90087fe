/*
 * Paints the visual-style background of the rebar bar element through static helpers that share
 * one lazily created VisualStyleRenderer per thread. Each public method first checks
 * RenderWithVisualStyles; when it is false, the draw methods paint nothing and
 * IsBackgroundPartiallyTransparent returns false. Every public method calls InitializeRenderer
 * before using the renderer.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;

namespace SeldaZa.Windows.Forms
{
	public class RebarBackgroundRenderer
	{
		private RebarBackgroundRenderer()
		{

		}

		/// <summary>
		/// ThreadStatic gives each thread its own renderer. It is null on a thread until that
		/// thread's first call to InitializeRenderer.
		/// </summary>
		[ThreadStatic]
		private static VisualStyleRenderer visualStyleRenderer = null;

		private static bool renderMatchingApplicationState = true;
		public static bool RenderMatchingApplicationState
		{
			get
			{
				return renderMatchingApplicationState;
			}
			set
			{
				renderMatchingApplicationState = value;
			}
		}

		/// <summary>
		/// True when matching is switched off, which forces visual styles; otherwise it follows
		/// Application.RenderWithVisualStyles.
		/// </summary>
		private static bool RenderWithVisualStyles
		{
			get
			{
				return (!renderMatchingApplicationState || System.Windows.Forms.Application.RenderWithVisualStyles);
			}
		}

		public static void DrawRebarBackground(Graphics g, Rectangle bounds)
		{
			if (RebarBackgroundRenderer.RenderWithVisualStyles)
			{
				InitializeRenderer();
				visualStyleRenderer.DrawBackground(g, bounds);
				
			}
		}

		public static void DrawRebarBackground(Graphics g, Rectangle bounds, Rectangle clipRectangle)
		{
			if (RebarBackgroundRenderer.RenderWithVisualStyles)
			{
				InitializeRenderer();		
				visualStyleRenderer.DrawBackground(g, bounds, clipRectangle);
			}
		}

		public static void DrawParentBackground(Graphics g, Rectangle bounds, Control childControl)
		{
			if (RebarBackgroundRenderer.RenderWithVisualStyles)
			{
				InitializeRenderer();
				visualStyleRenderer.DrawParentBackground(g, bounds, childControl);				
			}
		}

		/// <summary>
		/// Builds the renderer on a thread's first call. Later calls reset its parameters so each
		/// draw targets the rebar bar element.
		/// </summary>
		private static void InitializeRenderer()
		{
			if (visualStyleRenderer == null)
			{
				visualStyleRenderer = new VisualStyleRenderer(VisualStyleElementEx.Rebar.Bar.Normal);
			}
			else
			{
				visualStyleRenderer.SetParameters(VisualStyleElementEx.Rebar.Bar.Normal);
			}
		}



		public static bool IsBackgroundPartiallyTransparent()
		{
			if (RebarBackgroundRenderer.RenderWithVisualStyles)
			{
				InitializeRenderer();
				return visualStyleRenderer.IsBackgroundPartiallyTransparent();
			}
			else
			{
				return false;
			}
		}
	}
}
