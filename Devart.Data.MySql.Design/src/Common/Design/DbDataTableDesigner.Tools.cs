namespace Devart.Common.Design
{
	internal abstract partial class DbDataTableDesigner
	{
		/// <summary>
		/// Shown in place of a database tools command when the tools are not installed.
		/// </summary>
		private void UnsupportedCMDToolsMessage()
		{
			DownloadDialog.Show(GetDbToolsProvider().DbToolsDontShowKey);
		}
	}
}
