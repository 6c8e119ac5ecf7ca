/*
 * Shows a map page in one embedded browser and a data page in a second. It reads seismic
 * parameters from the data page's elements into a 3×9 table, derives values for four limit states
 * by interpolating on return period, and shows them in a property grid for editing and saving to
 * XML. The constructor reads a pipe-separated argument line and may load parameters from an XML
 * file. Load then navigates wB1 to a map URL built from the coordinates and runs the import chain:
 * read lat/lng from wB1, navigate wB2, read its table, compute, fill the grid. All of this shares
 * one ParametriSismici object and the status string, which serves as both a busy marker and a
 * navigation-completed signal. Synchronous wrappers pump the message loop with DoEvents and 10 ms
 * sleeps so that async WebView2 calls can finish on the UI thread.
 */
using System;
using System.IO;
using System.Windows.Forms;
using XtremePropertyGrid;
using System.Xml;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;

namespace MappeSismiche
{
	/// <summary>
	/// Everything here runs on the UI thread. Browser work is waited on by polling loops that call
	/// DoEvents, not by awaiting, so other event handlers can run while a wait is in progress.
	/// </summary>
	public class frmMappaINGV : Form
	{
		/// <summary>
		/// 0 blocks saving in salva_dati and in the save menu and adds the light/demo title. 1 is
		/// set only when the fourth argument field matches the fixed code, and it makes the close
		/// menu offer a save.
		/// </summary>
		public int Auth = 0;
		/// <summary>
		/// When true, diagnostic message boxes appear during argument parsing and saving, and
		/// salva_dati runs even with Auth at 0.
		/// </summary>
		private bool modetest = false;
		/// <summary>
		/// Signature for the CommunicateEvent notification. No method in this class raises the
		/// event; the constructor subscribes only the form's own empty handler.
		/// </summary>
		public delegate void Communicate(string action, string tag, object Obj);
		public event Communicate CommunicateEvent;
		public string fileINGV = "ingv2004.txt";
		List<clINGVPoint> MappaPunti = new List<clINGVPoint>();
		/// <summary>
		/// Overwritten in inizializza with the current culture's decimal separator, for example ","
		/// under an Italian culture.
		/// </summary>
		public string Virgoladecimale = ".";
		/// <summary>
		/// Starts as temp\ParSism_temp.xml under the startup folder, which inizializza reads at
		/// startup. salva_dati later reassigns it to the path it actually writes.
		/// </summary>
		public string fileDataINGV = "";
		/// <summary>
		/// The one parameter object that every step shares. The XML readers fill it, Leggidati_wB2
		/// writes its matrix, calcola_parametri_sismici derives values from that matrix, carica_GD
		/// displays it, PG2_ValueChanged edits it and salva_dati serialises it.
		/// </summary>
		clParametriINGV ParametriSismici = new clParametriINGV();
		/// <summary>
		/// Holds the name of the running step, or "" when idle. The NavigationCompleted handlers
		/// set a completion marker that the synchronous navigate loops poll for, and carica_GD does
		/// nothing while the field is non-empty. Because there is a single field, any step that
		/// starts overwrites the value left by the previous one.
		/// </summary>
		string status = "";
		/// <summary>
		/// Destination folder from the first argument field, or "" when that folder does not exist.
		/// salva_dati combines it with FileNameDest to form the save path.
		/// </summary>
		public string PathDest = "";
		public string FileNameDest = "";
		/// <summary>
		/// Optional fifth argument field. salva_dati uses it as the fallback file name, or as the
		/// name of an extra copy written into the temp folder.
		/// </summary>
		public string FileNameSave = "";
		public string parent_software = "";
		public string release = "release 25.03.19";

