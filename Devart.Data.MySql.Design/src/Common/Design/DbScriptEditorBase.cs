/*
 * Edits a DbScript component at design time in a dialog with Execute, Open and Save toolbar
 * buttons. EditComponent copies the component into a separate working script through CopyScript,
 * swaps the placeholder RichTextBox for the editor returned by GetEditor, and loads the text into
 * it. Edits stay in the working copy until AcceptChanges copies them back onto the component.
 * Editor text reaches Script.ScriptText when the editor loses focus and just before execution.
 * Derived classes supply the working script through CreateScript, along with the provider name and
 * the connection helper.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Text;

namespace Devart.Common.Design
{
	internal abstract class DbScriptEditorBase : ComponentEditorForm
	{
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.ToolBarButton btOpen;
		private System.Windows.Forms.ToolBarButton btSave;
		private System.Windows.Forms.ToolBarButton btExecute;
		protected System.Windows.Forms.Control ScriptEditor;
		private System.Windows.Forms.ImageList imageList;
		private System.ComponentModel.IContainer components;
		protected DbScript Script;
		private DbScript sourceScript;
		private object componentSite;

		protected abstract ConnectionHelperService CreateConnectionHelper();
		protected abstract string ProviderName { get; }

		public DbScriptEditorBase()
			: base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent. The base CreateScript returns null, so a derived
			// override supplies the working copy that the rest of the class reads.
			Script = CreateScript();
		}

		/// <summary>
		/// Copies anchor, font, location, name, size and tab order from the current editor onto the
		/// new one, and rewires the Leave and TextChanged handlers, because a freshly created
		/// control carries none of them.
		/// </summary>
		private void ReplaceEditor()
		{
			Controls.Remove(ScriptEditor);
			Control textEditor = GetEditor();
			textEditor.Anchor = ScriptEditor.Anchor;
			textEditor.Font = (Font)ScriptEditor.Font.Clone();
			textEditor.Location = ScriptEditor.Location;
			textEditor.Name = ScriptEditor.Name;
			textEditor.Size = ScriptEditor.Size;
			textEditor.TabIndex = ScriptEditor.TabIndex;
			textEditor.Leave += new EventHandler(txtSql_Leave);
			textEditor.TextChanged += new EventHandler(ModifiedChanged);
			ScriptEditor.Dispose();
			ScriptEditor = textEditor;
			// Moving the top down one pixel and shrinking the height by one keeps the bottom edge
			// in place: top 25 and height 240 become 26 and 239, which still end at 265.
			textEditor.Top = textEditor.Top + 1;
			textEditor.Height = textEditor.Height - 1;
			Controls.Add(ScriptEditor);
		}

		private Control GetEditor()
		{
			// When provider tools are available, the editor is built around the source script's
			// connection, or null if there is no source yet; otherwise a plain RichTextBox without
			// word wrap is used.
			if (DatabaseTools.IsProviderToolsReady((IServiceProvider)componentSite, ProviderName))
				return DatabaseTools.CreateEditorControl(sourceScript != null ? sourceScript.Connection : null, (IServiceProvider)componentSite, ProviderName);
			else
			{
				RichTextBox textBox = new RichTextBox();
				textBox.WordWrap = false;
				return textBox;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Methods
		protected virtual DbScript CreateScript()
		{
			return null;
		}

		/// <summary>
		/// Used in both directions: from the component to the working copy in EditComponent, and
		/// from the working copy back to the component in AcceptChanges.
		/// </summary>
		protected virtual void CopyScript(DbScript src, DbScript dest)
		{
			dest.ScriptText = src.ScriptText;
			dest.Connection = src.Connection;
		}
		#endregion

		#region Base methods overrides
		protected override void Init()
		{
			base.Init();
			if (sourceScript != null)
				btExecute.Enabled = sourceScript.Connection != null;
		}
		
		protected override bool AcceptChanges()
		{
			CopyScript(Script, sourceScript);
			return base.AcceptChanges();
		}
		#endregion
		#region Interface implementation

		public override void EditComponent(IComponent component)
		{
			Component = component;

			// This is a reference comparison, so editing the same component again keeps the
			// current editor and its unsaved text.
			if ((object)sourceScript != (object)component)
			{
				sourceScript = (DbScript)component;

				// Stored before ReplaceEditor because GetEditor reads it.
				componentSite = component.Site;

				CopyScript(sourceScript, Script);
				ReplaceEditor();
				this.ScriptEditor.Text = sourceScript.ScriptText;
			}
		}
		#endregion
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DbScriptEditorBase));
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.btExecute = new System.Windows.Forms.ToolBarButton();
			this.btOpen = new System.Windows.Forms.ToolBarButton();
			this.btSave = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.ScriptEditor = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// btCancel
			// 
			this.btCancel.Visible = true;
			// 
			// btOK
			// 
			this.btOK.Visible = true;
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.btExecute,
            this.btOpen,
            this.btSave});
			this.toolBar.Divider = false;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(504, 23);
			this.toolBar.TabIndex = 0;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// btExecute
			// 
			this.btExecute.ImageIndex = 0;
			this.btExecute.ToolTipText = "Execute script";
			// 
			// btOpen
			// 
			this.btOpen.ImageIndex = 1;
			this.btOpen.ToolTipText = "Load SQL script from file";
			// 
			// btSave
			// 
			this.btSave.ImageIndex = 2;
			this.btSave.ToolTipText = "Save SQL script to file";
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "SQL scripts|*.sql|All files|*.*";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.FileName = "Script1";
			this.saveFileDialog.Filter = "SQL scripts|*.sql|All files|*.*";
			// 
			// edSql
			// 
			this.ScriptEditor.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right);
			this.ScriptEditor.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ScriptEditor.Location = new System.Drawing.Point(0, 25);
			this.ScriptEditor.Name = "edSql";
			this.ScriptEditor.Size = new System.Drawing.Size(504, 240);
			this.ScriptEditor.TabIndex = 1;
			this.ScriptEditor.Text = "";
			this.ScriptEditor.Leave += new System.EventHandler(this.txtSql_Leave);
			this.ScriptEditor.TextChanged += new System.EventHandler(this.ModifiedChanged);
			// 
			// DbScriptEditorForm
			// 
			this.AcceptButton = null;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(504, 305);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.btCancel,
            this.btOK,
            this.ScriptEditor,
            this.toolBar});
			this.Name = "DbScriptEditorForm";
			this.Text = "DbScript Editor";
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers
		private void txtSql_Leave(object sender, System.EventArgs e)
		{
			Script.ScriptText = ScriptEditor.Text;
		}

		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == btExecute)
			{
				Cursor.Current = SqlCursors.WaitCursor;

				try
				{
					Script.ScriptText = ScriptEditor.Text;
					// The connection is closed in finally even when Open or Execute throws; the
					// error text is shown in a message box instead of being passed up.
					Script.Connection.Open();
					Script.Execute();
				}
				catch (Exception exception)
				{
					MessageBox.Show(exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					Script.Connection.Close();
					Cursor.Current = Cursors.Default;
				}
			}
			else
				if (e.Button == btOpen)
			{
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					Stream stream = openFileDialog.OpenFile();

					byte[] bytes = new byte[stream.Length];
					stream.Read(bytes, 0, (int)stream.Length);
					stream.Close();

					// Both Open and Save use Encoding.Default, so a script round-trips through one
					// encoding.
					Decoder decoder = Encoding.Default.GetDecoder();
					Char[] chars = new Char[bytes.Length];
					int charCount = decoder.GetChars(bytes, 0, bytes.Length, chars, 0);

					StringBuilder text = new StringBuilder(bytes.Length);
					text.Append(chars, 0, charCount);
					ScriptEditor.Text = text.ToString();
				}
			}
			else
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				string text = ScriptEditor.Text;

				Char[] chars = new Char[text.Length];
				text.CopyTo(0, chars, 0, text.Length);

				Encoder encoder = Encoding.Default.GetEncoder();
				byte[] bytes = new byte[encoder.GetByteCount(chars, 0, chars.Length, true)];
				encoder.GetBytes(chars, 0, chars.Length, bytes, 0, true);

				Stream stream = saveFileDialog.OpenFile();
				stream.Write(bytes, 0, bytes.Length);
				stream.Close();
			}
		}

		private void ModifiedChanged(object sender, System.EventArgs e)
		{
			Modified = true;
		}
		#endregion
	}
}
