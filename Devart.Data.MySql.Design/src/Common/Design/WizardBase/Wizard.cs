using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design.WizardBase
{
	/// <summary>
	/// Runs the pages of a wizard inside its WizardForm. Next and Back first let the current page
	/// refuse to be left, then show its neighbour; Next on the last page finishes the wizard.
	/// </summary>
	public class Wizard
	{
		protected ArrayList pages = new ArrayList();
		WizardPageBase current;
		WizardForm parent;

		public WizardForm Parent
		{
			get { return parent; }
			set
			{
				parent = value;
				parent.btNext.Click += new EventHandler(OnNextClick);
				parent.btBack.Click += new EventHandler(OnBackClick);
			}
		}

		public Button ButtonNext
		{
			get { return parent.btNext; }
		}

		public Button ButtonBack
		{
			get { return parent.btBack; }
		}

		public Button ButtonCancel
		{
			get { return parent.btCancel; }
		}

		public WizardPageBase Next(WizardPageBase page)
		{
			int index = pages.IndexOf(page) + 1;
			return index < pages.Count ? (WizardPageBase)pages[index] : null;
		}

		public WizardPageBase Previous(WizardPageBase page)
		{
			int index = pages.IndexOf(page) - 1;
			return index >= 0 ? (WizardPageBase)pages[index] : null;
		}

		protected DialogResult Run(WizardPageBase firstPage)
		{
			ShowPage(firstPage, true);
			try {
				return parent.ShowDialog();
			} finally {
				parent.Dispose();
			}
		}

		public virtual void Finish()
		{
		}

		void ShowPage(WizardPageBase page, bool forward)
		{
			// The page covers the form above the buttons; pages set their own captions on Next.
			ButtonNext.Text = "Next >";
			ButtonBack.Enabled = Previous(page) != null;
			page.Bounds = new Rectangle(0, 0, parent.ClientSize.Width, ButtonNext.Top - 8);
			parent.Controls.Add(page);
			if (current != null)
				parent.Controls.Remove(current);
			current = page;
			page.Activate(forward);
		}

		void OnNextClick(object sender, EventArgs e)
		{
			if (!current.Deactivate(true))
				return;
			WizardPageBase next = Next(current);
			if (next != null) {
				ShowPage(next, true);
			} else {
				Finish();
				parent.DialogResult = DialogResult.OK;
			}
		}

		void OnBackClick(object sender, EventArgs e)
		{
			if (current.Deactivate(false))
				ShowPage(Previous(current), false);
		}
	}
}
