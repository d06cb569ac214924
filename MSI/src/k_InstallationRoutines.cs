/*
 * Drives a list of MSI and EXE packages through install, update and uninstall, reports progress to
 * the labels and progress bar it is given, and records the packages under a registry key. A
 * Prepare method first fills the package list from, or writes it into, the key's InstalledFiles
 * value. StartInstall, StartUpdate or StartUninstall then prefix the command line and call
 * Install, which walks the list in order, raises the three events and rolls back finished packages
 * on error or cancel. With ab_InitSystem set, Windows Installer messages arrive at UIHandler,
 * which turns them into label text and progress bar positions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using InstallerSettings;
using Microsoft.Win32;
using IWshRuntimeLibrary;
using MSI.Resources;

namespace MSI
{
	public class k_InstallationRoutines
	{
		/// <summary>
		/// Extra command-line text per package, keyed by the package name passed as as_Msi. It is
		/// shared by every instance and never cleared, and Install hands the whole table to each
		/// package.
		/// </summary>
		private static Dictionary<string, string> mk_AdditionalCommandlines = new Dictionary<string, string>();
		public delegate void OnNextInstallation(k_InstallerSettingsFile ak_Installation);
		public delegate void OnInstallationSuccess(k_InstallerSettingsFile ak_Installation);
		public delegate void OnInstallationError(k_InstallerSettingsFile ak_Installation, Exception ak_Error);
		/// <summary>
		/// NextInstallation, InstallationSuccess and InstallationError are raised from Install
		/// without a null check, so each needs a handler before any Start method runs.
		/// </summary>
		public event OnNextInstallation NextInstallation
		{
			add { this.mk_NextInstallation += value; }
			remove { this.mk_NextInstallation -= value; }
		}
		public event OnInstallationError InstallationError
		{
			add { this.mk_InstallationError += value; }
			remove { this.mk_InstallationError -= value; }
		}
		public event OnInstallationSuccess InstallationSuccess
		{
			add { this.mk_InstallationSuccess += value; }
			remove { this.mk_InstallationSuccess -= value; }
		}
		private OnNextInstallation mk_NextInstallation;
		private OnInstallationSuccess mk_InstallationSuccess;
		private OnInstallationError mk_InstallationError;
		private bool mb_Canceled;
		/// <summary>
		/// Install reads the flag only after a package has finished, so cancelling takes effect
		/// between packages and rolls back those already done.
		/// </summary>
		public bool InstallationCanceled
		{
			get { return this.mb_Canceled; }
			set
			{
				if (value)
				{
					this.InstallActionDataLbl.Text = Language.Canceling;
				}

				this.mb_Canceled = value;
			}
		}

		/// <summary>
		/// Progress state shared between UIHandler calls: the total and the direction come from the
		/// last type 0 message, mb_ScriptInProgress from the type 0 message before it, and
		/// mb_EnableActionData from the last type 1 message.
		/// </summary>
		private int mi_Progress;
		private int mi_ProgressTotal;
		private bool mb_ForwardProgress;
		private bool mb_ScriptInProgress;
		private bool mb_EnableActionData;
		private string ms_PathToRegistry;
		private Installer.UIHandlerDelegate mk_UIHandler;

		public static void AddAdditionalCommandline(string as_Command, string as_Msi)
		{
			if (!mk_AdditionalCommandlines.ContainsKey(as_Msi))
			{
				mk_AdditionalCommandlines.Add(as_Msi, as_Command);
			}
			else
			{
				// A second command for the same package is appended, e.g. "A" then "B" gives
				// "A B".
				mk_AdditionalCommandlines[as_Msi] = String.Format("{0} {1}", mk_AdditionalCommandlines[as_Msi], as_Command);
			}
		}

		private Label mk_InstallActionDataLbl;
		public Label InstallActionDataLbl
		{
			get { return this.mk_InstallActionDataLbl; }
		}

		private Label mk_InstallStatusLbl;
		public Label InstallStatusLbl
		{
			get { return this.mk_InstallStatusLbl; }
		}

		private ProgressBar mk_InstallProgressBar;
		public ProgressBar InstallProgressBar
		{
			get { return this.mk_InstallProgressBar; }
		}

		private List<k_InstallerSettingsFile> mk_MSIFiles;
		public List<k_InstallerSettingsFile> MSIFiles
		{
			get { return this.mk_MSIFiles; }
		}

		public string PathToRegistry
		{
			get { return this.ms_PathToRegistry; }
			set { this.ms_PathToRegistry = value; }
		}

		/// <summary>
		/// Install and DoRollback use its CancelBtn and SavedValues without a null check; only
		/// PrepareUninstall tolerates null here.
		/// </summary>
		public IWizardContainer mk_Wizard;

		/// <summary>
		/// Uses fresh controls that nobody displays and leaves Windows Installer's UI untouched, so
		/// messages never reach UIHandler.
		/// </summary>
		public k_InstallationRoutines()
			: this(new Label(), new Label(), new ProgressBar(), false)
		{
		}

		public k_InstallationRoutines(Label ak_InstallActionDataLbl, Label ak_InstallStatusLbl, ProgressBar ak_InstallProgressBar, bool ab_InitSystem)
		{
			this.mk_InstallActionDataLbl = ak_InstallActionDataLbl;
			this.mk_InstallStatusLbl = ak_InstallStatusLbl;
			this.mk_InstallProgressBar = ak_InstallProgressBar;

			this.mk_MSIFiles = new List<k_InstallerSettingsFile>();

			// Kept in a field so the delegate handed to SetExternalUI stays referenced as long as
			// this object lives.
			this.mk_UIHandler = UIHandler;

			if (ab_InitSystem)
			{
				// Hides Windows Installer's own UI and routes its messages to UIHandler. Any
				// exception is swallowed and construction still succeeds.
				try
				{
					Installer.MsiSetInternalUI(2, IntPtr.Zero);

					Installer.SetExternalUI(this.mk_UIHandler, -1, IntPtr.Zero);
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// The MsiHookProc callback function passed to
		/// the MsiSetExternalUI API is where actions
		/// and events are processed.
		/// </summary>
		/// <returns>1 if the message was handled, -1 otherwise</returns>
		int UIHandler(IntPtr ai_Context, int ai_MessageType, string as_Message)
		{
			// Keeps only the top byte of the message code, which selects the case below; the lower
			// bits are dropped.
			InstallMessage messageType = (InstallMessage)(ai_MessageType & 0xFF000000);

			int returnValue = -1; // Return -1 for error (or other undefined cases), 1 for OK.

			switch (messageType)
			{
				case InstallMessage.ActionData:
					if (this.mb_EnableActionData)
					{
						// Detail text is shown only while the last type 1 progress message had its
						// third field at 0.
						this.InstallActionDataLbl.Text = this.ParseActionMessage(as_Message);
					}
					returnValue = 1; // Return 1 for OK.
					break;
				case InstallMessage.ActionStart:
					this.InstallStatusLbl.Text = this.ParseActionMessage(as_Message);
					returnValue = 1; // Return 1 for OK.
					break;
				case InstallMessage.Progress:
					if (as_Message != String.Empty)
					{
						int[] li_ProgressInts; // int[0]; = enCom; int[1] = Ticks; int[2] = enIncr; int[3] = enType

						// Example: "1: 0 2: 1000 3: 0 4: 1" parses to [0, 1000, 0, 1, 0], a reset
						// to 1000 forward ticks with the script flag set.
						if (this.TryParseProgressString(as_Message, out li_ProgressInts))
						{
							Trace.WriteLine(as_Message);

							switch (li_ProgressInts[0])
							{
								case 0:
									Trace.WriteLine(string.Format("Progress wird zu: {0}", li_ProgressInts[1]));
									// Total number of ticks for the progress bar.
									this.mi_ProgressTotal = li_ProgressInts[1];
	
									// A third field of 0 makes the bar count up from 0; any other
									// value makes it count down from the total.
									if (li_ProgressInts[2] == 0)
									{
										this.mb_ForwardProgress = true;
									}
									else
									{
										this.mb_ForwardProgress = false;
									}

									this.mi_Progress = (this.mb_ForwardProgress) ? 0 : this.mi_ProgressTotal;
	
									// Progressbar auf angegebene Anzahl an Unterteilungen stellen.
									this.InstallProgressBar.Maximum = this.mi_ProgressTotal;

									// This reads the script flag left by the previous reset before
									// it is overwritten below. After a scripted phase the bar is
									// first pushed to its end, e.g. to 1000 for a total of 1000.
									if (this.mb_ScriptInProgress)
									{
										// Progressbar einmal komplett nach recht fahren.
										this.SetProgressValue(this.mi_ProgressTotal);
									}
									else if (!this.mb_ScriptInProgress)
									{
										this.SetProgressValue(this.mi_Progress);
									}

									this.InstallActionDataLbl.Text = Language.PleaseWait;

									this.mb_ScriptInProgress = li_ProgressInts[3] == 1;
									
									break;
								// Type 1 moves the bar by the ticks in field 1, in the current
								// direction, only when field 2 is 0. The same condition switches
								// detail text on or off.
								case 1:
									// ProgressReport messages update the progress.
									if (li_ProgressInts[2] == 0)
									{
										// increment the progress bar
										if (this.mb_ForwardProgress)
										{
											this.SetProgressValue(this.InstallProgressBar.Value + li_ProgressInts[1]);
										}
										else if (!this.mb_ForwardProgress)
										{
											this.SetProgressValue(this.InstallProgressBar.Value - li_ProgressInts[1]);
										}

										this.mb_EnableActionData = true;
									}
									else
									{
										this.mb_EnableActionData = false;
									}
									break;
								// Type 2 wraps around: with a total of 1000, a value of 900 and
								// 200 ticks, the bar goes to 100. When the total is 0 the message
								// is ignored.
								case 2:
									// Progress bar wieder vorwärs schieben, wenn Progress weitergeht
									if (this.mi_ProgressTotal != 0)
									{
										if (this.InstallProgressBar.Value + li_ProgressInts[1] > this.InstallProgressBar.Maximum)
										{
											this.SetProgressValue(this.InstallProgressBar.Value + li_ProgressInts[1] - this.mi_ProgressTotal);
										}
										else if (mb_ForwardProgress)
										{
											this.SetProgressValue(this.InstallProgressBar.Value + li_ProgressInts[1]);
										}
										else if (!this.mb_ForwardProgress)
										{
											SetProgressValue(this.InstallProgressBar.Value - li_ProgressInts[1]);
										}
									}
									break;
								default:
									break;
							}
						}
					}
					returnValue = 1; // Return 1 for OK.
					break;
				// Terminate leaves the return value at -1.
				case InstallMessage.Terminate:
					this.InstallStatusLbl.Text = Language.SuccessfullLong;
					this.InstallActionDataLbl.Text = "";
					break;
				default:
					break;
			}

			Trace.WriteLine(String.Format("Type: {0}, '{1}'", messageType.ToString(), as_Message)); // messageType

			return returnValue;
		}

		/// <summary>
		/// Keeps the text after the first ": ", trimmed, so "Copying: file.dll" gives "file.dll".
		/// Without ": " the whole message comes back trimmed, because IndexOf's -1 plus 1 is 0.
		/// </summary>
		string ParseActionMessage(string as_Message)
		{
			return as_Message.Substring(as_Message.IndexOf(": ") + 1).Trim();
		}

		/// <summary>
		/// Always reports success. Fields containing ':' are skipped, every other field fills the
		/// next slot, and text that is not a number is stored as 0.
		/// </summary>
		bool TryParseProgressString(string as_Message, out int[] ak_ProgressInts)
		{
			int[] li_ProgressInts = new int[5];

			//Extract progress message information.
			string[] ls_ProgressData = as_Message.Split(new char[] { ' ' });

			int i = 0;

			foreach (string ls_Field in ls_ProgressData)
			{
				if (!ls_Field.Contains(":"))
				{
					Int32.TryParse(ls_Field, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out li_ProgressInts[i++]);
				}
			}

			ak_ProgressInts = li_ProgressInts;

			return true;
		}

		public bool StartInstall(string as_Parameters)
		{
			return this.Install(as_Parameters);
		}

		/// <summary>
		/// Prefixes update properties. Like the other Start methods, it returns true at once when
		/// the package list is empty.
		/// </summary>
		public bool StartUpdate(string as_Parameters)
		{
			return this.Install(String.Format("REINSTALLMODE=vomus UPGRADINGPRODUCTCODE=1 {0}", as_Parameters));
		}

		/// <summary>
		/// Start menu entries are removed only when Install returns true, which also happens after
		/// a cancel has been rolled back.
		/// </summary>
		public bool StartUninstall(string as_MsiParameters, string as_PathToRegistry)
		{
			bool success = this.StartUninstall(as_MsiParameters);

			if (success)
			{
				RemoveStartMenuEntrys(as_PathToRegistry);
			}

			return success;
		}

		/// <summary>
		/// StartMenuEntrys holds ';'-separated "package:path" entries. An entry whose package
		/// matches a listed package is dropped from the value. Its path is deleted only when no
		/// remaining entry mentions it, so paths shared with other packages survive.
		/// </summary>
		private void RemoveStartMenuEntrys(string as_PathToRegistry)
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(as_PathToRegistry, true);
			string starmenuentrys = key.GetValue("StartMenuEntrys") as string;

			if(!String.IsNullOrEmpty(starmenuentrys))
			{
				string[] menuentrys = starmenuentrys.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

				// Reverse order handles later entries first, so a shortcut recorded after its
				// folder is deleted before that folder is tried.
				Array.Reverse(menuentrys);

				foreach(string menuentry in menuentrys)
				{
					// Splitting at the first ':' only keeps drive letters intact: "a.msi:C:\x.lnk"
					// gives "a.msi" and "C:\x.lnk".
					string[] fileToPath = menuentry.Split(new char[] { ':' }, 2);

					if (fileToPath.Length == 2)
					{
						bool removeFile = false;

						foreach (k_InstallerSettingsFile file in this.mk_MSIFiles)
						{
							string fileName = Path.GetFileName(file.FileName);

							if (fileToPath[0] == fileName)
							{
								starmenuentrys = starmenuentrys.Replace(menuentry, "");

								if(starmenuentrys.Contains(fileToPath[1]) == false)
								{
									removeFile = true;
								}
							}
						}

						if (removeFile)
						{
							if (File.Exists(fileToPath[1]))
							{
								File.Delete(fileToPath[1]);
							}
							else if (Directory.Exists(fileToPath[1]))
							{
								// Directory.Delete without recursion throws if the folder is not
								// empty.
								Directory.Delete(fileToPath[1]);
							}
						}
					}
				}

				key.SetValue("StartMenuEntrys", starmenuentrys);
			}
			key.Close();
		}

		private bool StartUninstall(string as_Parameters)
		{
			return this.Install(String.Format("REMOVE=ALL {0}", as_Parameters));
		}

		/// <summary>
		/// Values outside the bar's range are ignored and return false instead of throwing.
		/// </summary>
		private bool SetProgressValue(int ai_Value)
		{
			if (ai_Value > this.mk_InstallProgressBar.Maximum || ai_Value < this.mk_InstallProgressBar.Minimum)
				return false;

			this.mk_InstallProgressBar.Value = ai_Value;

			return true;
		}

		/// <summary>
		/// Runs the packages in list order and returns false only after an exception. Completed
		/// packages collect in k_MSIFiles; this is what gets rolled back on error or cancel, and
		/// what receives start menu entries after a full run.
		/// </summary>
		private bool Install(string as_CommandLine)
		{
			if(this.mk_MSIFiles.Count == 0)
			{
				return true;
			}

			k_InstallerSettingsFile k_CurrentMSI = null;

			List<k_InstallerSettingsFile> k_MSIFiles = new List<k_InstallerSettingsFile>(this.mk_MSIFiles.Count);

			bool b_NeedsRestart;

			try
			{
				foreach (k_InstallerSettingsFile k_MSI in this.mk_MSIFiles)
				{
					if (k_MSI == this.mk_MSIFiles[this.mk_MSIFiles.Count - 1])
					{
						// The last install step may only be interrupted by a windows restart.
						this.mk_Wizard.CancelBtn.Enabled = false;
					}

					k_CurrentMSI = k_MSI;

					this.mk_NextInstallation(k_MSI);

					this.InstallStatusLbl.Text = String.Format("{0}: {1}", Language.RunningSetup, k_MSI.Caption);
					this.InstallActionDataLbl.Text = Language.PleaseWait;
					k_MSI.Install(as_CommandLine, mk_AdditionalCommandlines, out b_NeedsRestart);

					if(k_MSI is IProgressbarProgressor)
					{
						IProgressbarProgressor ipp_MSI = k_MSI as IProgressbarProgressor;

						// Polls every 50 ms while pumping window messages. The maximum grows with
						// Ticks: 8 ticks give 8 + 3·10 = 38 with a value of 7.
						while(!ipp_MSI.ExecutableReady)
						{
							this.mk_InstallProgressBar.Maximum = ipp_MSI.Ticks + (int)Math.Ceiling(Math.Log(ipp_MSI.Ticks, 2)) * 10;
							this.SetProgressValue(ipp_MSI.Ticks - 1);

							Application.DoEvents();
							Thread.Sleep(50);
						}

						this.mk_InstallProgressBar.Maximum = 100;
						this.SetProgressValue(100);

						// A negative exit code becomes an exception, so the catch below rolls
						// back.
						if(ipp_MSI.ExitCode < 0)
						{
							throw new ApplicationException(String.Format("An error occured while executing {0} ({1}). Please run setup again!", k_MSI.Caption, k_MSI.FileName));
						}
					}

					// Only the first package that needs a restart adds the key; later ones find it
					// already present.
					if (b_NeedsRestart && !this.mk_Wizard.SavedValues.ContainsKey("NeedRestart"))
					{
						this.mk_Wizard.SavedValues.Add("NeedRestart", "1");
					}

					k_MSIFiles.Add(k_MSI);

					this.mk_InstallationSuccess(k_MSI);

					// Cancel is checked after the current package has been counted as done, so it
					// is rolled back too, and the method still returns true.
					if(this.mb_Canceled)
					{
						this.DoRollback(k_MSIFiles, as_CommandLine);

						return true;
					}
				}
			}
			catch(Exception ex)
			{
				// When the failure comes from a package's own install, that package is not yet in
				// k_MSIFiles, so only earlier packages are rolled back.
				this.DoRollback(k_MSIFiles, as_CommandLine);
				this.mk_InstallationError(k_CurrentMSI, ex);
				return false;
			}

			// Reached only when every package finished without a cancel.
			foreach(k_InstallerSettingsFile file in k_MSIFiles)
			{
				file.CreateStartMenuEntrys(this.ms_PathToRegistry);
			}

			return true;
		}

		/// <summary>
		/// Rebuilds the package list from InstalledFiles; with an empty value the current list
		/// stays. Untagged records from older installs are read as caption, description and file. A
		/// package is left out only when the wizard saved "0" under its file name.
		/// </summary>
		public void PrepareUninstall(string as_PathToRegistry)
		{
			this.PathToRegistry = as_PathToRegistry;

			RegistryKey key = Registry.LocalMachine.OpenSubKey(as_PathToRegistry);
			string files = key.GetValue("InstalledFiles") as string;

			if (!String.IsNullOrEmpty(files))
			{
				this.mk_MSIFiles = new List<k_InstallerSettingsFile>();

				// Substring(1) drops the leading '|' that every written record starts with, so the
				// split yields no empty first record.
				string installedFiles = files.Substring(1);
				string[] records = installedFiles.Split(new char[] { '|' });

				foreach (string file in records)
				{
					string[] installFile = file.Split(new char[] { ',' });

					k_InstallerSettingsFile k_File = null;

					if (installFile[0] != "MSI" && installFile[0] != "EXE") // Kapselung alter MSIs
					{
						k_File = new k_InstallerSettingsMSIFile();
						// The placeholder token is turned back into the commas it replaced when
						// the record was written.
						k_File.Caption = installFile[0].Replace("[²³{}]", ",");
						k_File.Description = installFile[1].Replace("[²³{}]", ",");
						k_File.FileName = installFile[2].Replace("[²³{}]", ",");
					}
					else
					{
						k_File = this.ExtractInstallFile(installFile);
					}

					if (this.mk_Wizard == null || !this.mk_Wizard.SavedValues.ContainsKey(k_File.FileName) || this.mk_Wizard.SavedValues[k_File.FileName] != "0")
					{
						this.MSIFiles.Add(k_File);
					}
				}
			}
			key.Close();
		}

		/// <summary>
		/// Parses the same way as PrepareUninstall, but only MSI packages are kept and EXE records
		/// are dropped.
		/// </summary>
		public void PrepareUpdate(string as_PathToRegistry)
		{
			this.PathToRegistry = as_PathToRegistry;

			RegistryKey key = Registry.LocalMachine.OpenSubKey(as_PathToRegistry);
			string files = key.GetValue("InstalledFiles") as string;

			if (!String.IsNullOrEmpty(files))
			{
				this.mk_MSIFiles = new List<k_InstallerSettingsFile>();

				string installedFiles = files.Substring(1);
				string[] records = installedFiles.Split(new char[] { '|' });

				foreach (string file in records)
				{
					string[] installFile = file.Split(new char[] { ',' });

					k_InstallerSettingsFile k_File = null;

					if (installFile[0] != "MSI" && installFile[0] != "EXE") // Kapselung alter MSIs
					{
						k_File = new k_InstallerSettingsMSIFile();
						k_File.Caption = installFile[0].Replace("[²³{}]", ",");
						k_File.Description = installFile[1].Replace("[²³{}]", ",");
						k_File.FileName = installFile[2].Replace("[²³{}]", ",");
					}
					else
					{
						k_File = this.ExtractInstallFile(installFile);
					}

					if (k_File is k_InstallerSettingsMSIFile)
					{
						this.MSIFiles.Add(k_File);
					}
				}
			}
			key.Close();
		}

		/// <summary>
		/// MSI records hold caption, description, file and optional; EXE records add parameters
		/// before optional. An optional flag that cannot be parsed becomes false, and an unknown
		/// tag returns null.
		/// </summary>
		private k_InstallerSettingsFile ExtractInstallFile(string[] ak_InstallFile)
		{
			k_InstallerSettingsFile k_File = null;

			if (ak_InstallFile[0] == "MSI")
			{
				k_File = new k_InstallerSettingsMSIFile();
				k_File.Caption = ak_InstallFile[1].Replace("[²³{}]", ",");
				k_File.Description = ak_InstallFile[2].Replace("[²³{}]", ",");
				k_File.FileName = ak_InstallFile[3].Replace("[²³{}]", ",");

				Boolean optional = false;

				Boolean.TryParse(ak_InstallFile[4], out optional);

				k_File.Optional = optional;
			}
			else if (ak_InstallFile[0] == "EXE")
			{
				// In EXE records written by AddFileToRegistyString, the file and parameters fields
				// hold the uninstall program and its parameters.
				k_File = new k_InstallerSettingsEXEFile();
				k_File.Caption = ak_InstallFile[1].Replace("[²³{}]", ",");
				k_File.Description = ak_InstallFile[2].Replace("[²³{}]", ",");
				k_File.FileName = ak_InstallFile[3].Replace("[²³{}]", ",");
				(k_File as k_InstallerSettingsEXEFile).Parameters = ak_InstallFile[4].Replace("[²³{}]", ",");

				Boolean optional = false;

				Boolean.TryParse(ak_InstallFile[5], out optional);

				k_File.Optional = optional;
			}

			return k_File;
		}

		/// <summary>
		/// Rewrites InstalledFiles to keep only records whose file matches no package in the
		/// current list. Matching is by substring in either direction, so "setup.msi" matches
		/// "C:\x\setup.msi". If every record matches, an empty string is written.
		/// </summary>
		public void PrepareUninstallWhenFilesAreLeft(string as_PathToRegistry)
		{
			this.ms_PathToRegistry = as_PathToRegistry;

			RegistryKey key = Registry.LocalMachine.OpenSubKey(as_PathToRegistry, true);
			string files = key.GetValue("InstalledFiles") as string;

			if (!String.IsNullOrEmpty(files))
			{
				StringBuilder sb_installedFiles = new StringBuilder();
				string[] installedFiles = files.Substring(1).Split(new char[] { '|' });

				foreach (string file in installedFiles)
				{
					bool b_existing = false;

					string[] s = file.Split(new char[] { ',' });
					// Untagged records of older installs hold the file as their third field.
					string ls_File = s[0] != "MSI" && s[0] != "EXE" ? s[2] : s[3];

					foreach(k_InstallerSettingsFile mkMSI in this.mk_MSIFiles)
					{
						if(mkMSI.FileName.Contains(ls_File) || ls_File.Contains(mkMSI.FileName))
						{
							b_existing = true;
						}
					}

					if(!b_existing)
					{
						sb_installedFiles.AppendFormat("|{0}", file);
					}
				}

				key.SetValue("InstalledFiles", sb_installedFiles.ToString());
			}
			key.Close();
		}

		/// <summary>
		/// Builds one record with a leading '|', with commas inside fields replaced by the
		/// placeholder token. An EXE package without an uninstall file name yields an empty string
		/// and so is not recorded.
		/// </summary>
		private string AddFileToRegistyString(k_InstallerSettingsFile ak_File)
		{
			k_InstallerSettingsMSIFile k_MSIFile;
			k_InstallerSettingsEXEFile k_EXEFile;

			if (ak_File is k_InstallerSettingsMSIFile)
			{
				k_MSIFile = ak_File as k_InstallerSettingsMSIFile;

				return String.Format("|MSI,{0},{1},{2},{3}", k_MSIFile.Caption.Replace(",", "[²³{}]"), k_MSIFile.Description.Replace(",", "[²³{}]"), k_MSIFile.FileName.Replace(",", "[²³{}]"), k_MSIFile.Optional);
			}
			else if((ak_File as k_InstallerSettingsEXEFile).UninstallFileName != String.Empty)
			{
				k_EXEFile = ak_File as k_InstallerSettingsEXEFile;

				return String.Format("|EXE,{0},{1},{2},{3},{4}", k_EXEFile.Caption.Replace(",", "[²³{}]"), k_EXEFile.Description.Replace(",", "[²³{}]"), k_EXEFile.UninstallFileName.Replace(",", "[²³{}]"), k_EXEFile.UninstallParameters.Replace(",", "[²³{}]"), k_EXEFile.Optional);
			}

			return String.Empty;
		}

		/// <summary>
		/// Creates the key if needed and overwrites Installed, Build and InstalledFiles from the
		/// current list, so the list must be filled first.
		/// </summary>
		public void PrepareInstall(string as_PathToRegistry, Int32 ai_InstallerBuild)
		{
			this.ms_PathToRegistry = as_PathToRegistry;

			RegistryKey key = Registry.LocalMachine.CreateSubKey(as_PathToRegistry);
			key.SetValue("Installed", 1);
			key.SetValue("Build", ai_InstallerBuild);

			StringBuilder installedFiles = new StringBuilder();

			foreach (k_InstallerSettingsFile file in this.MSIFiles)
			{
				installedFiles.Append(AddFileToRegistyString(file));
			}

			key.SetValue("InstalledFiles", installedFiles.ToString());
			key.Close();
		}

		/// <summary>
		/// Marks the wizard as rolled back and takes uninstall mode from SavedValues["uninstall"]
		/// == "1". The rollback work is left to the InstallationRollback constructor, and the
		/// instance is not kept.
		/// </summary>
		private void DoRollback(List<k_InstallerSettingsFile> ak_InstallationsFiles, string as_CommandLine)
		{
			if(!this.mk_Wizard.SavedValues.ContainsKey("Rollback"))
			{
				this.mk_Wizard.SavedValues.Add("Rollback", "1");
			}

			bool b_IsUninstall = false;

			if(this.mk_Wizard.SavedValues.ContainsKey("uninstall") && this.mk_Wizard.SavedValues["uninstall"] == "1")
			{
				b_IsUninstall = true;
			}

			new InstallationRollback(ak_InstallationsFiles, b_IsUninstall, this.ms_PathToRegistry);
		}

		/// <summary>
		/// Looks up a Windows special folder through the Windows Script Host shell; any exception
		/// yields an empty string.
		/// </summary>
		public static string SpecialFolder(object as_SpecialFolder)
		{
			try
			{
				WshShell shell = new WshShell();

				return (string)shell.SpecialFolders.Item(ref as_SpecialFolder);
			}
			catch
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Does a case-insensitive suffix match on each process's main module path, so "up.exe"
		/// also matches "setup.exe". Processes whose module cannot be read are skipped, and every
		/// Process object is disposed.
		/// </summary>
		public static bool IsProcessRunning(string as_ProcessName)
		{
			as_ProcessName = as_ProcessName.ToLower();

			Process[] processes = Process.GetProcesses();

			foreach (Process process in processes)
			{
				try
				{
					if (process.MainModule.FileName.ToLower().EndsWith(as_ProcessName))
					{
						return true;
					}
				}
				catch
				{ }
				finally
				{
					process.Dispose();
				}
			}

			return false;
		}
	}
}
