/*
 * Shows an error report dialog with an instruction line, a message, optional expanded text, a
 * collapsible box of error details and an optional footer with clickable links. Callers set the
 * text properties and icons, then show the form; each setter shows or hides its own control, so an
 * empty string hides that part of the layout. The details link and the footer toggle button drive
 * the visibility of the details box and footer panel through ShowErrorDetails and the expand
 * button's CheckedChanged handler. The Paint handler draws the button band and footer separator,
 * and a copy command puts all the text on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using SeldaZa;
using SeldaZa.IOShell;
using SeldaZa.Utils;

namespace SeldaZa.Windows.Forms
{
    [ToolboxItem( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class ReportErrorForm : Form
    {
        /// <summary>
        /// Draws the button band and footer separator in pageLayout_Paint.
        /// </summary>
        private VistaDialogRenderer renderer = new VistaDialogRenderer();
        private MessageBoxIcon mDialogIcon;
        private Icon mCustomDialogIcon;
        /// <summary>
        /// Remembers whether details were requested, apart from whether the box is shown, so that
        /// ErrorDetails can reopen the box when new text arrives.
        /// </summary>
        private bool showErrorDetails = false;
        /// <summary>
        /// Copy of the footer links passed to SetLinkAreas, used by footerLabel_LinkClicked to map
        /// a clicked start and length back to a Uri.
        /// </summary>
        private List<ReportErrorLinkArea> linkAreas;

        public ReportErrorForm()
        {
            InitializeComponent();
            // Column 0 holds only the icon, so it collapses to zero width while the icon is
            // hidden; instructionIcon_VisibleChanged keeps this in step afterwards.
            if( !instructionIcon.Visible )
            {
                pageLayout.ColumnStyles[0].Width = 0;
            }
            else
            {
                pageLayout.ColumnStyles[0].Width = instructionIcon.Width + instructionIcon.Padding.Horizontal;
            }

            StyleHelper.SetSelectable( false, pageLayout );
            StyleHelper.EnableDoubleBuffering( pageLayout );
            // Clearing each text replaces the designer placeholders and runs the setters, which
            // hide the expanded label, the details link and the footer toggle until real text is
            // set.
            Text = string.Empty;
            Instruction = string.Empty;
            Message = string.Empty;
            ExpandedMessage = string.Empty;
            ErrorDetails = string.Empty;
            FooterMessage = string.Empty;
            if( SeldaZaEnvironment.OSVersion.IsRunningOnWindows )
            {
                RTBContextMenuGenerator.GenerateSystem( richTextBox1 );
            }
            else
            {
                RTBContextMenuGenerator.Generate( richTextBox1 );
            }
        }

        [DefaultValue( true)]
        [Category( "Behavior" )]
        public bool AllowToggleFooter
        {
            get
            {
                return expandButton1.Visible;
            }
            set
            {
                // FooterMessage also sets this visibility, so setting a footer message afterwards
                // overrides this value.
                if( expandButton1.Visible != value )
                {
                    expandButton1.Visible = value;
                }
            }
        }
        [DefaultValue( typeof( Icon ), null )]
        public Icon CustomDialogIcon
        {
            get
            {
                return mCustomDialogIcon;
            }
            set
            {
                // Setting the custom icon takes precedence over DialogIcon in SetDialogIcon
                // whenever it is non-null and has a non-empty size.
                if( mCustomDialogIcon != value )
                {
                    mCustomDialogIcon = value;
                    SetDialogIcon();
                }
            }
        }
        [DefaultValue( typeof( MessageBoxIcon ), "None" )]
        public MessageBoxIcon DialogIcon
        {
            get
            {
                return mDialogIcon;
            }
            set
            {
                if( mDialogIcon != value )
                {
                    mDialogIcon = value;
                    SetDialogIcon();
                }
            }
        }
        [DefaultValue( "{$errordetails}" )]
        public string ErrorDetails
        {
            get
            {
                return richTextBox1.Text;
            }
            set
            {
                // The details link is offered only when there is text; empty text also closes the
                // box, while new text reopens it if details were already requested.
                richTextBox1.Text = value;
                lnkShowErrorDetails.Visible = !string.IsNullOrEmpty( value );
                if( richTextBox1.Visible && string.IsNullOrEmpty( value ) )
                {
                    richTextBox1.Visible = false;
                }
                else if( showErrorDetails && !richTextBox1.Visible && !string.IsNullOrEmpty( value ) )
                {
                    richTextBox1.Visible = true;
                }
            }
        }

        [DefaultValue( "{$expanded}" )]
        public string ExpandedMessage
        {
            get
            {
                return expandedLabel.Text;
            }
            set
            {
                if( expandedLabel.Text != value )
                {
                    expandedLabel.Text = value;
                    // An empty string hides the label, so its row takes no space.
                    expandedLabel.Visible = !string.IsNullOrEmpty( value );
                }
            }
        }

        [DefaultValue( "{$footer}" )]
        public string FooterMessage
        {
            get
            {
                return footerLabel.Text;
            }
            set
            {
                if( footerLabel.Text != value )
                {
                    footerLabel.Text = value;
                    // The footer toggle appears only when there is footer text to reveal.
                    expandButton1.Visible = !string.IsNullOrEmpty( value );
                }
            }
        }

        [DefaultValue( "{$instruction}" )]
        public string Instruction
        {
            get
            {
                return instructionLabel.Text;
            }
            set
            {
                if( instructionLabel.Text != value )
                {
                    instructionLabel.Text = value;
                }
            }
        }

        [DefaultValue( "{$content}" )]
        public string Message
        {
            get
            {
                return messageLabel.Text;
            }
            set
            {
                if( messageLabel.Text != value )
                {
                    messageLabel.Text = value;
                }
            }
        }
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool ShowFooter
        {
            get
            {
                return footerLayout.Visible;
            }
            set
            {
                // Has no effect while the toggle button is hidden. Setting Checked also raises
                // expandButton1_CheckedChanged, which re-applies the footer visibility and relays
                // the layout.
                if( expandButton1.Visible )
                {
                    if( footerLayout.Visible != value )
                    {
                        footerLayout.Visible = value;
                    }
                    if( expandButton1.Checked != value )
                    {
                        expandButton1.Checked = value;
                    }
                }
            }
        }
        [DefaultValue( false )]
        [Category( "Behavior" )]
        public bool ShowErrorDetails
        {
            get
            {
                return showErrorDetails;
            }
            set
            {
                // The box is toggled only while the details link is visible, meaning there is
                // detail text; otherwise only the requested state is stored. The link caption
                // follows the box's actual visibility.
                if( richTextBox1.Visible != value )
                {
                    showErrorDetails = value;
                    if( lnkShowErrorDetails.Visible )
                    {
                        richTextBox1.Visible = value;
                    }
                    if( richTextBox1.Visible )
                    {
                        lnkShowErrorDetails.Text = "Masquer les détails";
                    }
                    else
                    {
                        lnkShowErrorDetails.Text = "Afficher les détails de l'erreur";
                    }
                    // Resets the link area to span the whole new caption so that the full text
                    // stays clickable after its length changes.
                    lnkShowErrorDetails.LinkArea = new LinkArea( 0, lnkShowErrorDetails.Text.Length );
                }
            }
        }


        public event EventHandler CancelReportClick;
        private void OnCancelReportClick()
        {
            // Null when no handler is attached, so the event is raised only when someone listens.
            if( CancelReportClick != null )
            {
                CancelReportClick( this, EventArgs.Empty );
            }
        }


        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );
            // Replaces the designer's 12.25 point size with 11 points, keeping the font family.
            instructionLabel.Font = new Font( instructionLabel.Font.FontFamily, 11f );
            // Adds the copy command, handled by miCopyToClipboard_Click, to the page layout.
            FormCaptureToBitmapHelper.GenerateContext( this, pageLayout, this.miCopyToClipboard_Click );
            if( SizeGripStyle != SizeGripStyle.Hide )
            {
                // With Show the grip corner is always reserved; with Auto only for a modal form;
                // in both cases only for a sizable border. The designer's FixedDialog border skips
                // this unless a caller changes it.
                if( ( Modal && SizeGripStyle == SizeGripStyle.Auto ) || SizeGripStyle == SizeGripStyle.Show )
                {
                    if( FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.SizableToolWindow )
                    {
                        ExcludeSizeGripRegion();
                        // The corner moves when the layout resizes, so the excluded region is
                        // rebuilt on each resize.
                        pageLayout.Resize += new EventHandler( pageLayout_Resize );
                    }
                }
            }
        }
        protected override void OnShown( EventArgs e )
        {
            base.OnShown( e );
        }

        private void btnCancel_Click( object sender, EventArgs e )
        {
            OnCancelReportClick();
        }
        private void expandButton1_CheckedChanged( object sender, EventArgs e )
        {
            if( footerLabel.Visible != expandButton1.Checked )
            {
                // Shows or hides the footer panel to match the toggle's checked state, then relays
                // pageLayout so the rows below close up or open.
                footerLayout.Visible = expandButton1.Checked;
            }
            pageLayout.PerformLayout( footerLayout, null );
        }

        private void instructionIcon_VisibleChanged( object sender, EventArgs e )
        {
            if( !instructionIcon.Visible )
            {
                pageLayout.ColumnStyles[0].Width = 0;
            }
            else
            {
                pageLayout.ColumnStyles[0].Width = instructionIcon.Width + instructionIcon.Padding.Horizontal;
            }
        }

        private void lnkShowErrorDetails_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            ShowErrorDetails = !ShowErrorDetails;
        }

        /// <summary>
        /// Each non-empty section is indented four spaces and its line feeds become CRLF plus the
        /// same indent, for example "a\nb" becomes "    a\r\n    b". Instruction and message
        /// sections end with a blank line.
        /// </summary>
        private void miCopyToClipboard_Click( object sender, EventArgs e )
        {
            var log = new StringBuilder();
            log.AppendFormat( "Titre : {0}\r\n", Text);
            log.AppendFormat( "Texte :\r\n{0}{1}{2}{3}\r\n",
                !string.IsNullOrEmpty( instructionLabel.Text ) ? "    " + instructionLabel.Text.Replace( "\n", "\r\n    " ) + "\r\n\r\n" : string.Empty,
                !string.IsNullOrEmpty( messageLabel.Text ) ? "    " + messageLabel.Text.Replace( "\n", "\r\n    " ) + "\r\n\r\n" : string.Empty,
                !string.IsNullOrEmpty( expandedLabel.Text ) ? "    " + expandedLabel.Text.Replace( "\n", "\r\n    " ) : string.Empty,
                !string.IsNullOrEmpty( ErrorDetails ) ? "    " + ErrorDetails.Replace( "\n", "\r\n    " ) : string.Empty,
                !string.IsNullOrEmpty( footerLabel.Text ) ? "    " + footerLabel.Text.Replace( "\n", "\r\n    " ) : string.Empty );

            Clipboard.SetText( log.ToString() );
        }

        private void pageLayout_Paint( object sender, PaintEventArgs e )
        {
            if( buttonLayout.Visible )
            {
                // The band runs from 6 pixels above the button row to the bottom; with the
                // designer sizes this is 364 - 299 + 6 = 71 pixels high.
                renderer.DrawBackground( e.Graphics, pageLayout.ClientRectangle, pageLayout.ClientSize.Height - buttonLayout.Top + 6 );
            }
            if( footerLayout.Visible )
            {
                // The separator runs across the full width, 9 pixels above the footer panel; with
                // the footer at (10, 338) it goes from (0, 329) to (428, 329).
                renderer.DrawFooterBackground( e.Graphics,
                    Point.Add( footerLayout.Location, new Size( -footerLayout.Location.X, -9 ) ),
                    Point.Add( footerLayout.Location, new Size( pageLayout.ClientSize.Width, -9 ) ) );
            }
        }
        private void pageLayout_Resize( object sender, EventArgs e )
        {
            ExcludeSizeGripRegion();
        }

        protected override void OnFormClosed( FormClosedEventArgs e )
        {
            // Any result other than None or OK is turned into OK, so closing with the Cancel-bound
            // button or Escape still reports OK to the caller.
            if( DialogResult != DialogResult.None && DialogResult != DialogResult.OK )
            {
                DialogResult = DialogResult.OK;
            }
            base.OnFormClosed( e );
        }

        private void ExcludeSizeGripRegion()
        {
            // A 15 by 15 square in the bottom-right corner; for a 418 by 364 client area it starts
            // at (403, 349). Removing it from pageLayout's region stops the panel from painting
            // over that corner.
            var sizeGripRect = new Rectangle(
                Point.Subtract( new Point( this.ClientSize ),
                new Size( 15, 15 ) ), new Size( 15, 15 ) );
            var formRegion = new Region( this.ClientRectangle );

            formRegion.Exclude( sizeGripRect );
            pageLayout.Region = formRegion;
        }

        public void FormatErrorDetails()
        {
            var text = this.ErrorDetails;
            try
            {
                if( !string.IsNullOrEmpty( text ) && !string.IsNullOrEmpty( text ) )
                {
                    // Match offsets are taken from this copy without carriage returns and then
                    // applied as selection positions in the control's own text.
                    text = text.Replace( "\r", string.Empty );

                    // Matches a "dans " prefix followed by a drive-letter path ending in a .cs
                    // file name, with an optional ":ligne" and number of up to six digits; the
                    // path is shown underlined in the hot-track color and the number in bold.
                    var reg = new Regex( @"((?<Prefix>dans )(?<FullPath>(?<Folder>[A-Z]:\\(.*?\\)*?)(?<FileName>[^\\\r\n]*\.cs))(?<line>:ligne (?<lineid>[0-9]{1,6}))?)" );
                    foreach( Match match in reg.Matches( text ) )
                    {
                        if( match.Success )
                        {
                            richTextBox1.Select( match.Groups["FullPath"].Index, match.Groups["FullPath"].Length );
                            richTextBox1.SelectionColor = SystemColors.HotTrack;
                            richTextBox1.SelectionFont = new Font( richTextBox1.Font, this.Font.Style | FontStyle.Underline );

                            // When no line number follows, the lineid group is unmatched with
                            // index and length zero, so this selection is empty.
                            richTextBox1.Select( match.Groups["lineid"].Index, match.Groups["lineid"].Length );
                            richTextBox1.SelectionFont = new Font( richTextBox1.Font, this.Font.Style | FontStyle.Bold );
                        }
                    }
                    // Collapses the selection to the start so that no text is left highlighted.
                    richTextBox1.Select( 0, 0 );
                }
            }
            catch { }
        }

        public void SetLinkAreas( params ReportErrorLinkArea[] links )
        {
            // Clears earlier links first; a null argument leaves the footer with no links and the
            // stored list empty.
            footerLabel.LinkArea = new LinkArea( 0, 0 );
            footerLabel.Links.Clear();
            if( linkAreas != null )
            {
                linkAreas.Clear();
            }

            if( links == null )
            {
                return;
            }

            foreach( var l in links )
            {
                // Each link is registered by start and length only; its Uri is looked up from
                // linkAreas when clicked.
                footerLabel.Links.Add( l.Start, l.Length );
            }

            if( links != null )
            {
                linkAreas = new List<ReportErrorLinkArea>( links );
            }
            else
            {
                linkAreas = null;
            }
        }

        private void SetDialogIcon()
        {
            // The custom icon wins over the standard one; with neither, the icon is hidden and its
            // size zeroed, which also collapses column 0 through instructionIcon_VisibleChanged.
            if( CustomDialogIcon != null && CustomDialogIcon.Size != Size.Empty )
            {
                instructionIcon.Size = new Size( 32, 32 );
                instructionIcon.Margin = new Padding( 0, 0, 10, 0 );
                instructionIcon.Visible = true;
                instructionIcon.Image = CustomDialogIcon.ToBitmap();
            }
            else if( DialogIcon != MessageBoxIcon.None )
            {
                instructionIcon.Size = new Size( 32, 32 );
                instructionIcon.Margin = new Padding( 0, 0, 10, 0 );
                instructionIcon.Visible = true;
                instructionLabel.Visible = !string.IsNullOrEmpty( Instruction );

                // Information, Error, Stop and Warning share values with Asterisk, Hand and
                // Exclamation, so these cases cover every MessageBoxIcon other than None.
                switch( DialogIcon )
                {
                    case MessageBoxIcon.Asterisk:
                        instructionIcon.Image = SystemIcons.Asterisk.ToBitmap();
                        break;
                    case MessageBoxIcon.Hand:
                        instructionIcon.Image = SystemIcons.Error.ToBitmap();
                        break;
                    case MessageBoxIcon.Exclamation:
                        instructionIcon.Image = SystemIcons.Exclamation.ToBitmap();
                        break;
                    case MessageBoxIcon.Question:
                        instructionIcon.Image = SystemIcons.Question.ToBitmap();
                        break;
                }
            }
            else
            {
                instructionIcon.Size = Size.Empty;
                instructionIcon.Margin = new Padding( 0, 0, 10, 0 );
                instructionIcon.Visible = false;
            }
            // Relays both the icon and label rows so that the new icon size and visibility take
            // effect at once.
            pageLayout.PerformLayout( instructionIcon, "" );
            pageLayout.PerformLayout( instructionLabel, "" );
        }

        private void footerLabel_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            // Only left clicks on links with a length act. The first stored link with the same
            // start and length decides: an empty or non-absolute Uri ends the search without
            // opening anything.
            if( e.Button == MouseButtons.Left && e.Link.Length > 0 )
            {
                foreach( var l in linkAreas )
                {
                    if( l.Start == e.Link.Start && l.Length == e.Link.Length )
                    {
                        if( string.IsNullOrEmpty( l.Uri ) || !Uri.IsWellFormedUriString( l.Uri, UriKind.Absolute ) )
                        {
                            break;
                        }
                        Browse.OpenUrl( l.Uri, Browse.HandleError.Hide );
                        return;
                    }
                }
            }
        }
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Lays out pageLayout as two columns and seven rows: instruction, message, expanded text,
        /// details link, details box, buttons and footer, with the icon spanning the first five
        /// rows in column 0. The single button returns Cancel and is also the form's CancelButton,
        /// so Escape triggers it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pageLayout = new System.Windows.Forms.TableLayoutPanel();
            this.footerLayout = new System.Windows.Forms.TableLayoutPanel();
            this.footerIcon = new System.Windows.Forms.PictureBox();
            this.footerLabel = new System.Windows.Forms.LinkLabelv3();
            this.instructionIcon = new System.Windows.Forms.PictureBox();
            this.instructionLabel = new System.Windows.Forms.Label();
            this.messageLabel = new System.Windows.Forms.Label();
            this.buttonLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.expandButton1 = new SeldaZa.Windows.Forms.ExpandButton();
            this.expandedLabel = new System.Windows.Forms.LinkLabelv3();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.lnkShowErrorDetails = new System.Windows.Forms.LinkLabelv3();
            this.marqueeTimer = new System.Windows.Forms.Timer(this.components);
            this.pageLayout.SuspendLayout();
            this.footerLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.footerIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.instructionIcon)).BeginInit();
            this.buttonLayout.SuspendLayout();
            this.SuspendLayout();
            // pageLayout
            this.pageLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pageLayout.AutoSize = true;
            this.pageLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pageLayout.BackColor = System.Drawing.SystemColors.Window;
            this.pageLayout.ColumnCount = 2;
            this.pageLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pageLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pageLayout.Controls.Add(this.footerLayout, 0, 6);
            this.pageLayout.Controls.Add(this.instructionIcon, 0, 0);
            this.pageLayout.Controls.Add(this.instructionLabel, 1, 0);
            this.pageLayout.Controls.Add(this.messageLabel, 1, 1);
            this.pageLayout.Controls.Add(this.buttonLayout, 0, 5);
            this.pageLayout.Controls.Add(this.expandedLabel, 1, 2);
            this.pageLayout.Controls.Add(this.richTextBox1, 1, 4);
            this.pageLayout.Controls.Add(this.lnkShowErrorDetails, 1, 3);
            this.pageLayout.Location = new System.Drawing.Point(0, 0);
            this.pageLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pageLayout.Name = "pageLayout";
            this.pageLayout.Padding = new System.Windows.Forms.Padding(10);
            this.pageLayout.RowCount = 7;
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.Size = new System.Drawing.Size(418, 364);
            this.pageLayout.TabIndex = 7;
            this.pageLayout.Paint += new System.Windows.Forms.PaintEventHandler(this.pageLayout_Paint);
            // footerLayout
            this.footerLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.footerLayout.AutoSize = true;
            this.footerLayout.BackColor = System.Drawing.SystemColors.Control;
            this.footerLayout.ColumnCount = 2;
            this.pageLayout.SetColumnSpan(this.footerLayout, 2);
            this.footerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.footerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.footerLayout.Controls.Add(this.footerIcon, 0, 0);
            this.footerLayout.Controls.Add(this.footerLabel, 1, 0);
            this.footerLayout.Location = new System.Drawing.Point(10, 338);
            this.footerLayout.Margin = new System.Windows.Forms.Padding(0, 16, 0, 0);
            this.footerLayout.Name = "footerLayout";
            this.footerLayout.RowCount = 1;
            this.footerLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.footerLayout.Size = new System.Drawing.Size(398, 16);
            this.footerLayout.TabIndex = 9;
            this.footerLayout.Visible = false;
            // footerIcon
            this.footerIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.footerIcon.Location = new System.Drawing.Point(0, 0);
            this.footerIcon.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.footerIcon.Name = "footerIcon";
            this.footerIcon.Size = new System.Drawing.Size(16, 16);
            this.footerIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.footerIcon.TabIndex = 4;
            this.footerIcon.TabStop = false;
            // footerLabel
            this.footerLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.footerLabel.AutoSize = true;
            this.footerLabel.HoverLinkColor = System.Drawing.SystemColors.HotTrack;
            this.footerLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.footerLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.footerLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.footerLabel.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.footerLabel.Location = new System.Drawing.Point(22, 1);
            this.footerLabel.Name = "footerLabel";
            this.footerLabel.Size = new System.Drawing.Size(48, 13);
            this.footerLabel.TabIndex = 5;
            this.footerLabel.Text = "{$footer}";
            this.footerLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.footerLabel_LinkClicked);
            // instructionIcon
            this.instructionIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.instructionIcon.Location = new System.Drawing.Point(10, 10);
            this.instructionIcon.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.instructionIcon.Name = "instructionIcon";
            this.pageLayout.SetRowSpan(this.instructionIcon, 5);
            this.instructionIcon.Size = new System.Drawing.Size(32, 32);
            this.instructionIcon.TabIndex = 4;
            this.instructionIcon.TabStop = false;
            this.instructionIcon.Visible = false;
            this.instructionIcon.VisibleChanged += new System.EventHandler(this.instructionIcon_VisibleChanged);
            // instructionLabel
            this.instructionLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.instructionLabel.AutoSize = true;
            this.instructionLabel.Font = new System.Drawing.Font("Segoe UI", 12.25F);
            this.instructionLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.instructionLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.instructionLabel.Location = new System.Drawing.Point(55, 10);
            this.instructionLabel.MinimumSize = new System.Drawing.Size(0, 32);
            this.instructionLabel.Name = "instructionLabel";
            this.instructionLabel.Size = new System.Drawing.Size(110, 32);
            this.instructionLabel.TabIndex = 5;
            this.instructionLabel.Text = "{$instruction}";
            this.instructionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // messageLabel
            this.messageLabel.AutoSize = true;
            this.messageLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.messageLabel.Location = new System.Drawing.Point(55, 52);
            this.messageLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(57, 13);
            this.messageLabel.TabIndex = 6;
            this.messageLabel.Text = "{$content}";
            // buttonLayout
            this.buttonLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonLayout.AutoSize = true;
            this.buttonLayout.BackColor = System.Drawing.SystemColors.Control;
            this.buttonLayout.ColumnCount = 3;
            this.pageLayout.SetColumnSpan(this.buttonLayout, 2);
            this.buttonLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.buttonLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonLayout.Controls.Add(this.btnCancel, 2, 0);
            this.buttonLayout.Controls.Add(this.expandButton1, 0, 0);
            this.buttonLayout.Location = new System.Drawing.Point(10, 299);
            this.buttonLayout.Margin = new System.Windows.Forms.Padding(0, 13, 0, 0);
            this.buttonLayout.Name = "buttonLayout";
            this.buttonLayout.RowCount = 1;
            this.buttonLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.buttonLayout.Size = new System.Drawing.Size(398, 23);
            this.buttonLayout.TabIndex = 7;
            // btnCancel
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnCancel.Location = new System.Drawing.Point(323, 0);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Ok";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // expandButton1
            this.expandButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.expandButton1.AutoSize = true;
            this.expandButton1.Location = new System.Drawing.Point(0, 3);
            this.expandButton1.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.expandButton1.Name = "expandButton1";
            this.expandButton1.Size = new System.Drawing.Size(65, 20);
            this.expandButton1.TabIndex = 2;
            this.expandButton1.Text = "Détails";
            this.expandButton1.UseVisualStyleBackColor = true;
            this.expandButton1.Visible = false;
            this.expandButton1.CheckedChanged += new System.EventHandler(this.expandButton1_CheckedChanged);
            // expandedLabel
            this.expandedLabel.AutoSize = true;
            this.expandedLabel.HoverLinkColor = System.Drawing.SystemColors.HotTrack;
            this.expandedLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.expandedLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.expandedLabel.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.expandedLabel.Location = new System.Drawing.Point(55, 75);
            this.expandedLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.expandedLabel.Name = "expandedLabel";
            this.expandedLabel.Size = new System.Drawing.Size(68, 13);
            this.expandedLabel.TabIndex = 0;
            this.expandedLabel.Text = "{$expanded}";
            this.expandedLabel.Visible = false;
            // richTextBox1
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.BackColor = System.Drawing.SystemColors.Window;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Location = new System.Drawing.Point(58, 121);
            this.richTextBox1.Margin = new System.Windows.Forms.Padding(6, 10, 3, 3);
            this.richTextBox1.MaximumSize = new System.Drawing.Size(0, 162);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(347, 162);
            this.richTextBox1.TabIndex = 12;
            this.richTextBox1.Text = "{$errordetails}";
            this.richTextBox1.Visible = false;
            // lnkShowErrorDetails
            this.lnkShowErrorDetails.AutoSize = true;
            this.lnkShowErrorDetails.HoverLinkColor = System.Drawing.SystemColors.HotTrack;
            this.lnkShowErrorDetails.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkShowErrorDetails.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.lnkShowErrorDetails.Location = new System.Drawing.Point(55, 98);
            this.lnkShowErrorDetails.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.lnkShowErrorDetails.Name = "lnkShowErrorDetails";
            this.lnkShowErrorDetails.Size = new System.Drawing.Size(141, 13);
            this.lnkShowErrorDetails.TabIndex = 14;
            this.lnkShowErrorDetails.TabStop = true;
            this.lnkShowErrorDetails.Text = "Afficher les détails de l\'erreur";
            this.lnkShowErrorDetails.Visible = false;
            this.lnkShowErrorDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkShowErrorDetails_LinkClicked);
            // ReportErrorForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(418, 364);
            this.Controls.Add(this.pageLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportErrorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ReportErrorForm";
            this.pageLayout.ResumeLayout(false);
            this.pageLayout.PerformLayout();
            this.footerLayout.ResumeLayout(false);
            this.footerLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.footerIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.instructionIcon)).EndInit();
            this.buttonLayout.ResumeLayout(false);
            this.buttonLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private IContainer components;
        private TableLayoutPanel footerLayout;
        private PictureBox footerIcon;
        private LinkLabelv3 footerLabel;
        private PictureBox instructionIcon;
        private Label messageLabel;
        private TableLayoutPanel buttonLayout;
        private LinkLabelv3 expandedLabel;
        private Button btnCancel;
        private TableLayoutPanel pageLayout;
        private Label instructionLabel;
        private Timer marqueeTimer;
        private ExpandButton expandButton1;
        /// <summary>
        /// Read-only box holding the error details, capped at 162 pixels high and hidden until
        /// details are shown.
        /// </summary>
        private RichTextBox richTextBox1;
        private LinkLabelv3 lnkShowErrorDetails;
    }
}
