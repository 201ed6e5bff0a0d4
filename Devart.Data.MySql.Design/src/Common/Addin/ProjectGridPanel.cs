namespace Devart.Common.Addin
{
	using System;
	using System.Reflection;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Data;
	using System.Collections;
	using System.Windows.Forms;
	using System.IO;

	/// <summary>
	/// Grid of problem rows built from a DataTable with columns Project, Type, Description and
	/// Action. Consecutive rows for the same project share one tall Project cell, and each row gets
	/// a Fix button when its Action is nonzero.
	/// </summary>
	internal class ProjectGridPanel : Panel
	{
		/// <summary>
		/// Entries are indexed by column position and kept parallel to columnWidth. Entry 3 has
		/// width 0, so the Description header spans entries 2 and 3.
		/// </summary>
		private static readonly string[] columnMap = new string[] { "Project", "Type", "Description", "Checked", "Button" };
		/// <summary>
		/// Sum is 530, which becomes the fixed width of the header and the rows panel.
		/// </summary>
		private static readonly int[] columnWidth = new int[] { 150, 30, 300, 0, 50 };
		private const int rowHeight = 34;
		private const int columnHeaderHeight = 17;
		
		private Color defaultColor = SystemColors.ControlDark;
		private Color evenColor = SystemColors.Window;
		private Color oddColor = SystemColors.Window;
		private Color currentColor;
		private int groupSpacing;

		public ListView HeaderListView;
		public Panel RowsPanel;
		private DataTable dataTable;
		private ArrayList rowControls;
		private ImageList imageList = new ImageList();
		private EventHandler actionEvent;

		public ProjectGridPanel()
		{
			imageList.ColorDepth = ColorDepth.Depth8Bit;
			imageList.ImageSize = new Size(16, 16);
			imageList.TransparentColor = Color.Magenta;
			Assembly asm = this.GetType().Assembly;
			string name = asm.GetName().Name;
			// Icon order sets the image index: 0 info, 1 warning, 2 critical. A row's Type value
			// picks the icon by this index, so it must stay in 0..2.
			Stream stm = asm.GetManifestResourceStream(name + ".infoBubble.bmp");
			imageList.Images.Add(Image.FromStream(stm));
			stm = asm.GetManifestResourceStream(name + ".Warning.bmp");
			imageList.Images.Add(Image.FromStream(stm));
			stm = asm.GetManifestResourceStream(name + ".CriticalError.bmp");
			imageList.Images.Add(Image.FromStream(stm));
			this.AutoScroll = true;
			this.AutoScrollMinSize = new Size(0, 1);
			this.HorizontalScroll.Enabled = false;
			this.VerticalScroll.Enabled = true;
			this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// HeaderListView is still null here. The real header is created and added by the Data
			// setter, which clears Controls first.
			this.Controls.AddRange(new Control[] { HeaderListView });

			currentColor = oddColor == evenColor ? oddColor : evenColor;
			this.BackColor = currentColor;
		}
		
		/// <summary>
		/// Widens the header, rows and buttons when the vertical scroll bar appears, and narrows
		/// them again when it hides. Both rowControls and RowsPanel are created by the Data setter,
		/// so this must run after Data is set.
		/// </summary>
		public void AdjustForScrollBar(bool vertScrollVisible)
		{
			int evSize    = 1;
			int autoWidth = 15;
			// Grows the rows panel by one pixel when it ends above the client area, so its bottom
			// edge stays covered.
			if (RowsPanel.Bottom < this.ClientRectangle.Bottom) {
				RowsPanel.Height += evSize;
				RowsPanel.MinimumSize = new Size(RowsPanel.Size.Width, RowsPanel.Size.Height);
			}
			HeaderListView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			RowsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// Extra width to hand out, for example client width 560 minus rows width 530 gives 30.
			int deltaSizeOnVisVScroll      = vertScrollVisible ? this.ClientSize.Width - RowsPanel.Width : 0;
			if (vertScrollVisible) {
				RowsPanel.Width = this.ClientSize.Width;
				HeaderListView.Width = this.ClientSize.Width;
				RowsPanel.Height = (RowsPanel.Height < this.ClientSize.Height ? this.ClientSize.Height - evSize : RowsPanel.Height);
				HeaderListView.Height = (HeaderListView.Height < this.ClientSize.Height ? this.ClientSize.Height - evSize : HeaderListView.Height);
			}
			// True only when both the caller and the panel report the scroll bar visible. In that
			// case autoWidth (15) is taken back from the widths just added.
			bool hideVertScroll = this.VerticalScroll.Visible ? vertScrollVisible: false;
			if (vertScrollVisible) {
				HeaderListView.Columns[1].Width += deltaSizeOnVisVScroll;
			}
			if (hideVertScroll) {
				HeaderListView.Columns[1].Width -= autoWidth;
			}
			foreach (ArrayList controls in rowControls) {
				// Slot 4 holds the Fix button, or null for rows without an action. The is-check
				// also rejects the null.
				System.Windows.Forms.Control button = (Control)controls[4];
				if (button is Button) {
					if (vertScrollVisible) {
						button.Left += deltaSizeOnVisVScroll;
					}
					if (hideVertScroll) {
						button.Location = new Point(button.Location.X - autoWidth, button.Location.Y);
					}
					button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
					button.BackColor = SystemColors.ButtonFace;
					button.ForeColor = SystemColors.ControlText;
				}
				// Slot 1 holds the inner image panel. Its parent is the bordered cell, and that
				// cell is the control actually resized.
				System.Windows.Forms.Control imagePanel = (Control)controls[1];
				if (imagePanel is Panel && imagePanel.Parent != null) {
					if (vertScrollVisible) {
						imagePanel.Parent.Width += deltaSizeOnVisVScroll;
					}
					if (hideVertScroll) {
						imagePanel.Parent.Size = new Size(imagePanel.Parent.Size.Width - autoWidth, imagePanel.Parent.Size.Height);
					}
					imagePanel.Parent.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
					// A new handler is attached on every call. Repeated calls therefore add
					// duplicate handlers that all set the same width.
					imagePanel.Resize += new EventHandler(panel_Resize);
				}
				System.Windows.Forms.Control textBox = (Control)controls[2];
				if (textBox is RichTextBox) {
					if (vertScrollVisible) {
						textBox.Width += deltaSizeOnVisVScroll;
					}
					if (hideVertScroll) {
						textBox.Size = new System.Drawing.Size(textBox.Size.Width - autoWidth, textBox.Size.Height);
					}
					textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				}
			}
		}

		private void panel_Resize(object sender, EventArgs e)
		{
			// The + 1 accounts for the one-pixel border overlap between neighbouring cells.
			HeaderListView.Columns[1].Width = ((Panel)sender).Size.Width + 1;
		}

		private RichTextBox CreateErrorRichTextBox(Point location, Size size, string text)
		{
			RichTextBox textBox = new RichTextBox();

			textBox.Enabled = true;
			textBox.ReadOnly = true;
			textBox.BackColor = evenColor;
			textBox.Multiline = true;
			textBox.BorderStyle = BorderStyle.None;
			textBox.Dock = DockStyle.Fill;
			textBox.Text = text;
			textBox.Location = location;
			textBox.Size = size;
			textBox.ScrollBars = RichTextBoxScrollBars.None;

			return textBox;
		}

		/// <summary>
		/// A panel with padding, with a docked RichTextBox inside it. The panel's darker back
		/// colour shows through the padding and draws a one-pixel border.
		/// </summary>
		private RichTextBox CreateTextPanel(Point location, Size size, Padding panelPadding, string text, out Panel panel)
		{
			panel = new Panel();

			panel.BackColor = defaultColor;
			panel.BorderStyle = BorderStyle.None;
			panel.Location = location;
			panel.Padding = panelPadding;
			panel.Size = size;

			RichTextBox textBox = CreateErrorRichTextBox(new Point(0, 0), panel.ClientSize, text);

			panel.Controls.Add(textBox);

			return textBox;
		}

		/// <summary>
		/// Recolours the controls of every row whose Project cell equals the last row's. The loop
		/// stops at i &gt; 0, so row 0 is never recoloured.
		/// </summary>
		private void CorrectColors(ArrayList currentRowControls)
		{
			for (int i = currentRowControls.Count - 1; i > 0; i--)
			{
				for (int j = 0; j < ((ArrayList)currentRowControls[i]).Count; j++)
				{
					// Reference comparison. Rows within one project group share the same Project
					// panel instance, so this matches the whole last group.
					if (((ArrayList)currentRowControls[i])[0] == ((ArrayList)currentRowControls[currentRowControls.Count - 1])[0] &&
						((ArrayList)currentRowControls[i])[j] != null)
					{
						Control cnt = (Control)((ArrayList)currentRowControls[i])[j];

						if (cnt.Controls.Count == 0)
						{
							cnt.BackColor = oddColor;
						}
						else if (cnt.Controls[0] is RichTextBox)
						{
							cnt.Controls[0].BackColor = oddColor;
						}
						else
						{
							cnt.BackColor = oddColor;
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses and advances currentColIndex by one only. The caller then skips the Type column
		/// width itself.
		/// </summary>
		private ListView CreateHeaderListView(ref int currentX, ref int currentY, ref int currentColIndex)
		{
			ColumnHeader projectHeader = new ColumnHeader();
			projectHeader.Width = ProjectGridPanel.columnWidth[currentColIndex++];
			projectHeader.Text = "Project";

			ColumnHeader descriptionHeader = new ColumnHeader();
			// Description header covers Type plus Description, 30 + 300.
			descriptionHeader.Width = ProjectGridPanel.columnWidth[currentColIndex] + ProjectGridPanel.columnWidth[currentColIndex + 1];
			descriptionHeader.Text = "Description";

			ListView lvProblems = new ListView();
			lvProblems.BorderStyle = BorderStyle.None;
			lvProblems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { projectHeader, descriptionHeader });
			lvProblems.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			// Disabled and not scrollable, because it only serves as a static column header over
			// the rows panel.
			lvProblems.Enabled = false;
			lvProblems.Location = new System.Drawing.Point(1, 1);
			lvProblems.Scrollable = false;
			lvProblems.TabIndex = 1;
			lvProblems.UseCompatibleStateImageBehavior = false;
			lvProblems.View = System.Windows.Forms.View.Details;
			lvProblems.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			lvProblems.BackColor = currentColor;
			return lvProblems;
		}

		public DataTable Data
		{
			get { return dataTable; }
			set
			{
				// Replacing the data rebuilds every control from scratch. Controls from the
				// previous table are disposed and dropped along with rowControls.
				for (int i = this.Controls.Count - 1; i >= 0; i--)
					this.Controls[i].Dispose();
				this.Controls.Clear();
				rowControls = new ArrayList();
				dataTable = value;
				
				DataRow	prevRow				= null;
				
				int maxWidth = 0;
				for (int i = 0; i < ProjectGridPanel.columnWidth.Length; ++i)
				{
					maxWidth += ProjectGridPanel.columnWidth[i];
				}

				// Starts at -1 so that one-pixel cell borders overlap the panel edge and each
				// other.
				int y = -1;
				int x = -1;
				int tabIndex = 1;
				int currentColIndex = 0;
			
				this.HeaderListView = this.CreateHeaderListView(ref x, ref y, ref currentColIndex);
				this.Controls.Add(this.HeaderListView);
				x += ProjectGridPanel.columnWidth[currentColIndex++];

				this.RowsPanel = new Panel();				
				this.RowsPanel.Enabled = true;
				this.RowsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				this.RowsPanel.Location = new Point(0, ProjectGridPanel.columnHeaderHeight);
				this.RowsPanel.Size = new Size(this.ClientSize.Width, this.ClientSize.Height);
				this.RowsPanel.BorderStyle = BorderStyle.None;
				this.RowsPanel.BackColor = currentColor;
				this.RowsPanel.TabIndex = 0;
				this.Controls.Add(this.RowsPanel);
				// Sent to the back so the rows panel, placed at columnHeaderHeight, draws over the
				// list's empty body.
				this.HeaderListView.SendToBack();

				// Stays true while every row of the current group has Type 0. Any nonzero Type
				// clears it, and the group is then recoloured when it ends.
				bool remove = true;
				ArrayList currentRowControls = null;
				y = -1;
				
				foreach (DataRow dataRow in dataTable.Rows)
				{
					x = -1;
					currentColIndex = 0;
					ArrayList prevRowCont = currentRowControls;
					Panel panel;
				
					currentRowControls = new ArrayList(new Control[ProjectGridPanel.columnWidth.Length]);
					// prevRow is evaluated only when rowControls is non-empty, so it is never null
					// here. The rows must be ordered by project for grouping to work.
					if (rowControls.Count == 0 || !object.Equals(dataRow[columnMap[currentColIndex]], prevRow[columnMap[currentColIndex]]))
					{
						if (rowControls.Count > 0 && prevRowCont != null)
						{
							// groupSpacing is never assigned and so is 0, which puts no gap
							// between groups.
							y += groupSpacing;
							if (!remove)
							{
								this.CorrectColors(rowControls);
								remove = true;
							}
						}
						
					    string projectName = String.Empty;
						object controlProject = dataRow[columnMap[currentColIndex]]; 
						// Project may hold an EnvDTE.Project or a plain string. Any other value
						// leaves the name empty.
						EnvDTE.Project prj = controlProject as EnvDTE.Project;
						if (prj != null) {
							projectName = prj.Name;
						} else if (controlProject is string) {
							projectName = controlProject as string;
						}
						
						RichTextBox rtb = CreateTextPanel(new Point(x, y), new Size(ProjectGridPanel.columnWidth[currentColIndex] + 1, ProjectGridPanel.rowHeight + 1), new System.Windows.Forms.Padding(1, 1, 1, 1),
							projectName, out panel);
						rtb.TabIndex = tabIndex++;
						this.RowsPanel.Controls.Add(panel);
					}
					else
					{
						// Same project as the previous row, so the existing cell is stretched down
						// by one row instead of a new cell being made.
						panel = (Panel)prevRowCont[currentColIndex];
						panel.Height += ProjectGridPanel.rowHeight;
					}
					
					currentRowControls[currentColIndex] = panel;
					x += ProjectGridPanel.columnWidth[currentColIndex++];

					Panel pnlImage = new Panel();
					pnlImage.BackColor = defaultColor;
					pnlImage.BorderStyle = BorderStyle.None;
					pnlImage.Location = new Point(x, y);
					pnlImage.Padding = new System.Windows.Forms.Padding(1);
					// Spans Type and Description plus one pixel of overlap.
					pnlImage.Size = new Size(ProjectGridPanel.columnWidth[currentColIndex] + ProjectGridPanel.columnWidth[currentColIndex + 1] + 1, ProjectGridPanel.rowHeight + 1);
					
					this.RowsPanel.Controls.Add(pnlImage);
					
					Panel pnlImagePnl = new Panel();
					pnlImagePnl.Location = new Point(0, 0);
					pnlImagePnl.Size = pnlImage.ClientSize;
					pnlImagePnl.Dock = DockStyle.Fill;
					pnlImagePnl.BorderStyle = BorderStyle.None;
					pnlImagePnl.BackColor = evenColor;

					pnlImage.Controls.Add(pnlImagePnl);
					
					PictureBox pictureBox = new PictureBox();
					pictureBox.Enabled = true;
					pictureBox.Size = new Size(16, 16);
					pictureBox.Location = new Point((ProjectGridPanel.columnWidth[currentColIndex] - pictureBox.Height) / 2, 2);
					
					// Unboxing cast, so Type must be a boxed int. Values outside 0..2 fail in the
					// image lookup.
					int actionState4Image = (int)dataRow[columnMap[currentColIndex]];
					remove = (actionState4Image == 0 ? remove : false);
					pictureBox.Image = this.imageList.Images[actionState4Image];
					pnlImagePnl.Controls.Add(pictureBox);
					
					currentRowControls[currentColIndex] = pnlImagePnl;
					x += ProjectGridPanel.columnWidth[currentColIndex++];

					// Placed just right of the 30-pixel icon area inside the shared cell.
					Point textBoxLocation = new Point(ProjectGridPanel.columnWidth[currentColIndex - 1], 1);
					Size textBoxSize      = new Size(ProjectGridPanel.columnWidth[currentColIndex], pnlImagePnl.ClientSize.Height);
					
					RichTextBox msgRTB = CreateErrorRichTextBox(textBoxLocation, textBoxSize, (string)dataRow[columnMap[currentColIndex]]);
					msgRTB.Dock = DockStyle.None;
					msgRTB.TabIndex = tabIndex++;
					
					pnlImagePnl.Controls.Add(msgRTB);
					
					currentRowControls[currentColIndex] = msgRTB;
					x += ProjectGridPanel.columnWidth[currentColIndex++];

					// Action must be a boxed int. Zero means no Fix button, and slot 4 stays null.
					if ((int)dataRow["Action"] != 0)
					{
						// Skips the zero-width Checked column to reach the Button column.
						currentColIndex++;
						Button b = new Button();
						b.Enabled      = true;
						b.Size         = new Size(40, 20);
						b.Location     = new Point(x + (ProjectGridPanel.columnWidth[currentColIndex] - b.Width) / 2, y + (ProjectGridPanel.rowHeight - b.Height) / 2);
						b.Text         = "Fix";
						b.TabIndex     = tabIndex++;
						// The click handler receives the DataRow through Tag, so subscribers read
						// Tag to find the row to fix.
						b.Tag		   = dataRow;

						b.Click += new System.EventHandler(this.Button_Click);
						
						this.RowsPanel.Controls.Add(b);
							
						currentRowControls[currentColIndex] = b;
						x += ProjectGridPanel.columnWidth[currentColIndex++];
					}

					prevRow = dataRow;
					prevRowCont = currentRowControls;
					rowControls.Add(currentRowControls);
					y += ProjectGridPanel.rowHeight;
				}

				if (!remove)
				{
					this.CorrectColors(rowControls);
					remove = true;
				}
				y += 1;
				// The header list is stretched down the full height, so it also paints behind the
				// rows.
				HeaderListView.Height = y + ProjectGridPanel.columnHeaderHeight;
				HeaderListView.Width = maxWidth;
				RowsPanel.Height = y;
				RowsPanel.Width = maxWidth;
				// The border's room is added once, with the border.
				if (this.BorderStyle != BorderStyle.FixedSingle)
					this.Size += new Size(3, 3);
				this.BorderStyle = BorderStyle.FixedSingle;
			}
		}

		public event EventHandler FixRequested
		{
			add { actionEvent += value; }
			remove { actionEvent -= value; }
		}

		private void Button_Click(object sender, System.EventArgs e)
		{
			// Throws NullReferenceException when FixRequested has no subscribers.
			actionEvent(sender, e);
		}
	}
}
