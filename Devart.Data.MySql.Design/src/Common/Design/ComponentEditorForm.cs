using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Base of the design-time editor dialogs, with OK and Cancel buttons at the bottom right that
	/// the derived form may move. Init and InitializeForm run before the form is first shown, and
	/// OK closes the form only when AcceptChanges returns true.
	/// </summary>
	public class ComponentEditorForm : Form
	{
		protected Button btOK;
		protected Button btCancel;
		private object component;

		public ComponentEditorForm()
		{
			btOK = new Button();
			btOK.Name = "btOK";
			btOK.Text = "OK";
			btOK.Click += new EventHandler(btOK_Click);
			btCancel = new Button();
			btCancel.Name = "btCancel";
			btCancel.Text = "Cancel";
			btCancel.DialogResult = DialogResult.Cancel;
			ClientSize = new Size(496, 305);
			btOK.SetBounds(328, 272, 75, 23);
			btCancel.SetBounds(408, 272, 75, 23);
			btOK.Anchor = btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.Add(btOK);
			Controls.Add(btCancel);
			AcceptButton = btOK;
			CancelButton = btCancel;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		protected virtual object Component
		{
			get { return component; }
			set { component = value; }
		}

		protected virtual object Instance
		{
			get { return Component; }
		}

		protected bool Modified { get; set; }

		public virtual void EditComponent(IComponent component)
		{
			Component = component;
		}

		protected virtual void Init()
		{
		}

		protected virtual void InitializeForm()
		{
		}

		protected virtual bool AcceptChanges()
		{
			return true;
		}

		protected override void OnLoad(EventArgs e)
		{
			Init();
			InitializeForm();
			base.OnLoad(e);
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			if (AcceptChanges())
				DialogResult = DialogResult.OK;
		}
	}
}
