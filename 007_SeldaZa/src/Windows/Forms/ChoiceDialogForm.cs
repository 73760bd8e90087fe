using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// The form of a ChoiceDialogLite: the ChoiceDlgForm of a ChoiceDialog built from the lite
	/// dialog's title and items. When it closes, the clicked item is marked Selected and the
	/// others are cleared, so a cancelled dialog leaves none selected.
	/// </summary>
	internal class ChoiceDialogForm : ChoiceDlgForm
	{
		private readonly ChoiceDialogLite choiceDialogLite;
		private readonly ChoiceDialog choiceDialog;

		public ChoiceDialogForm(ChoiceDialogLite choiceDialogLite) : this(choiceDialogLite, ToChoiceDialog(choiceDialogLite))
		{
		}

		private ChoiceDialogForm(ChoiceDialogLite choiceDialogLite, ChoiceDialog choiceDialog) : base(choiceDialog)
		{
			this.choiceDialogLite = choiceDialogLite;
			this.choiceDialog = choiceDialog;
		}

		private static ChoiceDialog ToChoiceDialog(ChoiceDialogLite choiceDialogLite)
		{
			ChoiceDialog choiceDialog = new ChoiceDialog { Title = choiceDialogLite.Title };
			foreach (ChoiceItem item in choiceDialogLite.Items)
			{
				choiceDialog.Items.Add(new ChoiceDialogItem(item.Description, item.Text));
			}
			return choiceDialog;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			for (int i = 0; i < choiceDialogLite.Items.Count; i++)
			{
				choiceDialogLite.Items[i].Selected = choiceDialog.Items[i].Checked;
			}
			base.OnFormClosed(e);
		}
	}
}
