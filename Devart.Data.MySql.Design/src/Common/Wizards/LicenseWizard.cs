using System;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Windows.Forms;
using System.IO;

using EnvDTE;

using Devart.Common;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;

namespace Devart.Common.Wizards
{
	/// <summary>
	/// Wizard for one problem row. Action 1 writes the licx entry, 2 writes the license config, and
	/// 3 does both.
	/// </summary>
	internal class LicenseWizard : Devart.Common.Design.WizardBase.DesignWizard
	{
		Project envProject;

		int action;

		Type licensedType;

		ProjectItem parameterLicXItem;

		ProjectItems projectItems;

		string licenseConfigPath;

		ArrayList licenseList;

		bool rebuildSolution;

		public LicenseWizard()
			: base()
		{
		}

		public DialogResult RunWizard(DataRow row, Type type)
		{
			licensedType = type;

			object[] attrs = type.Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), true);
			if (attrs != null && attrs.Length > 0) {
				providerName = ((AssemblyProductAttribute)attrs[0]).Product;
			}

			IDesignerHost host = null;
			// The row must hold Project and Action, and Parameter1 may hold an existing licx
			// ProjectItem. A null Project makes the next branches throw.
			envProject = row["Project"] as Project;
			action = (int)row["Action"];
			
			parameterLicXItem = row["Parameter1"] as ProjectItem;
			if (parameterLicXItem != null) {
				projectItems = this.GetParentProjectItems(envProject.ProjectItems, parameterLicXItem);
				this.documentName = VsProjectHelper.GetPropertyValue(parameterLicXItem.Properties, "FullPath") as string;
			} else {
				// With no existing licx item, the file goes under the Properties folder when it
				// exists, otherwise under the project root.
				ProjectItem[] propertyItems = VsProjectHelper.FindProjectItems(envProject, "Properties");
				if (propertyItems != null && propertyItems.Length > 0) {
					this.documentName = VsProjectHelper.GetPropertyValue(propertyItems[0].Properties, "FullPath") as string;
					this.documentName = Path.Combine(this.documentName, "licenses.licx");
					projectItems = propertyItems[0].ProjectItems;
				} else {
					projectItems = envProject.ProjectItems;
					this.documentName = VsProjectHelper.GetPropertyValue(envProject.Properties, "FullPath") as string;
					this.documentName = Path.Combine(this.documentName, "licenses.licx");
				}
				
			}

