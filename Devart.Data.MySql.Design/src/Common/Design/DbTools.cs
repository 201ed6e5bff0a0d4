using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Devart.Common.Design
{
	/// <summary>
	/// The designer side of a call into the database tools: the provider's helper and the
	/// designer that answers for the host's services.
	/// </summary>
	internal abstract class DbToolsDesignerHelper
	{
		internal abstract DbToolsProviderHelper GetProviderHelper();

		internal abstract IServiceProvider GetServiceProvider();
	}

	internal class DbToolsCommandSource : DbToolsDesignerHelper
	{
		private readonly IServiceProvider designer;
		private readonly DbToolsProviderHelper provider;

		public DbToolsCommandSource(IServiceProvider designer, DbToolsProviderHelper provider)
		{
			this.designer = designer;
			this.provider = provider;
		}

		internal override DbToolsProviderHelper GetProviderHelper()
		{
			return provider;
		}

		internal override IServiceProvider GetServiceProvider()
		{
			return designer;
		}
	}

	/// <summary>
	/// Tells that the database tools are not installed. Its box, kept per key in the user's
	/// registry, stops the tools' items from being offered again.
	/// </summary>
	internal class DownloadDialog : Form
	{
		private CheckBox cbDontShow;

		private DownloadDialog()
		{
			Label label = new Label();
			label.Text = "The database tools are not installed, so this command is not available.";
			label.SetBounds(12, 12, 336, 36);
			cbDontShow = new CheckBox();
			cbDontShow.Text = "Do not offer the database tools' commands again";
			cbDontShow.SetBounds(12, 52, 336, 24);
			Button btOK = new Button();
			btOK.Text = "OK";
			btOK.DialogResult = DialogResult.OK;
			btOK.SetBounds(273, 84, 75, 23);
			Controls.AddRange(new Control[] { label, cbDontShow, btOK });
			AcceptButton = btOK;
			ClientSize = new Size(360, 119);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Database Tools";
		}

		public static bool CheckBoxValue(string key)
		{
			using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(DesignHelpers.ReadRegistryKeyPath()))
				return registryKey != null && Convert.ToInt32(registryKey.GetValue(key, 0)) != 0;
		}

		public static void Show(string key)
		{
			using (DownloadDialog dialog = new DownloadDialog())
			{
				dialog.ShowDialog();
				if (dialog.cbDontShow.Checked)
					using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(DesignHelpers.ReadRegistryKeyPath()))
						registryKey.SetValue(key, 1);
			}
		}
	}

	/// <summary>
	/// The IDE release the designer runs in; Unknown outside a known IDE, where there are no
	/// database tools.
	/// </summary>
	internal enum ToolsState
	{
		Unknown,
		VS2002,
		VS2003,
		VS2005,
		VS2008
	}
}
