/*
 * Declares three callback types that take only an event-args object, with no sender argument as in
 * the usual event pattern.
 */
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public delegate void SButtonArrowRendererEventHandler(SButtonArrowRendererEventArgs e);

    public delegate void SButtonRendererEventHandler(SButtonRendererEventArgs e);

    public delegate void SButtonTextRendererEventHandler(SButtonTextRendererEventArgs e);
}