			// licenses.config always sits beside the licx file.
			licenseConfigPath = Path.Combine(Path.GetDirectoryName(this.documentName), "licenses.config");
			return this.ShowWizard(host, new VsIdeProject(envProject), this.documentName);
		}

		protected override WizardPageBase AddPages(ArrayList pages)
		{
			LicenseWizardForm lWF = new LicenseWizardForm();
			lWF.Text = this.ProviderName + " License Wizard";
			this.Parent = lWF;

			WelcomePage licenseStep = new WelcomePage(this);
			pages.Add(licenseStep);

			// The executables page appears only for actions that write licenses.config.
			if (action == 2 || action == 3) {
				ExecutablesPage step2 = new ExecutablesPage(this);
				step2.executablesList.Items.Clear();
				string[] asmName = null;
				if (licenseConfigPath != null && File.Exists(licenseConfigPath)) {
					asmName = LicenseChecker.GetInstance().ReadLicenseLines(licenseConfigPath);
					step2.executablesList.Items.AddRange(asmName);
				}
				ArrayList proParams = new ArrayList();
				Solution sln = ((_DTE)((IServiceProvider)project).GetService(typeof(_DTE))).Solution;
				VsProjectHelper.CollectExecutableProjects(sln, envProject, proParams);
				// Lists every executable project's output file unless it is already in the config.
				// The comparison ignores case.
				for (int i = 0; i < proParams.Count; i++) {
					Project prj = proParams[i] as Project;
					string outputFileName = VsProjectHelper.GetPropertyValue(prj.Properties, "OutputFileName") as string;
					bool isAdded = false;
					if (asmName != null && asmName.Length > 0 && outputFileName != null) {
						for (int j = 0; j < asmName.Length; j++) {
							if (String.Compare(asmName[j], outputFileName, true) == 0) {
								isAdded = true;
								break;
							}
						}
					}
					if (!isAdded) {
						step2.executablesList.Items.Add(outputFileName);
					}
				}
				pages.Add(step2);
			}
			SummaryPage step3 = new SummaryPage(this);
			pages.Add(step3);

			LicenseFinishPage fs = new LicenseFinishPage(this);
			pages.Add(fs);
			
			return (WizardPageBase)pages[0];
		}
		
		private ProjectItems GetParentProjectItems(ProjectItems projectItems, ProjectItem projectItem)
		{
			// EnvDTE collections are 1-based, so indexing runs from 1 to Count. The search is
			// depth-first through nested items and returns the collection that directly holds the
			// item.
			int i = projectItems.Count;
			for (int j = 1; j <= i; j++) {
				ProjectItem tempItem = projectItems.Item(j);
				if (tempItem == projectItem) {
					return projectItems;
				}
				ProjectItems result = this.GetParentProjectItems(tempItem.ProjectItems, projectItem);
				if (result != null) {
					return result;
				}
			}
			return null;
		}

		public override void Finish()
		{
			if (rebuildSolution) {
				_DTE dte = (_DTE)((IServiceProvider)project).GetService(typeof(_DTE));
				Solution sln = dte.Solution;
				sln.SolutionBuild.Build(true);
				// A nonzero LastBuildInfo means at least one project failed to build.
				if (sln.SolutionBuild.LastBuildInfo > 0) {
					MessageBox.Show("Failed to build the solution.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			base.Finish();
		}

		public void SaveLicenseFiles()
		{
			Project projectItem = (Project)((IServiceProvider)this.Project).GetService(typeof(Project));
			try {
				if (action == 1 || action == 3) {
					bool exist = File.Exists(this.documentName);
					// The whole new content is built in memory before FileMode.Create truncates
					// the file. A read failure therefore leaves the old file untouched.
					using (MemoryStream ms = new MemoryStream()) {
						using (StreamWriter sw = new StreamWriter(ms)) {
							bool alreadyExists = false;
							if (exist) {
								using (StreamReader sr = new StreamReader(this.documentName)) {
									string line = sr.ReadLine();
									while (line != null) {
										if (!alreadyExists) {
											string[] paramArr = line.Split(',');
											// Only the first line whose type name matches is
											// rewritten with the current assembly name. Later
											// duplicates are copied as they are, and a new line is
											// appended only when no line matched.
											if (paramArr != null && paramArr.Length > 0 && paramArr[0].Trim() == this.licensedType.FullName) {
												alreadyExists = true;
												sw.WriteLine(this.licensedType.FullName + ", " + this.licensedType.Assembly.FullName);
											} else {
												sw.WriteLine(line);
											}
										} else {
											sw.WriteLine(line);
										}
										line = sr.ReadLine();
									}
								}
							}
							if (!alreadyExists) {
								sw.WriteLine(this.licensedType.FullName + ", " + this.licensedType.Assembly.FullName);
							}
							sw.Flush();
							ms.Seek(0, SeekOrigin.Begin);
							using (FileStream fs = new FileStream(this.documentName, FileMode.Create)) {
								byte[] buffer = new byte[ms.Length];
								ms.Read(buffer, 0, buffer.Length);
								fs.Write(buffer, 0, buffer.Length);
							}
						}
					}

					if (parameterLicXItem == null) {
						// New files are added to the project so they can be set as an embedded
						// resource. The license compiler only reads licx files that are embedded
						// resources.
						parameterLicXItem = projectItems.AddFromFile(this.documentName);
					}
					if (parameterLicXItem != null) {
						for (int i = 1; i <= parameterLicXItem.Properties.Count; i++) {
							Property prop = parameterLicXItem.Properties.Item(i);
							if (prop.Name == "BuildAction") {
								prop.Value = VSLangProj.prjBuildAction.prjBuildActionEmbeddedResource;
								break;
							}
						}
					}
				}
				if (action == 2 || action == 3) {
					// With no entries the existing config is left unchanged rather than being
					// emptied.
					if (this.LicenseEntries.Count > 0) {
						using (StreamWriter sw = new StreamWriter(licenseConfigPath)) {
							for (int i = 0; i < this.LicenseEntries.Count; i++) {
								sw.WriteLine((string)this.LicenseEntries[i]);
							}
						}
					}
				}
			} catch (Exception exc) {
				MessageBox.Show(exc.Message, "License Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public ArrayList LicenseEntries
		{
			get {
				if (licenseList == null) {
					licenseList = new ArrayList();
				}
				return licenseList;
			}
		}

		public string ProviderName
		{
			get { return providerName; }
		}

		public int ActionCode
		{
			get{ return action; }
		}

		public string LicensesConfigPath
		{
			get { return licenseConfigPath; }
		}

		public bool BuildSolution
		{
			set { rebuildSolution = value; }
		}

		public Type LicensedType
		{
			get { return licensedType; }
		}

	}
}
