/*
 * Drives the demo's main window. Picking a tile in the entity list swaps a matching list control
 * into the page panel and ties its list's change events to the status bar. Connecting shows a
 * connect dialog and then reloads every table of the shared dataset. A missing-table error, or a
 * failed connection, instead writes an HTML error page from an embedded template and shows it in
 * the web browser. Following that page's "create" link runs the database and table scripts and
 * reloads the tables. The disposable current control, the saved window title and the temporary
 * error.html file are the state shared across handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using CrmDemo.Properties;
using System.IO;

namespace CrmDemo
{
  public partial class MainForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// MySQL error code compared with MySqlException.Code; only this code leads to the
    /// table-creation page, and other MySQL errors raised here are shown in a message box.
    /// </summary>
    const int SQL_INVALID_OBJECT_NUMBER = 1146;

    /// <summary>
    /// The list control now shown in pnPage; it stays null until the first selection, and each
    /// switch detaches and disposes it.
    /// </summary>
    BaseControl currentControl = null;

    /// <summary>
    /// Window title saved on Load; it is the base for the " - Contact"-style suffix.
    /// </summary>
    string originalText;

    public MainForm()
    {
      InitializeComponent();
    }

    private void lvEntityList_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Deselecting also raises this event with zero items selected, and that case is ignored.
      if (lvEntityList.SelectedItems.Count == 1)
      {
        ListViewItem item = lvEntityList.SelectedItems[0];
        BaseControl nextControl = null;

        switch (item.Text)
        {
          case "Contact":
            nextControl = new ContactListControl();
            break;
          case "Company":
            nextControl = new CompanyListControl();
            break;
          case "Order":
            nextControl = new OrderListControl();
            break;
          case "Product":
            nextControl = new ProductListControl();
            break;

          default:
            throw new InvalidOperationException();
        }

        this.Text = originalText + " - " + item.Text;
        nextControl.Dock = DockStyle.Fill;
        nextControl.Parent = pnPage;

        // The old control's ListChanged handler is removed before Dispose so its list no longer
        // updates the status bar.
        if (currentControl != null)
        {
          currentControl.Parent = null;
          ((IBindingList)currentControl.dataLink.List).ListChanged -= new ListChangedEventHandler(content_ListChanged);
          currentControl.Dispose();
        }
        currentControl = nextControl;

        IBindingList list = currentControl.dataLink.List as IBindingList;
        list.ListChanged += new ListChangedEventHandler(content_ListChanged);
        // A synthetic Reset sets the count at once, e.g. "12 records count.", without waiting for
        // a real change.
        content_ListChanged(list, new ListChangedEventArgs(ListChangedType.Reset, 0));
      }
    }

    private void connection_StateChange(object sender, System.Data.StateChangeEventArgs e)
    {
      // The two buttons always mirror each other; any state other than Open enables Connect.
      tbDisconnect.Enabled = connection.State == ConnectionState.Open;
      tbConnect.Enabled = !tbDisconnect.Enabled;
      toolStripStatusLabel1.Text = connection.State.ToString();
    }

    private void tbConnect_Click(object sender, System.EventArgs e)
    {
      // An empty connection string is refilled from settings before the dialog edits it.
      if (string.IsNullOrEmpty(connection.ConnectionString))
        connection.ConnectionString = Settings.Default.crm_demoConnectionString;

      Samples.ConnectForm connectForm = new Samples.ConnectForm(connection);
      connectForm.ConnectionError += new Samples.ConnectForm.ConnectionErrorHandler(OnConnectionError);
      try
      {
        if (DialogResult.OK == connectForm.ShowDialog())
          OpenTables();
      }
      catch (Devart.Data.MySql.MySqlException ex)
      {
        // Error 1146 shows the error page with the word "table", so the page text lacks "database"
        // and its create link rebuilds only the tables.
        if (ex.Code == SQL_INVALID_OBJECT_NUMBER)
        {
          ShowError(ex.Message, "table");
        }
        else
          MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        connectForm.ConnectionError -= new Samples.ConnectForm.ConnectionErrorHandler(OnConnectionError);
        // OpenTables turns constraints off, so they are restored here even when loading throws.
        crmDemoDataSet.EnforceConstraints = true;
      }

      if (currentControl is OrderListControl)
      {
        ((OrderListControl)currentControl).FilterClear("Company");
        ((OrderListControl)currentControl).FilterClear("Contact");
      }
    }

    private void tbDisconnect_Click(object sender, System.EventArgs e)
    {
      connection.Close();
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
      originalText = this.Text;
      // Index 2 is "Order" in the designer's item order; selecting it raises SelectedIndexChanged,
      // so the order list loads at startup.
      lvEntityList.Items[2].Selected = true;
    }

    /// <summary>
    /// The sender must implement IList; change types other than Reset, ItemAdded and ItemDeleted
    /// leave the label unchanged.
    /// </summary>
    void content_ListChanged(object sender, ListChangedEventArgs e)
    {
      int count = ((System.Collections.IList)sender).Count;
      if (e.ListChangedType == ListChangedType.Reset)
        toolStripStatusLabel2.Text = count + " records count.";
      else if (e.ListChangedType == ListChangedType.ItemAdded)
        toolStripStatusLabel2.Text = "Record added successfully.";
      else if (e.ListChangedType == ListChangedType.ItemDeleted)
        toolStripStatusLabel2.Text = "Record deleted successfully.";
    }

    private void linkAbout_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      new Samples.AboutForm().ShowDialog();
    }

    private void MainForm_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Alt && e.KeyCode == Keys.D)
        connection.Close();
      else
      {
        if (lvEntityList.SelectedItems.Count == 0)
          return;
        string selectedEntity = lvEntityList.SelectedItems[0].Text;
        if (e.Alt && e.KeyCode == Keys.A)
        {
          // The casts assume currentControl matches the selected tile, which the selection handler
          // keeps in step.
          if (selectedEntity == "Product")
            ((ProductListControl)currentControl).FilterClear();
          else if (selectedEntity == "Order")
            ((OrderListControl)currentControl).FilterClear("Contact");
        }
        else if (e.Alt && e.KeyCode == Keys.L && selectedEntity == "Order")
          ((OrderListControl)currentControl).FilterClear("Company");
      }
    }

    #region Error solution
    private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
      // Only a navigation whose status text ends with "create" acts; the navigation itself is not
      // cancelled.
      if (((WebBrowser)sender).StatusText.EndsWith("create"))
      {
        try
        {
          // A page built with the word "database" means the database itself must be recreated. The
          // script runs against the mysql database, and then the connection is pointed back at
          // crm_demo.
          if (((WebBrowser)sender).DocumentText.Contains("database"))
          {
            connection.Database = "mysql";
            connection.Open();
            scriptBase.Execute();
            connection.Database = "crm_demo";
          }
          scriptTables.Execute();
          OpenTables();
        }
        catch (Exception ex)
        {
          // Any failure re-shows the page with "database", so the next create attempt rebuilds the
          // database as well.
          ShowError(ex.Message, "database");
        }
        finally
        {
          crmDemoDataSet.EnforceConstraints = true;
        }
      }
    }

    protected void OnConnectionError(string message)
    {
      ShowError(message, "database");
    }

    private void ShowError(string exMessage, string replaceWord)
    {
      // The embedded template's {#text} and {#database} placeholders are filled in, and the result
      // overwrites error.html in the temp folder.
      Stream stream = this.GetType().Assembly.GetManifestResourceStream("CrmDemo.error.html");
      string erroText;
      using (TextReader textReader = new StreamReader(stream))
      {
        erroText = textReader.ReadToEnd();
      }
      erroText = erroText.Replace("{#text}", exMessage);
      erroText = erroText.Replace("{#database}", replaceWord);

      string filename = Path.Combine(Path.GetTempPath(), "error.html");

      using (TextWriter writer = new StreamWriter(filename))
      {
        writer.Write(erroText);
      }
      webBrowser.Visible = true;
      webBrowser.Navigate(filename);
    }
    #endregion 

    private void OpenTables()
    {
      // Constraints stay off during loading so related tables can fill in any order. Clear stops a
      // reconnect from duplicating rows.
      crmDemoDataSet.EnforceConstraints = false;
      for (int i = 0; i < crmDemoDataSet.Tables.Count; i++)
      {
        crmDemoDataSet.Tables[i].Clear();
        crmDemoDataSet.Tables[i].Connection = connection;
        crmDemoDataSet.Tables[i].Open();
      }

      // Reached only if every table opened, so the error page stays visible after a failure.
      webBrowser.Visible = false;
    }

    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Removes the temporary page written by ShowError, if one exists.
      string filename = Path.Combine(Path.GetTempPath(), "error.html");
      if (File.Exists(filename))
        File.Delete(filename);
    }
  }
}