		/// <summary>
		/// InitializeComponent must run before inizializza, which collapses a panel of
		/// splitContainer2. The argument file is read after inizializza, so its values overwrite
		/// those from the temp file. Fields absent from the argument file keep the temp-file
		/// values.
		/// </summary>
		public frmMappaINGV(string[] args)
		{
			InitializeComponent();
			CommunicateEvent += FrmMappaINGV_CommunicateEvent;
			inizializza();
			// With an empty args array, args_xx is "". Split then returns one empty field,
			// PathDest fails Directory.Exists and becomes "", and the title gains only " - ".
			if (args != null)
			{
				string args_xx = "";
				for (int i = 0; i < args.Length; i++)
				{
					args_xx = args_xx + args[i] + " ";
				}
				// The parent passes one pipe-separated line, and joining args with spaces first
				// restores fields the command line split at spaces. Example: args {"C:\Dati",
				// "Prog|file.xml|Legno"} become "C:\Dati Prog|file.xml|Legno ", then the fields
				// "C:\Dati Prog", "file.xml" and "Legno ". The fields are: 0 destination folder, 1
				// data file name, 2 parent program, 3 authorisation code, 4 save copy name.
				string[] args2 = args_xx.Split('|');
				if (modetest)
				{
					MessageBox.Show(args2.Length.ToString());
				}
				// Split always returns at least one element, so this branch always runs and
				// PathDest is always set here.
				if (args2.Length >= 1)
				{
					PathDest = args2[0].Trim();
					// A folder that does not exist is blanked rather than rejected. Later steps
					// test for "" to decide whether a destination exists.
					if (!Directory.Exists(PathDest)) PathDest = "";
					this.Text = this.Text + PathDest + " - ";
				}
				if (args2.Length >= 2)
				{
					FileNameDest = args2[1].Trim();
					// PathDest is already "" when the folder was missing, and Directory.Exists("")
					// is false, so the file name is dropped whenever no valid folder came first.
					if (!Directory.Exists(PathDest))
					{
						FileNameDest = "";
					}
					this.Text = this.Text + FileNameDest + " - ";
				}
				if (args2.Length >= 3)
				{
					parent_software = args2[2].Trim();
					// The title shows the raw field, while parent_software stores the trimmed
					// value.
					this.Text = this.Text + "sw " + args2[2];
				}
				if (args2.Length >= 4)
				{
					// Only an exact match of the trimmed fourth field enables the full mode. Any
					// other value, or a missing field, leaves Auth at 0.
					if (args2[3].Trim() == "AUTH_CODE_PLACEHOLDER")
					{
						this.Auth = 1;
						this.Text = this.Text + " - versione Full ";
					}
				}
				if (args2.Length >= 5)
				{
					// Cleared like FileNameDest when no valid destination folder was given, so an
					// extra copy is never requested without one.
					FileNameSave = args2[4].Trim();
					if (!Directory.Exists(PathDest))
					{
						FileNameSave = "";
					}
				}
				if (modetest)
				{
					MessageBox.Show(PathDest + "\n" + FileNameDest);
				}
				// Release and demo tags go on after all fields have been appended, so they always
				// close the title text.
				this.Text = this.Text + " " + release;
				if (Auth == 0)
				{
					this.Text = this.Text + "  - versione light/demo ";
				}
				// Reads only when both folder and file name survived validation. On a read failure
				// the warning is shown and the defaults or temp-file values stay in
				// ParametriSismici.
				if (PathDest != "" && FileNameDest != "")
				{
					string x01 = Path.Combine(PathDest, FileNameDest);
					this.Text = this.Text + " - " + x01;
					if (File.Exists(x01))
					{
						if (ParamSismici_read_from_file_xml(x01, ref ParametriSismici) == false)
						{
							MessageBox.Show("Impossibile leggere i parametri sismici dal file dati, verranno caricati i valori di default sulla mappa.", "lettura param. sismici", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}
			}
		}
		/// <summary>
		/// Empty handler, so raising CommunicateEvent has no effect inside this form.
		/// </summary>
		private void FrmMappaINGV_CommunicateEvent(string action, string tag, object Obj)
		{
		}
		/// <summary>
		/// Launches the executable at a fixed path with a sample argument line in the pipe format
		/// (folder|file|parent|code). It does so only if no running process name contains "mappe",
		/// compared in lower case; otherwise it warns and does nothing.
		/// </summary>
		private void test_rel_args()
		{
			string path1 = @"F:/progetti/sw/MappeSismiche/bin/Release/MappeSismiche.exe";
			if (File.Exists(path1) == false) return;
			bool eseguibiloaperto = false;
			foreach (Process prr in Process.GetProcesses())
			{
				if (!prr.ProcessName.ToLower().Contains("mappe")) continue;
				eseguibiloaperto = true;
				break;
			}
			if (eseguibiloaperto == false)
			{
				Process p = new Process();
				try
				{
					string path2 = @"C:/Program Files (x86)/briradex/IxraVel/temp";
					p.StartInfo.FileName = path1;
					// Same field order that the constructor parses: destination folder, data file,
					// parent program, authorisation code.
					p.StartInfo.Arguments = path2 + "|ParSism_temp.xml" + "|Legno" + "|AUTH_CODE_PLACEHOLDER";
					p.StartInfo.UseShellExecute = false;
					p.StartInfo.RedirectStandardOutput = true;
					p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
					p.StartInfo.CreateNoWindow = false;
					p.Start();
				}
                catch (Exception ex)
                {
					MessageBox.Show("Impossibile eseguire l'applicazione 'alberia'':\n" + ex.Message, "errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
			}
			else
			{
				MessageBox.Show("L'applicazione 'alberia 2.0' è già aperta.\n" +
					"Chiudere l'applicazione e riprovare"
					, "alberia 2.0", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
		}
		#region form operations
		private void frmMappaINGV_Load(object sender, EventArgs e)
		{
			form_Load();
		}
		private void form_Load()
		{
			// Replaces the designer icon with one built from the first image in imageList1, so
			// imageList1 must hold at least one image.
			this.Icon = Icon.FromHandle(((Bitmap)imageList1.Images[0]).GetHicon());
			// Its task is not awaited. The call runs synchronously up to the first await, and the
			// rest continues as messages are pumped, for example inside the navigate polling
			// loops.
			wv_Initialized(null, null);
			// Blocks the UI thread for 100 ms without pumping messages.
			System.Threading.Thread.Sleep(100);
			// Link "" makes carica_googlemap build the map URL from the current coordinates.
			// Argument 0 skips the chained import, because the next lines run it through
			// carica_dati_PG_da_wB1.
			int ret = carica_googlemap("", 0);

			System.Threading.Thread.Sleep(100);
			// 0 means the map navigation timed out, so importing from the map page is skipped.
			if (ret == 0) return;
			carica_dati_PG_da_wB1();
		}

		#endregion

		/// <summary>
		/// Polls at most 999 times, since count_out is decremented before the test, with 10 ms
		/// sleeps, which is about 10 s. It returns 1 whether or not the task finished; waitSecond
		/// is not read.
		/// </summary>
		public int WaitAsyncTask(int waitSecond, System.Runtime.CompilerServices.TaskAwaiter activeTask)
		{
			double count_out = 1000;
			while (!activeTask.IsCompleted && ((count_out = count_out - 1) > 0))
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return 1;
		}
		private async Task<int> wv_Initialized(Object sender, EventArgs e)
		{
			// Builds StartupPath\runtimes\win-x64\native, the folder passed to
			// SetLoaderDllFolderPath for the WebView2 loader library.
			string path_runtimes = Path.Combine(Path.Combine(Path.Combine(Application.StartupPath, "runtimes"), "win-x64"), "native");
			string datafolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			datafolder = datafolder + "\\elneRia";
			// Sets the user data folder, a subfolder of roaming application data, through the
			// WEBVIEW2_USER_DATA_FOLDER environment variable. Controls initialised with a null
			// environment pick up this variable.
			Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", datafolder);
			// The environment task returned here is discarded. The EnsureCoreWebView2Async(null)
			// calls below create their own default environments.
			CoreWebView2Environment.CreateAsync(null, datafolder);
			CoreWebView2Environment.SetLoaderDllFolderPath(path_runtimes);
			// Initialises wB1 and then wB2. wB2.CoreWebView2 stays null until the second await
			// completes, and the WB2 getters return "" while it is null.
			await wB1.EnsureCoreWebView2Async(null);
			await wB2.EnsureCoreWebView2Async(null);
			return 1;
		}

		#region browser 1 WebView2
		/// <summary>
		/// Waits up to about 10 s (999 × 10 ms) for wB1 to initialise, pumping messages, then
		/// starts navigation and attaches the handlers. The handlers are attached after Navigate,
		/// but the events arrive through the message loop, so they are not missed. Removing each
		/// handler before adding it keeps exactly one subscription across repeated navigations;
		/// without that, every call would add another.
		/// </summary>
		private async Task<int> WB1_navigate_async(string link)
		{
			status = "WB1_navigate_async";
			int step = 1000;
			try
			{
				var envTask = wB1.EnsureCoreWebView2Async(null);
				while (!envTask.IsCompleted && ((step = step - 1) > 0))
				{
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(10);
				}
				// Ends with 0 if the control is still initialising. WB1_navigate checks only
				// whether this task has finished, not the value it returns.
				if (!envTask.IsCompleted)
				{
					return 0;
				}
				wB1.CoreWebView2.Navigate(link);
				wB1.NavigationCompleted -= WB1_NavigationCompleted;
				wB1.NavigationCompleted += WB1_NavigationCompleted;
				wB1.CoreWebView2.DOMContentLoaded -= WB1_DOMContentLoaded;
				wB1.CoreWebView2.DOMContentLoaded += WB1_DOMContentLoaded;
				return 1;
			}
			catch (Exception ex)
			{
				// A failure here is reported and the method falls through to return 1, with status
				// cleared, so WB1_navigate sees a completed task.
				MessageBox.Show("Impossibile caricare i dati della pagina \n" + link + "\n nel form:\n\n" + ex.Message, "alberia", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			status = "";
			return 1;
		}
		/// <summary>
		/// Starts the async navigation and polls up to 499 times at 10 ms, about 5 s, until
		/// WB1_NavigationCompleted stores its marker in status. It then clears status and returns 1
		/// if the async part has finished, otherwise 0. A navigation that completes after the
		/// timeout still sets the marker later.
		/// </summary>
		private int WB1_navigate(string link)
		{
			status = "WB1_navigate";
			int step = 500;
			Task<int> task = WB1_navigate_async(link);
			// The async method sets status to its own name before its first await, so this loop
			// ends only when the completion handler overwrites it or the count runs out.
			while (((step = step - 1) > 0) && (status != "WB1_navigation_completed"))
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			status = "";
			if (!task.IsCompleted)
			{
				return 0;
			}
			return 1;
		}
		/// <summary>
		/// Same polling scheme for wB2, with the same 5 s limit and the WB2 completion marker.
		/// </summary>
		private int WB2_navigate(string link)
		{
			status = "WB2_navigate";
			int step = 500;
			Task<int> task = WB2_navigate_async(link);
			while ((status != "WB2_navigation_completed") && ((step = step - 1) > 0))
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			status = "";
			if (!task.IsCompleted)
			{
				return 0;
			}
			return 1;
		}
		/// <summary>
		/// Unlike the wB1 version, this does not stop when initialisation is still pending after
		/// the wait. Navigate is called anyway, and any exception is shown and ends in the shared
		/// fall-through return 1.
		/// </summary>
		private async Task<int> WB2_navigate_async(string link)
		{
			status = "WB2_navigate_async";
			int step = 1000;
			try
			{
				var envTask = wB2.EnsureCoreWebView2Async(null);
				while (!envTask.IsCompleted && ((step = step - 1) > 0))
				{
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(10);
				}
				wB2.CoreWebView2.Navigate(link);
				wB2.NavigationCompleted -= WB2_NavigationCompleted;
				wB2.NavigationCompleted += WB2_NavigationCompleted;
				wB2.CoreWebView2.DOMContentLoaded -= WB2_DOMContentLoaded;
				wB2.CoreWebView2.DOMContentLoaded += WB2_DOMContentLoaded;
				return 1;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Impossibile caricare i dati della pagina \n" + link + "\n nel form:\n\n" + ex.Message, "alberia", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			status = "";
			return 1;
		}
		/// <summary>
		/// Sets status and clears it at once, so the net effect is status = "". If this event
		/// arrives after the completion marker was stored, it wipes that marker.
		/// </summary>
		private async void WB2_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
		{
			status = "CoreWebView2_DOMContentLoaded";
			status = "";
		}
		private async void WB1_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
		{
			status = "CoreWebView2_DOMContentLoaded";
			status = "";
		}
		#endregion
		/// <summary>
		/// Prepares the temp data path and decimal separator, hides the data browser's panel, loads
		/// parameters from the temp file if it exists, then starts WebView2 initialisation. A read
		/// failure returns before the initialisation call; Load calls wv_Initialized again
		/// regardless.
		/// </summary>
		private void inizializza()
		{
			string path1 = Path.Combine(Application.StartupPath, "temp");
			fileDataINGV = Path.Combine(path1, "ParSism_temp.xml");
			Virgoladecimale = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			// Panel2 holds wB2, so the data page is hidden from view but is still navigated and
			// read.
			this.splitContainer2.Panel2Collapsed = true;
			if (File.Exists(fileDataINGV))
			{
				if (ParamSismici_read_from_file_xml(fileDataINGV, ref ParametriSismici) == false)
				{
					MessageBox.Show("Impossibile leggere i parametri sismici dal file dati", "lettura param. sismici", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			System.Threading.Thread.Sleep(100);
			wv_Initialized(null, null);
		}
		/// <summary>
		/// Accepts two layouts: a document element "root" whose first child is read, or that node
		/// itself. A "progetto" node is read field by field from its own child elements, and a
		/// "ParCalcolo" or "ParametriINGV" node (the element xml_write writes, which salva_dati saves)
		/// is handed to xml_read. A node of any other name is skipped and still returns true. Absent
		/// fields leave the current values, so defaults or earlier values survive. Returns false for
		/// a missing file or any exception, but fields assigned before the exception keep their new
		/// values.
		/// </summary>
		private bool ParamSismici_read_from_file_xml(string filedat, ref clParametriINGV ParSismici)
		{
			// Checked before the try block, which makes a missing file return false rather than
			// raise an error.
			if (File.Exists(filedat) == false) return false;
			// Opening and closing a reader probes whether the file can be read. This sits outside
			// the try block, so an error here, such as a locked file, escapes to the caller
			// instead of returning false.
			using (StreamReader sr = new StreamReader(filedat))
			{
				sr.Close();
				sr.Dispose();
			}
			try
			{
				XmlDocument xdoc = new XmlDocument();
				// With no resolver, loading fetches no external DTDs or entities that the file
				// references.
				xdoc.XmlResolver = null;
				xdoc.Load(filedat);
				// Takes the last top-level node, which for "<?xml ...?><root>..." is the root
				// element at index 1, after the declaration.
				XmlNode root1 = xdoc.ChildNodes[xdoc.ChildNodes.Count - 1];
				if (ParSismici == null) ParSismici = new clParametriINGV();
				XmlNode root = null;
				// For a file written by salva_dati, <root><ParametriINGV/></root> or similar, this
				// selects root's first child, the element that xml_write produced.
				if (root1.Name == "root" && root1.HasChildNodes) root = root1.ChildNodes[0];
				if (root == null) root = root1;
				if (root.Name == "progetto")
				{
					// The paths below start at "progetto/", so they are taken from its parent.
					root = root.ParentNode;
					// Example: <root><progetto><latitudine>45.1</latitudine></progetto></root>
					// resolves progetto/latitudine from root and sets latitudine to the converted
					// 45.1.
					XmlNode nodepar = root.SelectSingleNode("progetto/latitudine");
					if (nodepar != null) ParSismici.latitudine = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/longitudine");
					if (nodepar != null) ParSismici.longitudine = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/AgSLO");
					if (nodepar != null) ParSismici.AgSLO = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/AgSLD");
					if (nodepar != null) ParSismici.AgSLD = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/AgSLV");
					if (nodepar != null) ParSismici.AgSLV = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/AgSLC");
					if (nodepar != null) ParSismici.AgSLC = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/St");
					if (nodepar != null) ParSismici.St = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/Ss");
					// Ss, Tcstar and F0 are stored as "|"-separated lists with one value per limit
					// state. Example: "1.5|1.5|1.4|1.3" fills indices 0 to 3. Lists with fewer
					// than four numbers leave the array unchanged, and extra numbers are ignored.
					double[] arrar = nodepar == null ? null : clFunctionsGen.Array_db_from_str(nodepar.InnerText, new char[] { '|' }, true);
					if (arrar != null && arrar.Length > 3)
					{
						for (int i = 0; i < 4; i++)
						{
							ParSismici.Ss[i] = arrar[i];
						}
					}
					nodepar = root.SelectSingleNode("progetto/Tcstar");
					arrar = nodepar == null ? null : clFunctionsGen.Array_db_from_str(nodepar.InnerText, new char[] { '|' }, true);
					if (arrar != null && arrar.Length > 3)
					{
						for (int i = 0; i < 4; i++)
						{
							ParSismici.Tcstar[i] = arrar[i];
						}
					}
					nodepar = root.SelectSingleNode("progetto/F0");
					arrar = nodepar == null ? null : clFunctionsGen.Array_db_from_str(nodepar.InnerText, new char[] { '|' }, true);
					if (arrar != null && arrar.Length > 3)
					{
						for (int i = 0; i < 4; i++)
						{
							ParSismici.F0[i] = arrar[i];
						}
					}
					nodepar = root.SelectSingleNode("progetto/Agmin");
					if (nodepar != null) ParSismici.Agmin = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/Agmax");
					if (nodepar != null) ParSismici.Agmax = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/T1rif");
					if (nodepar != null) ParSismici.T1rif = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/I");
					if (nodepar != null) ParSismici.I = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/H");
					if (nodepar != null) ParSismici.H = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/q");
					if (nodepar != null) ParSismici.q = clFunctionsGen.func_converti_string_to_db(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/Vn");
					// Vn, Cluso and T1 go through the integer converter; every other scalar here
					// is read as a double.
					if (nodepar != null) ParSismici.Vn = clFunctionsGen.func_converti_string_to_int(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/Cluso");
					if (nodepar != null) ParSismici.Cluso = clFunctionsGen.func_converti_string_to_int(nodepar.InnerText);
					nodepar = root.SelectSingleNode("progetto/T1");
					if (nodepar != null) ParSismici.T1 = clFunctionsGen.func_converti_string_to_int(nodepar.InnerText);
				}
				else if (root.Name == "ParCalcolo" || root.Name == "ParametriINGV")
				{
					// Any further field handling for these two node names is left to xml_read.
					ParSismici.xml_read(root);
				}
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}
		/// <summary>
		/// Picks a file name: the argument, else FileNameSave, else FileNameDest, else
		/// "ParaSism_data.xml" when nothing is set or the name lacks ".xml". The file goes into
		/// temp\ unless PathDest and FileNameDest are both set, in which case it is written to
		/// PathDest\FileNameDest. It returns true after the demo refusal too, so true does not
		/// prove that anything was written.
		/// </summary>
		private bool salva_dati(string filedat, ref clParametriINGV ParSismici)
		{
			if (Auth == 0 && modetest == false)
			{
				MessageBox.Show("Salvataggio dati non abilitato nella versione light/demo.", "salva dati", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return true;
			}
			string path1 = Path.Combine(Application.StartupPath, "temp");
			if (!Directory.Exists(path1)) Directory.CreateDirectory(path1);
			// Example: PathDest "C:\Dati", FileNameDest "p.xml", FileNameSave "s", argument "".
			// filedat becomes "s", fails the ".xml" test and becomes "ParaSism_data.xml". The data
			// is written to C:\Dati\p.xml and then copied to temp\s, because filedat differs from
			// FileNameSave.
			if (filedat == "") filedat = FileNameSave;
			if (filedat == "") filedat = FileNameDest;
			if (modetest)
			{
				MessageBox.Show("salva dati FileNameDest\n" + this.FileNameDest);
			}
			// The Contains test is case-sensitive, so a name such as "p.XML" is replaced by the
			// default name.
			if (filedat == "" || !(filedat.Contains(".xml"))) filedat = "ParaSism_data.xml";
			if (modetest)
			{
				MessageBox.Show("salva dati\n" + filedat);
			}
			fileDataINGV = Path.Combine(path1, filedat);
			// A destination that is set but does not exist is reported and redirected to the temp
			// folder, so the later combine uses a folder that exists.
			if (PathDest != "" && !Directory.Exists(PathDest))
			{
				MessageBox.Show("La directory " + PathDest + " non è un percorso valido.", "salva dati", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				PathDest = path1;
			}
			if (FileNameDest != "" && PathDest != "")
			{
				fileDataINGV = Path.Combine(PathDest, FileNameDest);
			}
			try
			{
				// The existence check and delete use filedat as given, which resolves against the
				// working directory when it is a bare name. xdoc.Save below replaces the file at
				// fileDataINGV whether or not it exists.
				if (File.Exists(filedat))
				{
					using (StreamReader sr = new StreamReader(filedat))
					{
						sr.Close();
						sr.Dispose();
					}
					File.Delete(filedat);
				}
				if (!Directory.Exists(path1)) Directory.CreateDirectory(path1);
				XmlDocument xdoc = new XmlDocument();
				XmlDeclaration xmldecl = xdoc.CreateXmlDeclaration("1.0", System.Text.Encoding.UTF8.WebName, null);
				xdoc.AppendChild(xmldecl);
				XmlNode root = xdoc.CreateElement("root");
				xdoc.AppendChild(root);
				// The output is a declaration plus <root> holding the single element returned by
				// xml_write. ParamSismici_read_from_file_xml reads this layout back through its
				// "root" first-child branch.
				root.AppendChild(ParSismici.xml_write(ref xdoc));
				xdoc.Save(fileDataINGV);
				// The copy is made only when the chosen name is not already FileNameSave. Copy
				// errors are ignored, so the main save still counts as successful.
				if (filedat != this.FileNameSave && FileNameSave != "")
				{
					string fsave = Path.Combine(path1, this.FileNameSave);
					try
					{
						if (File.Exists(fsave)) File.Delete(fsave);
						File.Copy(fileDataINGV, fsave, true);
					}
					catch { }
				}
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Impossibile salvare correttamente i dati:\n\n" + ex.Message + "\n\nAttendere alcuni secondi e riprovare.", "salva dati", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}
		/// <summary>
		/// Builds the map URL when link is "", navigates wB1 and optionally chains the data import.
		/// Commas are replaced with dots so that a culture with a decimal comma still sends
		/// "lat=45.5" rather than "lat=45,5".
		/// </summary>
		public int carica_googlemap(string link, int importa_su_W2)
		{
			status = "carica_googlemap";
			Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			double lat = ParametriSismici.latitudine;
			string latS = clFunctionsGen.kf_format_str_number(lat.ToString());
			double lon = ParametriSismici.longitudine;
			string lonS = clFunctionsGen.kf_format_str_number(lon.ToString());
			// Writes per-executable values under the current user's FEATURE_BROWSER_EMULATION key,
			// which governs the emulation mode of the legacy WebBrowser control for those
			// executables. CreateSubKey opens the key if it exists, or creates it.
			using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
			{
				key.SetValue("ixraVel.exe", 10001);
				key.SetValue("ixraVel.vshost.exe", 10001);
				key.Close();
			}
			if (link == "")
			{
				// The base address comes from the app setting "sito_mappe_sismiche". If the
				// setting is missing, concatenating null gives "", and the link starts with
				// "mappa.php?".
				link = System.Configuration.ConfigurationManager.AppSettings["sito_mappe_sismiche"] + "mappa.php?";
				link = link + "lat=" + latS.Replace(",", ".");
				link = link + "&lon=" + lonS.Replace(",", ".");
				link = link + "&Vn=" + clFunctionsGen.kf_format_str_number(ParametriSismici.Vn.ToString());
				link = link + "&cu=" + clFunctionsGen.kf_format_str_number(ParametriSismici.cu.ToString());
				link = link + "&q=" + clFunctionsGen.kf_format_str_number(ParametriSismici.q.ToString());
				link = link + "&Vr=" + ParametriSismici.Vr.ToString();
				link = link + "&vers=2";
			}
			// A 0 from WB1_navigate means the roughly 5 s wait ran out. The method then returns 0
			// before resetting the cursor and status.
			if (WB1_navigate(link) == 0)
			{
				MessageBox.Show("impossibile caricare le mappe", "impostazione googlmaps", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 0;
			}
			this.DisegnaMappatoolStripLink.Text = link;
			Cursor.Current = System.Windows.Forms.Cursors.Default;
			status = "";
			// With 1, the result is that of importa_dati_googlemap_su_WB2, so callers get 0 if the
			// data-page navigation fails.
			if (importa_su_W2 == 1) return importa_dati_googlemap_su_WB2();
			return 1;
		}
		/// <summary>
		/// Reads the chosen point from wB1 (lat and lng as innerHTML, isola as value), builds the
		/// calculation URL and navigates wB2 to it. errpos records the last step reached so that
		/// the error message can name it. The finally block resets status and cursor on every exit,
		/// including the early returns of 0 for null or empty values.
		/// </summary>
		public int importa_dati_googlemap_su_WB2()
		{
			status = "importa_dati_googlemap";
			Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			string str = "";
			string link1 = "";
			int errpos = 0;
			try
			{
				str = WB1_get_element_byID_innertext("lat", "html");
				errpos = 1;
				if (str == null) return 0;
				if (str == "") return 0;
				// Quotes are removed again before parsing. double.Parse uses the current culture
				// and throws on text it cannot read, which lands in the catch with errpos 1.
				ParametriSismici.latitudine = double.Parse(clFunctionsGen.kf_format_str_number(str.Replace("\"", "")));
				errpos = 2;
				str = WB1_get_element_byID_innertext("lng", "html");
				errpos = 2;
				if (str == null) return 0;
				if (str == "") return 0;
				ParametriSismici.longitudine = double.Parse(clFunctionsGen.kf_format_str_number(str));
				errpos = 3;
				// isola is not checked for emptiness and goes into the URL as read, so "" gives
				// "&isola=".
				string isola = WB1_get_element_byID_innertext("isola", "value");
				errpos = 4;
				link1 = System.Configuration.ConfigurationManager.AppSettings["sito_mappe_sismiche"] + "calcoladati.php?";
				// ToString uses the current culture, and the comma replacement turns 45,5 into
				// 45.5 for the query string.
				link1 = link1 + "lat=" + ParametriSismici.latitudine.ToString().Replace(",", ".");
				link1 = link1 + "&lon=" + ParametriSismici.longitudine.ToString().Replace(",", ".");
				link1 = link1 + "&Vr=" + ParametriSismici.Vr.ToString();
				link1 = link1 + "&isola=" + isola;
				link1 = link1 + "&vis=pall";
				errpos = 5;
				int retN = WB2_navigate(link1);
				errpos = 6;
				return retN;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Errore in fase di caricamento dei dati dalla googlemap (err "+errpos.ToString()+") :\n\n" + ex.Message + "\n" + link1 + "\n\n\nAttendere alcuni secondi il completamento del caricamento della pagina e riprovare.", "importa dati googlemap", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 0;
			}
			finally
			{
				status = "";
				Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}
		/// <summary>
		/// Rebuilds PG2 from ParametriSismici: a parameters category and one category for each
		/// limit state, SLO, SLD, SLV and SLC, which use indices 0 to 3 of Tr, F0 and Tcstar. Each
		/// Tag is the key that PG2_ValueChanged switches on. It does nothing while status is
		/// non-empty, so it must run after the current step has cleared status.
		/// </summary>
		public void carica_GD()
		{
			if (status != "") return;
			PG2.Categories.Clear();
			PropertyGridItem param_sism = PG2.AddCategory("parametri sismici");
			param_sism.AddChildItem(PropertyItemType.PropertyItemString, "longitudine", ParametriSismici.longitudine.ToString()).Tag = "longitudine";
			param_sism.AddChildItem(PropertyItemType.PropertyItemString, "latitudine", ParametriSismici.latitudine.ToString()).Tag = "latitudine";
			PropertyGridItem Vn = param_sism.AddChildItem(PropertyItemType.PropertyItemEnum, "Vn", ParametriSismici.Vn.ToString());
			Vn.Tag = "Vn";
			// The enum maps labels to stored values: 10, 50 and 100.
			Vn.Constraints.Add("<=10", 10);
			Vn.Constraints.Add(">=50", 50);
			Vn.Constraints.Add(">=100", 100);
			Vn.Value = ParametriSismici.Vn;
			Vn.Description = "Vita utile della struttura \n vedi p.to .... NTC";
			PropertyGridItem Cluso = param_sism.AddChildItem(PropertyItemType.PropertyItemEnum, "classe d'uso", ParametriSismici.Cluso.ToString());
			Cluso.Constraints.Add("I", 1);
			Cluso.Constraints.Add("II", 2);
			Cluso.Constraints.Add("III", 3);
			Cluso.Constraints.Add("IV", 4);
			Cluso.Value = ParametriSismici.Cluso;
			Cluso.Description = "Classe d'uso della struttura \n vedi p.to .... NTC";
			Cluso.Tag = "Cluso";
			double Vr_vis = ParametriSismici.Vr;
			// A positive Vrmod, set by editing Vr in the grid, is shown in place of the Vr value
			// the object reports.
			if (ParametriSismici.Vrmod > 0) Vr_vis = ParametriSismici.Vrmod;
			PropertyGridItem Vr = param_sism.AddChildItem(PropertyItemType.PropertyItemString, "Vr", Vr_vis.ToString());
			Vr.Tag = "Vr";
			Vr.Description = "Vita di riferimento della struttura";
			PropertyGridItem CatTerr = param_sism.AddChildItem(PropertyItemType.PropertyItemEnum, "Cat. terreno", ParametriSismici.CatTerr);
			// Soil categories A to E are stored as 1 to 5.
			CatTerr.Constraints.Add("A", 1);
			CatTerr.Constraints.Add("B", 2);
			CatTerr.Constraints.Add("C", 3);
			CatTerr.Constraints.Add("D", 4);
			CatTerr.Constraints.Add("E", 5);
			CatTerr.Value = ParametriSismici.CatTerr;
			CatTerr.Tag = "CatTerr";
			CatTerr.Description = "categoria del suolo di fondazione \n vedi D.M. 2008 Tab 3.2.II";
			PropertyGridItem nSt = param_sism.AddChildItem(PropertyItemType.PropertyItemEnum, "Coeff. Topog", ParametriSismici.nSt);
			// Stored values 0 to 3 are indices into St_arrVal, which PG2_ValueChanged uses to set
			// St.
			nSt.Constraints.Add("T1", 0);
			nSt.Constraints.Add("T2", 1);
			nSt.Constraints.Add("T3", 2);
			nSt.Constraints.Add("T4", 3);
			nSt.Value = ParametriSismici.nSt;
			nSt.Tag = "nSt";
			nSt.Description = "coeff. topografico \n vedi D.M. 2008 Tab 3.2.IV";
			PropertyGridItem St = param_sism.AddChildItem(PropertyItemType.PropertyItemString, "St", ParametriSismici.St.ToString());
			St.Value = ParametriSismici.St;
			St.Tag = "St";
			St.Description = "coeff. topografico \n vedi D.M. 2008 Tab 3.2.IV";
			param_sism.Expanded = true;
			// Values are rounded to 5 decimals for display only; ParametriSismici keeps the
			// unrounded values.
			int decimal_pos = 5;
			PropertyGridItem SLO = PG2.AddCategory("SLO");
			SLO.AddChildItem(PropertyItemType.PropertyItemString, "Tr", ParametriSismici.Tr[0]).Tag = "TrSLO";
			SLO.AddChildItem(PropertyItemType.PropertyItemString, "ag", Math.Round(ParametriSismici.AgSLO, decimal_pos).ToString()).Tag = "AgSLO";
			SLO.AddChildItem(PropertyItemType.PropertyItemString, "Fo", Math.Round(ParametriSismici.F0[0], decimal_pos).ToString()).Tag = "FoSLO";
			SLO.AddChildItem(PropertyItemType.PropertyItemString, "Tc*", Math.Round(ParametriSismici.Tcstar[0], decimal_pos).ToString()).Tag = "TcSLO";
			SLO.Expanded = true;
			PropertyGridItem SLD = PG2.AddCategory("SLD");
			SLD.AddChildItem(PropertyItemType.PropertyItemString, "Tr", ParametriSismici.Tr[1]).Tag = "TrSLD";
			SLD.AddChildItem(PropertyItemType.PropertyItemString, "ag", Math.Round(ParametriSismici.AgSLD, decimal_pos).ToString()).Tag = "AgSLD";
			SLD.AddChildItem(PropertyItemType.PropertyItemString, "Fo", Math.Round(ParametriSismici.F0[1], decimal_pos).ToString()).Tag = "FoSLD";
			SLD.AddChildItem(PropertyItemType.PropertyItemString, "Tc*", Math.Round(ParametriSismici.Tcstar[1], decimal_pos).ToString()).Tag = "TcSLD";
			SLD.Expanded = true;
			PropertyGridItem SLV = PG2.AddCategory("SLV");
			SLV.AddChildItem(PropertyItemType.PropertyItemString, "Tr", ParametriSismici.Tr[2]).Tag = "TrSLV";
			SLV.AddChildItem(PropertyItemType.PropertyItemString, "ag", Math.Round(ParametriSismici.AgSLV, decimal_pos).ToString()).Tag = "AgSLV";
			SLV.AddChildItem(PropertyItemType.PropertyItemString, "Fo", Math.Round(ParametriSismici.F0[2], decimal_pos).ToString()).Tag = "FoSLV";
			SLV.AddChildItem(PropertyItemType.PropertyItemString, "Tc*", Math.Round(ParametriSismici.Tcstar[2], decimal_pos).ToString()).Tag = "TcSLV";
			SLV.Expanded = true;
			PropertyGridItem SLC = PG2.AddCategory("SLC");
			SLC.AddChildItem(PropertyItemType.PropertyItemString, "Tr", ParametriSismici.Tr[3]).Tag = "TrSLC";
			SLC.AddChildItem(PropertyItemType.PropertyItemString, "ag", Math.Round(ParametriSismici.AgSLC, decimal_pos).ToString()).Tag = "AgSLC";
			SLC.AddChildItem(PropertyItemType.PropertyItemString, "Fo", Math.Round(ParametriSismici.F0[3], decimal_pos).ToString()).Tag = "FoSLC";
			SLC.AddChildItem(PropertyItemType.PropertyItemString, "Tc*", Math.Round(ParametriSismici.Tcstar[3], decimal_pos).ToString()).Tag = "TcSLC";
			SLC.Expanded = true;
		}
		/// <summary>
		/// Derives ag, F0 and Tc* for the four return periods in Tr from MatrixParSis. Rows 0, 1
		/// and 2 hold ag, F0 and Tc*; columns 0 to 8 match the grid periods 30, 50, 72, 101, 140,
		/// 201, 475, 975 and 2475. A period equal to a grid value copies that column, and a period
		/// between two grid values is interpolated by interpola. Periods up to 30 clamp to column
		/// 0, and 2475 or more clamp to column 8. The ranges do not overlap, so exactly one branch
		/// assigns for any number. A NaN period matches none, leaving ag at 0 and F0/Tcstar
		/// unchanged.
		/// </summary>
		public void calcola_parametri_sismici()
		{
			double val_f, val_i, x1, x2, Trx;
			int ind1, ind2, i;
			double[] ag = new double[4];
			// Agmin and Agmax are the ag values at the first and last grid periods, columns 0 and
			// 8.
			ParametriSismici.Agmin = ParametriSismici.MatrixParSis[0, 0];
			ParametriSismici.Agmax = ParametriSismici.MatrixParSis[0, 8];
			for (i = 0; i < 4; i++)
			{
				Trx = ParametriSismici.Tr[i];
				if (Trx <= 30)
				{
					ag[i] = ParametriSismici.MatrixParSis[0, 0];
					ParametriSismici.F0[i] = ParametriSismici.MatrixParSis[1, 0];
					ParametriSismici.Tcstar[i] = ParametriSismici.MatrixParSis[2, 0];
				}
				if (Trx == 50)
				{
					ag[i] = ParametriSismici.MatrixParSis[0, 1];
					ParametriSismici.F0[i] = ParametriSismici.MatrixParSis[1, 1];
					ParametriSismici.Tcstar[i] = ParametriSismici.MatrixParSis[2, 1];
				}
				if (Trx == 72)
				{
					ag[i] = ParametriSismici.MatrixParSis[0, 2];
					ParametriSismici.F0[i] = ParametriSismici.MatrixParSis[1, 2];
					ParametriSismici.Tcstar[i] = ParametriSismici.MatrixParSis[2, 2];
				}
				if (Trx == 101)
				{
					ag[i] = ParametriSismici.MatrixParSis[0, 3];
					ParametriSismici.F0[i] = ParametriSismici.MatrixParSis[1, 3];
					ParametriSismici.Tcstar[i] = ParametriSismici.MatrixParSis[2, 3];
				}
				if (Trx == 140)
				{
					ag[i] = ParametriSismici.MatrixParSis[0, 4];
					ParametriSismici.F0[i] = ParametriSismici.MatrixParSis[1, 4];
					ParametriSismici.Tcstar[i] = ParametriSismici.MatrixParSis[2, 4];
				}
				if (Trx == 201)
				{
					ag[i] = ParametriSismici.MatrixParSis[0, 5];
					ParametriSismici.F0[i] = ParametriSismici.MatrixParSis[1, 5];
					ParametriSismici.Tcstar[i] = ParametriSismici.MatrixParSis[2, 5];
				}
				if (Trx == 475)
				{
					ag[i] = ParametriSismici.MatrixParSis[0, 6];
					ParametriSismici.F0[i] = ParametriSismici.MatrixParSis[1, 6];
					ParametriSismici.Tcstar[i] = ParametriSismici.MatrixParSis[2, 6];
				}
				if (Trx == 975)
				{
					ag[i] = ParametriSismici.MatrixParSis[0, 7];
					ParametriSismici.F0[i] = ParametriSismici.MatrixParSis[1, 7];
					ParametriSismici.Tcstar[i] = ParametriSismici.MatrixParSis[2, 7];
				}
				if (Trx >= 2475)
				{
					ag[i] = ParametriSismici.MatrixParSis[0, 8];
					ParametriSismici.F0[i] = ParametriSismici.MatrixParSis[1, 8];
					ParametriSismici.Tcstar[i] = ParametriSismici.MatrixParSis[2, 8];
				}
				ParametriSismici.Agmax = ParametriSismici.MatrixParSis[0, 8];
				//da 30 a 2475
				if (Trx > 30 && Trx < 50)
				{
					ind1 = 0; ind2 = 1;
					val_f = ParametriSismici.MatrixParSis[0, ind1];
					val_i = ParametriSismici.MatrixParSis[0, ind2];
					x1 = 30; x2 = 50;
					ag[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[1, ind1];
					val_i = ParametriSismici.MatrixParSis[1, ind2];
					ParametriSismici.F0[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[2, ind1];
					val_i = ParametriSismici.MatrixParSis[2, ind2];
					ParametriSismici.Tcstar[i] = interpola(val_f, val_i, x1, x2, Trx);
				}
				if (Trx > 50 && Trx < 72)
				{
					ind1 = 1; ind2 = 2;
					val_f = ParametriSismici.MatrixParSis[0, ind1];
					val_i = ParametriSismici.MatrixParSis[0, ind2];
					x1 = 50; x2 = 72;
					ag[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[1, ind1];
					val_i = ParametriSismici.MatrixParSis[1, ind2];
					ParametriSismici.F0[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[2, ind1];
					val_i = ParametriSismici.MatrixParSis[2, ind2];
					ParametriSismici.Tcstar[i] = interpola(val_f, val_i, x1, x2, Trx);
				}
				if (Trx > 72 && Trx < 101)
				{
					ind1 = 2; ind2 = 3;
					val_f = ParametriSismici.MatrixParSis[0, ind1];
					val_i = ParametriSismici.MatrixParSis[0, ind2];
					x1 = 72; x2 = 101;
					ag[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[1, ind1];
					val_i = ParametriSismici.MatrixParSis[1, ind2];
					ParametriSismici.F0[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[2, ind1];
					val_i = ParametriSismici.MatrixParSis[2, ind2];
					ParametriSismici.Tcstar[i] = interpola(val_f, val_i, x1, x2, Trx);
				}
				if (Trx > 101 && Trx < 140)
				{
					ind1 = 3; ind2 = 4;
					val_f = ParametriSismici.MatrixParSis[0, ind1];
					val_i = ParametriSismici.MatrixParSis[0, ind2];
					x1 = 101; x2 = 140;
					ag[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[1, ind1];
					val_i = ParametriSismici.MatrixParSis[1, ind2];
					ParametriSismici.F0[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[2, ind1];
					val_i = ParametriSismici.MatrixParSis[2, ind2];
					ParametriSismici.Tcstar[i] = interpola(val_f, val_i, x1, x2, Trx);
				}
				if (Trx > 140 && Trx < 201)
				{
					ind1 = 4; ind2 = 5;
					val_f = ParametriSismici.MatrixParSis[0, ind1];
					val_i = ParametriSismici.MatrixParSis[0, ind2];
					x1 = 140; x2 = 201;
					ag[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[1, ind1];
					val_i = ParametriSismici.MatrixParSis[1, ind2];
					ParametriSismici.F0[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[2, ind1];
					val_i = ParametriSismici.MatrixParSis[2, ind2];
					ParametriSismici.Tcstar[i] = interpola(val_f, val_i, x1, x2, Trx);
				}
				if (Trx > 201 && Trx < 475)
				{
					ind1 = 5; ind2 = 6;
					val_f = ParametriSismici.MatrixParSis[0, ind1];
					val_i = ParametriSismici.MatrixParSis[0, ind2];
					x1 = 201; x2 = 475;
					ag[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[1, ind1];
					val_i = ParametriSismici.MatrixParSis[1, ind2];
					ParametriSismici.F0[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[2, ind1];
					val_i = ParametriSismici.MatrixParSis[2, ind2];
					ParametriSismici.Tcstar[i] = interpola(val_f, val_i, x1, x2, Trx);
				}
				if (Trx > 475 && Trx < 975)
				{
					ind1 = 6; ind2 = 7;
					val_f = ParametriSismici.MatrixParSis[0, ind1];
					val_i = ParametriSismici.MatrixParSis[0, ind2];
					x1 = 475; x2 = 975;
					ag[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[1, ind1];
					val_i = ParametriSismici.MatrixParSis[1, ind2];
					ParametriSismici.F0[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[2, ind1];
					val_i = ParametriSismici.MatrixParSis[2, ind2];
					ParametriSismici.Tcstar[i] = interpola(val_f, val_i, x1, x2, Trx);
				}
				if (Trx > 975 && Trx < 2475)
				{
					ind1 = 7; ind2 = 8;
					val_f = ParametriSismici.MatrixParSis[0, ind1];
					val_i = ParametriSismici.MatrixParSis[0, ind2];
					x1 = 975; x2 = 2475;
					ag[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[1, ind1];
					val_i = ParametriSismici.MatrixParSis[1, ind2];
					ParametriSismici.F0[i] = interpola(val_f, val_i, x1, x2, Trx);
					val_f = ParametriSismici.MatrixParSis[2, ind1];
					val_i = ParametriSismici.MatrixParSis[2, ind2];
					ParametriSismici.Tcstar[i] = interpola(val_f, val_i, x1, x2, Trx);
				}
			}
			// The ag values go into the four named fields in order, index 0 to 3 for SLO, SLD, SLV
			// and SLC, matching the grid categories.
			ParametriSismici.AgSLO = ag[0];
			ParametriSismici.AgSLD = ag[1];
			ParametriSismici.AgSLV = ag[2];
			ParametriSismici.AgSLC = ag[3];
		}
		/// <summary>
		/// Interpolates linearly in log-log space: ln p = ln p1 + ln(p2/p1) · ln(Tr/Tr1) /
		/// ln(Tr2/Tr1). It gives p1 at Tr1 and p2 at Tr2. Example: p1 = 0.1, p2 = 0.2, Tr1 = 50,
		/// Tr2 = 72, Tr = 60. ln(1.2)/ln(1.44) = 0.5, so the result is 0.1·2^0.5 ≈ 0.1414. A zero
		/// or negative p1 or p2 yields NaN or infinity.
		/// </summary>
		public double interpola(double p1, double p2, double Tr1, double Tr2, double Tr)
		{
			double result = 0;
			double x1 = Math.Log(p1);
			double p1p2 = Math.Log(p2 / p1);
			double log1 = Math.Log(Tr2 / Tr1);
			double log3 = Math.Log(Tr / Tr1);
			result = Math.Exp(x1 + (p1p2 / log1) * log3);
			return result;
		}
		/// <summary>
		/// Reads 27 elements from wB2 as innerText: ag30…ag2475 into row 0, f030…f02475 into row 1,
		/// tc30…tc2475 into row 2. index1++ puts them in columns 0 to 8 in ID order. A null or
		/// empty value returns 0 at once, leaving cells already read in this pass overwritten. It
		/// also leaves status at "Leggidati_wB2", which makes carica_GD skip until another step
		/// resets status. A parse error also returns 0.
		/// </summary>
		private int Leggidati_wB2()
		{
			int i;
			status = "Leggidati_wB2";
			string v = "";
			i = 0;
			int index1 = 0;
			try
			{
				v = WB2_get_element_byID_innertext("ag30", "text");
				if(v==null) return 0;
				if(v=="") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("ag50", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("ag72", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("ag101", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("ag140", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("ag201", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("ag475", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("ag975", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("ag2475", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				i = 1;
				index1 = 0;
				v = WB2_get_element_byID_innertext("f030", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("f050", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("f072", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("f0101", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("f0140", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("f0201", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("f0475", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("f0975", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("f02475", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				i = 2;
				index1 = 0;
				v = WB2_get_element_byID_innertext("tc30", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("tc50", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("tc72", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("tc101", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("tc140", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("tc201", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("tc475", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("tc975", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				v = WB2_get_element_byID_innertext("tc2475", "text");
				if (v == null) return 0;
				if (v == "") return 0;
				ParametriSismici.MatrixParSis[i, index1++] = Double.Parse(clFunctionsGen.kf_format_str_number(v));
				// Status must be cleared before carica_GD, or the grid refresh would return
				// without doing anything.
				status = "";
				calcola_parametri_sismici();
				carica_GD();
				return 1;
			}
			catch (Exception) { }
			return 0;
		}
		/// <summary>
		/// Sets innerText of the element with that id on the wB1 page. Backslashes are escaped
		/// first, and then quotes, CR and LF, so that the escapes just added are not doubled; for
		/// example O'Neil becomes O\'Neil inside the single-quoted script string. As async void,
		/// the call returns to the caller at the first await, and failures are shown here.
		/// </summary>
		public async void WB1_update_element(string id, string value_set)
		{
			try
			{
				string safe_value = (value_set ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
				string script_str = "document.getElementById('" + id + "').innerText='" + safe_value + "'";
				await wB1.ExecuteScriptAsync(script_str);
			}
			catch (Exception) {
				MessageBox.Show("Impossibile aggiornare i dati html della pagina 1", "update mappe", MessageBoxButtons.OK,MessageBoxIcon.Error); }
		}
		/// <summary>
		/// Same update on the wB2 page.
		/// </summary>
		public async void WB2_update_element(string id, string value_set)
		{
			try
			{
				string safe_value = (value_set ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
				string script_str = "document.getElementById('" + id + "').innerText='" + safe_value + "'";
				await wB2.ExecuteScriptAsync(script_str);
			}
			catch (Exception) {
				MessageBox.Show("Impossibile aggiornare i dati html della pagina 1", "update mappe", MessageBoxButtons.OK, MessageBoxIcon.Error); }
		}
		/// <summary>
		/// Chooses the property by substring of tipodata: "html" gives innerHTML, "value" gives
		/// value, "text" gives innerText. Later tests override earlier ones, so "htmltext" reads
		/// innerText. Anything else returns "". The script result comes back JSON-encoded, so a
		/// string arrives in quotes. Removing every quote and backslash leaves plain text, but it
		/// also drops any quotes or backslashes in the page content.
		/// </summary>
		public async Task<string> WB1_get_element_byID_innertext_async(string ID, string tipodata)
		{
			string valret;
			if (wB1 != null && wB1.CoreWebView2 != null)
			{
				try
				{
					string str_scr = "document.getElementById('" + ID + "').";
					string tip = "";
					if (tipodata.ToLower().Contains("html")) tip = "innerHTML";
					if (tipodata.ToLower().Contains("value")) tip="value";
					if (tipodata.ToLower().Contains("text")) tip = "innerText";
					if (tip == "") return "";
					str_scr = str_scr + tip;
					valret = await wB1.CoreWebView2.ExecuteScriptAsync(str_scr);
					valret = valret.Replace("\"", "").Replace("\\", "");
				}
				catch (Exception ex)
				{
					MessageBox.Show("Errore in fase di lettura dati web:\n" + ex.Message, "lettura dati pagina web", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return "";
				}
			}
			else valret = "";
			return valret;
		}
		/// <summary>
		/// Synchronous wrapper for UI-thread callers. It pumps messages for up to about 10 s so the
		/// awaited ExecuteScriptAsync can complete on this thread, then reads Result. Returns ""
		/// when the control is not initialised, the script has not ended by then, or the read fails.
		/// </summary>
		public string WB1_get_element_byID_innertext(string ID, string tipodata)
		{
			string valret="";
			if (wB1 != null && wB1.CoreWebView2 != null)
			{
				try
				{
					var taskr = WB1_get_element_byID_innertext_async(ID, tipodata);
					double count_out = 1000;
					while (!taskr.IsCompleted && ((count_out = count_out - 1) > 0))
					{
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(10);
					}
					if (!taskr.IsCompleted) return "";
					// The result was already stripped by the async method, so repeating the
					// replaces changes nothing.
					valret = taskr.Result.ToString().Replace("\"", "").Replace("\\", "");
				}
				catch (Exception ex)
				{
					MessageBox.Show("Errore in fase di lettura dati web:\n" + ex.Message, "lettura dati pagina web", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return "";
				}
			}
			return valret;
		}
		/// <summary>
		/// Same lookup as the wB1 version, run on the wB2 page. Returns "" while wB2 is not
		/// initialised.
		/// </summary>
		public async Task<string> WB2_get_element_byID_innertext_async(string ID, string tipodata)
		{
			string valret;
			if (wB1 != null && wB2.CoreWebView2 != null)
			{
				try
				{
					string str_scr = "document.getElementById('" + ID + "').";
					string tip = "";
					if (tipodata.ToLower().Contains("html")) tip = "innerHTML";
					if (tipodata.ToLower().Contains("value")) tip="value";
					if (tipodata.ToLower().Contains("text")) tip = "innerText";
					if (tip == "") return "";
					str_scr = str_scr + tip;
					valret = await wB2.CoreWebView2.ExecuteScriptAsync(str_scr);
					valret = valret.Replace("\"", "").Replace("\\", "");
				}
				catch (Exception ex)
				{
					MessageBox.Show("Errore in fase di lettura dati web:\n" + ex.Message, "lettura dati pagina web", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return "";
				}
			}
			else valret = "";
			return valret;
		}
		/// <summary>
		/// Synchronous wrapper for the wB2 read, with the same message pumping and roughly 10 s
		/// limit as the wB1 wrapper. Returns "" on timeout or error.
		/// </summary>
		public string WB2_get_element_byID_innertext(string ID, string tipodata)
		{
			string retT = "";
			if (wB1 != null && wB2.CoreWebView2 != null)
			{
				try
				{
					var taskr = WB2_get_element_byID_innertext_async(ID,tipodata);
					double count_out = 1000;
					while (!taskr.IsCompleted && ((count_out = count_out - 1) > 0))
					{
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(10);
					}
					if (!taskr.IsCompleted) return "";
					retT = taskr.Result.ToString().Replace("\"", "").Replace("\\", "");
				}
				catch (Exception ex)
				{
					MessageBox.Show("Errore in fase di lettura dati web:\n" + ex.Message, "lettura dati pagina web", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return "";
				}
			}
			return retT;
		}

		/// <summary>
		/// Sets the marker that WB1_navigate polls for. e.IsSuccess is not checked, so a failed
		/// navigation also ends the wait with success.
		/// </summary>
		private async void WB1_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{
			status = "WB1_navigation_completed";
		}
		/// <summary>
		/// Marker polled by WB2_navigate, set in the same way without checking success.
		/// </summary>
		private async void WB2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{
			status = "WB2_navigation_completed";
		}
		/// <summary>
		/// Resets the cursor; the signature matches the WebBrowser DocumentCompleted event.
		/// </summary>
		private void cursor_default(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			Cursor.Current = System.Windows.Forms.Cursors.Default;
		}
		/// <summary>
		/// Reloads the map from the current coordinates and navigates the data page. It does not
		/// read that page into the grid; the "aggiorna" menu or a grid edit does that.
		/// </summary>
		private void caricaMappaToolStripMenuItem_Click(object sender, EventArgs e)
		{
			carica_googlemap("",1);
		}
		private void aggiornaParSismiciDaMappaToolStripMenuItem_Click(object sender, EventArgs e)
		{
			carica_dati_PG_da_wB1();
		}
		/// <summary>
		/// Two-step import: importa_dati_googlemap_su_WB2 navigates wB2 from the point shown in
		/// wB1, then Leggidati_wB2 reads wB2, recomputes and refreshes the grid. Each 100 ms sleep
		/// blocks the UI thread without pumping. Either failure shows the same message and returns
		/// 0.
		/// </summary>
		private int carica_dati_PG_da_wB1()
        {
			System.Threading.Thread.Sleep(100);
			if (importa_dati_googlemap_su_WB2() == 0)
			{
				MessageBox.Show("Impossibile caricare i parametri sismici dal sito.", "carica param. sismici da sito", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 0;
			}
			System.Threading.Thread.Sleep(100);
			if (Leggidati_wB2() == 0)
			{
				MessageBox.Show("Impossibile caricare i parametri sismici dal sito.", "carica param. sismici da sito", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 0;
			}
			return 1;
		}
		private void salvaParametriSismiciNelProgettoToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (Auth == 0 && modetest == false)
			{
				MessageBox.Show("Salvataggio dati non abilitato nella versione light/demo.", "salva dati", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Yes refreshes from the pages and then saves, and the save runs even if the refresh
			// failed. No saves the current values. Cancel does nothing.
			DialogResult res = MessageBox.Show("Vuoi aggiornare i parametri sismici relativi alla posizione attuale?", "warning", MessageBoxButtons.YesNoCancel);
			if (res == DialogResult.No)
			{
				salva_dati("",ref ParametriSismici);
			}
			if (res == DialogResult.Yes)
			{
				carica_dati_PG_da_wB1();
				salva_dati("", ref ParametriSismici);
			}
		}
		/// <summary>
		/// In full mode, Cancel keeps the form open, No closes without saving and Yes saves and
		/// then closes. In demo mode the form closes with no prompt.
		/// </summary>
		private void chiudiToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.Auth == 1)
			{
				DialogResult res = MessageBox.Show("Vuoi salvare i dati della mappa come parametri sismici del progetto?", "warning", MessageBoxButtons.YesNoCancel);
				if (res == DialogResult.No)
				{
					Close();
				}
				if (res == DialogResult.Yes)
				{
					salva_dati("", ref ParametriSismici);
					Close();
				}
				return;
			}
			Close();
		}
		private void PG2_PropertySortChanged(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Applies a grid edit to ParametriSismici by the item's Tag, mirrors it into the matching
		/// wB1 page element, then reruns the whole import chain. Parse errors, such as "abc" typed
		/// into longitudine, are not caught here.
		/// </summary>
		private void PG2_ValueChanged(object sender, AxXtremePropertyGrid._DPropertyGridEvents_ValueChangedEvent e)
		{
			if (e.item.Tag == null) return;
			double val = 0;
			switch (e.item.Tag.ToString())
			{
				case "longitudine":
					val = Double.Parse(clFunctionsGen.kf_format_str_number(e.item.Value.ToString()));
					ParametriSismici.longitudine = val;
					// A coordinate change rebuilds the map URL and imports, and then the call at
					// the end imports again, so wB2 is navigated twice for these two tags.
					carica_googlemap("", 1);
					break;
				case "latitudine":
					val = Double.Parse(clFunctionsGen.kf_format_str_number(e.item.Value.ToString()));
					ParametriSismici.latitudine = val;
					carica_googlemap("", 1);
					break;
				case "Cluso":
					ParametriSismici.Cluso = Int32.Parse(e.item.Value.ToString());
					// Changing use class or nominal life drops any Vr override, and the page
					// receives the Vr the object reports.
					ParametriSismici.Vrmod = 0;
					WB1_update_element("cu", e.item.Value.ToString());
					WB1_update_element("Vr", ParametriSismici.Vr.ToString());
					break;
				case "Vn":
					ParametriSismici.Vn = Int32.Parse(e.item.Value.ToString());
					ParametriSismici.Vrmod = 0;
					WB1_update_element("Vn", e.item.Value.ToString());
					WB1_update_element("Vr", ParametriSismici.Vr.ToString());
					break;
				case "Vr":
					val = Double.Parse(e.item.Value.ToString());
					// Only a positive value becomes the override. Zero or a negative value leaves
					// Vrmod as it was, but is still written to the page.
					if (val > 0) ParametriSismici.Vrmod = val;
					WB1_update_element("Vr", val.ToString());
					break;
				case "CatTerr":
					ParametriSismici.CatTerr = Int32.Parse(e.item.Value.ToString());
					WB1_update_element("CatTerr", e.item.Value.ToString());
					break;
				case "St":
					ParametriSismici.St = Double.Parse(e.item.Value.ToString());
					WB1_update_element("cTopog", e.item.Value.ToString());
					break;
				case "nSt":
					ParametriSismici.nSt = Int32.Parse(e.item.Value.ToString());
					// The selected index picks St from St_arrVal, so only 0 to 3, as offered by
					// the grid, fall within what the grid lists.
					ParametriSismici.St = ParametriSismici.St_arrVal[ParametriSismici.nSt];
					WB1_update_element("cTopog", ParametriSismici.St.ToString());
					break;
			}
			// This runs for every tagged item, including tags that match no case, such as the
			// read-only TrSLO or AgSLO items.
			System.Threading.Thread.Sleep(100);
            carica_dati_PG_da_wB1();
		}

		#region designer
		/// <summary>
		/// Container for components that need disposing, such as imageList1; Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem caricaMappaToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aggiornaParSismiciDaMappaToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem salvaParametriSismiciNelProgettoToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem chiudiToolStripMenuItem;
		private System.Windows.Forms.ToolStripTextBox DisegnaMappatoolStripLink;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.SplitContainer splitContainer2;
		/// <summary>
		/// Property grid in the right panel of splitContainer1. Its ValueChanged event drives
		/// PG2_ValueChanged.
		/// </summary>
		private AxXtremePropertyGrid.AxPropertyGrid PG2;
		/// <summary>
		/// wB1 sits in the top panel of splitContainer2 and shows the map page. wB2 sits in the
		/// bottom panel, which inizializza collapses.
		/// </summary>
		private Microsoft.Web.WebView2.WinForms.WebView2 wB1;
		private Microsoft.Web.WebView2.WinForms.WebView2 wB2;
		private System.Windows.Forms.ImageList imageList1;

		/// <summary>
		/// Disposes the designer components, then lets the base Form dispose its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the menu, the two nested split containers, both browsers, the grid and the image
		/// list. It also wires the menu clicks, the grid events and Load; the browser navigation
		/// handlers are attached later, in the navigate methods.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMappaINGV));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.caricaMappaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aggiornaParSismiciDaMappaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.salvaParametriSismiciNelProgettoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.chiudiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DisegnaMappatoolStripLink = new System.Windows.Forms.ToolStripTextBox();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.wB1 = new Microsoft.Web.WebView2.WinForms.WebView2();
			this.wB2 = new Microsoft.Web.WebView2.WinForms.WebView2();
			this.PG2 = new AxXtremePropertyGrid.AxPropertyGrid();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.menuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.wB1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.wB2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PG2)).BeginInit();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.caricaMappaToolStripMenuItem,
			this.aggiornaParSismiciDaMappaToolStripMenuItem,
			this.salvaParametriSismiciNelProgettoToolStripMenuItem,
			this.chiudiToolStripMenuItem,
			this.DisegnaMappatoolStripLink});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(1220, 27);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// caricaMappaToolStripMenuItem
			// 
			this.caricaMappaToolStripMenuItem.Name = "caricaMappaToolStripMenuItem";
			this.caricaMappaToolStripMenuItem.Size = new System.Drawing.Size(90, 23);
			this.caricaMappaToolStripMenuItem.Text = "carica mappa";
			this.caricaMappaToolStripMenuItem.Click += new System.EventHandler(this.caricaMappaToolStripMenuItem_Click);
			// 
			// aggiornaParSismiciDaMappaToolStripMenuItem
			// 
			this.aggiornaParSismiciDaMappaToolStripMenuItem.Name = "aggiornaParSismiciDaMappaToolStripMenuItem";
			this.aggiornaParSismiciDaMappaToolStripMenuItem.Size = new System.Drawing.Size(186, 23);
			this.aggiornaParSismiciDaMappaToolStripMenuItem.Text = "Aggiorna par. sismici da mappa";
			this.aggiornaParSismiciDaMappaToolStripMenuItem.Click += new System.EventHandler(this.aggiornaParSismiciDaMappaToolStripMenuItem_Click);
			// 
			// salvaParametriSismiciNelProgettoToolStripMenuItem
			// 
			this.salvaParametriSismiciNelProgettoToolStripMenuItem.Name = "salvaParametriSismiciNelProgettoToolStripMenuItem";
			this.salvaParametriSismiciNelProgettoToolStripMenuItem.Size = new System.Drawing.Size(207, 23);
			this.salvaParametriSismiciNelProgettoToolStripMenuItem.Text = "Salva parametri sismici nel progetto";
			this.salvaParametriSismiciNelProgettoToolStripMenuItem.Click += new System.EventHandler(this.salvaParametriSismiciNelProgettoToolStripMenuItem_Click);
			// 
			// chiudiToolStripMenuItem
			// 
			this.chiudiToolStripMenuItem.Name = "chiudiToolStripMenuItem";
			this.chiudiToolStripMenuItem.Size = new System.Drawing.Size(54, 23);
			this.chiudiToolStripMenuItem.Text = "Chiudi";
			this.chiudiToolStripMenuItem.Click += new System.EventHandler(this.chiudiToolStripMenuItem_Click);
			// 
			// DisegnaMappatoolStripLink
			// 
			this.DisegnaMappatoolStripLink.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.DisegnaMappatoolStripLink.Name = "DisegnaMappatoolStripLink";
			this.DisegnaMappatoolStripLink.Size = new System.Drawing.Size(600, 23);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 27);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
			this.splitContainer1.Panel2.Controls.Add(this.PG2);
			this.splitContainer1.Size = new System.Drawing.Size(1220, 596);
			this.splitContainer1.SplitterDistance = 920;
			this.splitContainer1.TabIndex = 1;
			// 
			// splitContainer2
			// 
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer2.Panel1.Controls.Add(this.wB1);
			this.splitContainer2.Panel2.Controls.Add(this.wB2);
			this.splitContainer2.Size = new System.Drawing.Size(920, 596);
			this.splitContainer2.SplitterDistance = 406;
			this.splitContainer2.TabIndex = 0;
			// 
			// wB1
			// 
			this.wB1.AllowExternalDrop = true;
			this.wB1.CreationProperties = null;
			this.wB1.DefaultBackgroundColor = System.Drawing.Color.White;
			this.wB1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wB1.Location = new System.Drawing.Point(0, 0);
			this.wB1.Name = "wB1";
			this.wB1.Size = new System.Drawing.Size(920, 406);
			this.wB1.TabIndex = 0;
			this.wB1.ZoomFactor = 1D;
			// 
			// wB2
			// 
			this.wB2.AllowExternalDrop = true;
			this.wB2.CreationProperties = null;
			this.wB2.DefaultBackgroundColor = System.Drawing.Color.White;
			this.wB2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wB2.Location = new System.Drawing.Point(0, 0);
			this.wB2.Name = "wB2";
			this.wB2.Size = new System.Drawing.Size(920, 186);
			this.wB2.TabIndex = 0;
			this.wB2.ZoomFactor = 1D;
			// 
			// PG2
			// 
			this.PG2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PG2.Location = new System.Drawing.Point(0, 0);
			this.PG2.Name = "PG2";
			this.PG2.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("PG2.OcxState")));
			this.PG2.Size = new System.Drawing.Size(296, 596);
			this.PG2.TabIndex = 0;
			this.PG2.PropertySortChanged += new System.EventHandler(this.PG2_PropertySortChanged);
			this.PG2.ValueChanged += new AxXtremePropertyGrid._DPropertyGridEvents_ValueChangedEventHandler(this.PG2_ValueChanged);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "pelnomex48.jpg");
			// 
			// frmMappaINGV
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1220, 623);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "frmMappaINGV";
			this.Text = "alberia INGV ";
			this.Load += new System.EventHandler(this.frmMappaINGV_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.wB1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.wB2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PG2)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Nested class with no members.
		/// </summary>
		internal class obj_async
		{
		}
	}
}
