/*
 * A text box built on GrayedTextBoxBase that can host child controls, chiefly an optional 19x19
 * image button whose clicks go to OnImageButtonClicked. Toggling ShowImageButton creates or
 * disposes that button and shifts TextMargin by 18. OnControlAdded passes Selectable false to
 * StyleHelper for each child and pins it top-left, or top-right in right-to-left layout.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design;

namespace SeldaZa.Windows.Forms
{

	/// <summary>
	/// Provides textbox that allows developers to specify text display when that have no text.
	/// </summary>
	[DesignTimeVisibleAttribute( true )]
	[DescriptionAttribute( "Fournit une boite de texte offrant l'affichage d'un texte de remplacement lorsque la propriété Control.Text est vide ou nul." )]
	public class GrayedTextBoxNew : GrayedTextBoxBase, IContainerControl
	{

		System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Initializes a new instance of the GrayedTextbox class.
		/// </summary>
		public GrayedTextBoxNew()
		{

			// Double buffering is set before InitializeComponent, which attaches a tooltip
			// covering the whole control.
			SetStyle( ControlStyles.OptimizedDoubleBuffer, true );

			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip( this.components );

			this.SuspendLayout();
			// 
			// toolTip1
			// 
			this.toolTip1.SetToolTip( this, "Saisir votre texte ici ..." );
			this.ResumeLayout( false );

		}

		private System.Windows.Forms.Control activeControl;

		public Control ActiveControl
		{
			get { return activeControl; }
			// Acts only when value is one of this control's children, and then selects and focuses
			// this control itself. The activeControl field is not assigned.
			set
			{

				if ( this.Controls.Contains( value ) )
				{
					if ( CanSelect ) { Select(); }
					if ( CanFocus ) { Focus(); }
				}

			}
		}

		/// <summary>
		/// Same as the ActiveControl setter, but also reports whether the control was found among
		/// the children.
		/// </summary>
		public bool ActivateControl( Control active )
		{

			if ( this.Controls.Contains( active ) )
			{
				if ( CanSelect ) { Select(); }
				if ( CanFocus ) { Focus(); }
				return true;
			} else {
				return false;
			}

		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				activeControl = null;
				internalImageButton = null;
			}

			base.Dispose( disposing );
		}

		protected override void OnControlAdded( ControlEventArgs e )
		{

			if ( e.Control != null )
			{

				StyleHelper.SetStyle(
					ControlStyles.Selectable, false, e.Control
				);


				// A child lacking a Right anchor is re-anchored to Top and Right only, then placed
				// flush right. For example, Width 120 and a 19-pixel child give x = 101.
				if ( RightToLeft == RightToLeft.Yes )
				{

					if ( ( e.Control.Anchor & AnchorStyles.Right ) != AnchorStyles.Right )
					{
						e.Control.Anchor = ( AnchorStyles.Top | AnchorStyles.Right );
					}

					if ( e.Control.Location != new Point( Width - e.Control.Width, 0 ) )
					{
						e.Control.Location = new Point( Width - e.Control.Width, 0 );
					}

				} else {
					// Default
					if ( ( e.Control.Anchor & AnchorStyles.Left ) != AnchorStyles.Left )
					{
						e.Control.Anchor = ( AnchorStyles.Top | AnchorStyles.Left );
					}

					// The image button goes to (-1, -1), matching the location it is created with;
					// every other child goes to (0, 0).
					Point point = ( e.Control == internalImageButton ) ? new Point( -1, -1 ) : Point.Empty;

					if ( e.Control.Location != point )
					{
						e.Control.Location = point;
					}
				}

			}

			base.OnControlAdded( e );
		}

		#region Image button

		/// <summary>
		/// Gets or sets the image that is shown in the internal ImageButton.
		/// </summary>
		public override Image Image
		{
			get
			{
				return base.Image;
			}

			set
			{
				// Same-value assignments are skipped, and a new image is copied into the button
				// when it exists.
				if ( base.Image != value )
				{
					base.Image = value;

					if ( internalImageButton != null )
					{
						internalImageButton.Image = value;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the internal image button is visible.
		/// </summary>
		public override bool ShowImageButton
		{
			get
			{
				return base.ShowImageButton;
			}

			set
			{
				if ( base.ShowImageButton != value )
				{
					base.ShowImageButton = value;
					CreateImageButton( value );

					// Margin 0 becomes 18 when turned on and 0 again when turned off. A margin of
					// 5 stays 5 both ways, being neither at most 0 nor at least 18.
					if ( value && TextMargin <= 0 )
					{
						TextMargin = 18;
					}
					else if ( !value && TextMargin >= 18 )
					{
						TextMargin = TextMargin - 18;
					}
				}
			}
		}

		#endregion

		Button internalImageButton;

		void internalImageButton_Click( object sender, EventArgs e )
		{
			OnImageButtonClicked();
		}

		void CreateImageButton( bool value )
		{
			if ( value && internalImageButton == null )
			{
				internalImageButton = new Button()
				{
					BackColor = Color.Transparent,
					FlatStyle = FlatStyle.Flat,
					Location = new Point( -1, -1 ),
					Name = "internalImageButton",
					Size = new Size( 19, 19 ),
					TabStop = false,
					TabIndex = 0,
					UseVisualStyleBackColor = false
				};

				internalImageButton.FlatAppearance.BorderSize = 0;
				internalImageButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
				internalImageButton.FlatAppearance.MouseOverBackColor = Color.Transparent;

				if ( Image != null )
				{
					internalImageButton.Image = Image;
				}

				internalImageButton.Click += new EventHandler( this.internalImageButton_Click );

				// Adding the button to Controls runs OnControlAdded, which positions it.
				Controls.Add( internalImageButton );
			}
			else if ( !value && internalImageButton != null )
			{
				// The handler is detached and the field nulled, so a later enable builds a fresh
				// button.
				internalImageButton.Click -= new EventHandler( internalImageButton_Click );
				internalImageButton.Dispose();
				internalImageButton = null;
			}
		}
	}

}
