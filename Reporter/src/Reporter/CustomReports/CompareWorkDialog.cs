/*
 * Runs a list of scan-session comparisons, each through a native CompareScans export, while a
 * progress bar animates. In dialog mode, Load starts a progress thread that paces the bar and
 * launches one job thread at a time at evenly spaced ticks. It joins each job before starting the
 * next, then closes the form. Scheduled mode runs the same jobs back to back on the caller's
 * thread. Both paths share jobIndex and progressAdvancingTime, and CompareArgs and CompareCount
 * must be set before either start method.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Threading;
using ADODB;
using reporterCRMI;
using GfiLogging;

namespace Reporter.CustomReports
{
	/// <summary>
	/// Summary description for CompareWorkDialog.
	/// </summary>
	public class CompareWorkDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblCompare;
		private System.Windows.Forms.ProgressBar progressOverall;
		/// <summary>
		/// Row i holds the arguments for job i, and CompareCount rows are read, so the array needs
		/// at least that many rows of three columns.
		/// </summary>
		private int[,] compareArgs;    // first two args are session Ids and 3rd arg is scanReferenceId
		private int compareCount;       // number of comparisons to process

		private const int progressAdvTimeConst = 100;			// in real life the job will be done faster. To show progress only
		private const int progressSpeedUpConst = 1;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Sleep per progress tick in milliseconds; it grows by a tenth each tick, is reset to 100
		/// when a job starts and is dropped to 1 when a job ends.
		/// </summary>
		private int progressAdvancingTime = progressAdvTimeConst;
		private bool noDialog = false;				// shows the populating process without any dialog
		private Thread progressThread = null;
		private Thread jobThread = null;
		/// <summary>
		/// Row of compareArgs the current job reads; it is shared between the progress thread and
		/// each job thread.
		/// </summary>
		private int jobIndex = -1;

		public CompareWorkDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			lblCompare = new System.Windows.Forms.Label();
			progressOverall = new System.Windows.Forms.ProgressBar();
			SuspendLayout();
			// 
			// lblCompare
			// 
			lblCompare.Location = new System.Drawing.Point(12, 8);
			lblCompare.Name = "lblCompare";
			lblCompare.Size = new System.Drawing.Size(372, 23);
			lblCompare.TabIndex = 1;
			lblCompare.Text = "Please wait while Comparison Process finishes ...";
			// 
			// progressOverall
			// 
			progressOverall.Location = new System.Drawing.Point(8, 31);
			progressOverall.Name = "progressOverall";
			progressOverall.Size = new System.Drawing.Size(376, 17);
			progressOverall.Step = 5;
			progressOverall.TabIndex = 2;
			progressOverall.Value = 10;
			// 
			// CompareWorkDialog
			// 
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(394, 55);
			ControlBox = false;
			Controls.Add(progressOverall);
			Controls.Add(lblCompare);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CompareWorkDialog";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Comparison Reports Data Generation";
			Load += new System.EventHandler(CompareWorkDialog_Load);
			ResumeLayout(false);
		}
		#endregion

		#region Set and Get Members For WorkDialog

		public int[,] CompareArgs
		{
			get { return compareArgs; }
			set { compareArgs = value; }
		}

		public int CompareCount
		{
			get { return compareCount; }
			set { compareCount = value; }
		}

		public bool NoDialog
		{
			get { return noDialog; }
			set { noDialog = value; }
		}

		#endregion

		#region Event Handlers With Comparisons

		private void CompareWorkDialog_Load(object sender, System.EventArgs e)
		{
			lblCompare.Invalidate();
			StartComparisons();
		}

		public void StartComparisons()
		{
			progressThread = new Thread(new ThreadStart(CompareProgress));

			// Advance the progress bar.
			progressThread.Start();
		}
		/// <summary>
		/// Runs every comparison in order without threads or the progress bar; a failing comparison
		/// is logged inside PopulateCompareTables and the loop goes on.
		/// </summary>
		public void StartComparisonsScheduled()
		{
			jobIndex = 0;
			while (jobIndex < compareCount)
			{
				GFILog.LogEntry(GFILogType.Debug,"Calling the comparison " + jobIndex + " of " + (compareCount-1).ToString() 
								               , new object[] {});
				CompareJob();
				jobIndex++;
			}
		}

		public IWin32Window GetDlgHandle()
		{
			return this;
		}

		public void CompareProgress()
		{
			jobIndex = -1;
			// A new job is considered every progressAdvTimeConst/compareCount ticks, so
			// compareCount must be 1 to 100 or the modulus divides by zero; with 3 jobs the step
			// is 33, jobs start at ticks 0, 33 and 66, and at tick 99 jobIndex is already 2, so
			// none starts.
			for (int i = 0; i < progressAdvTimeConst; i++)
			{
				Thread.Sleep(progressAdvancingTime);

				// From 100 ms this gives 110, 121, 133 and so on; from 1 ms it truncates back to
				// 1, so after a job finishes the bar runs at about 1 ms per tick until the next
				// job resets it.
				progressAdvancingTime = (int)(progressAdvancingTime*1.1);
			
				if (this.noDialog == false)
					this.Invoke(new MethodInvoker(delegate { progressOverall.Value = i; }));
			
				// job impression
				if ((i % (progressAdvTimeConst/compareCount)) == 0 || i == 0)
				{
					// Waits for the running job, so only one comparison runs at a time and
					// jobIndex is not changed under it.
					if (jobThread != null)
						jobThread.Join();

					if (jobIndex < compareCount-1)
					{
						jobThread = new Thread(new ThreadStart(CompareJob));
						// Incremented before Start so the new thread reads its own row.
						jobIndex++;
						progressAdvancingTime = progressAdvTimeConst;
						jobThread.Start();
					}
					
				}

			}
			// The last job may still be running after tick 99, so closing waits for it.
			if (jobThread != null)
				jobThread.Join();
			this.Invoke(new MethodInvoker(Close));
		}

		private void CompareJob()
		{
			GFILog.LogEntry(GFILogType.Debug,"Calling compare from Dll by using :" + compareArgs[jobIndex,0].ToString()
							+ " " + compareArgs[jobIndex,1].ToString() + " " + compareArgs[jobIndex,2].ToString(),new object[] {});
			PopulateCompareTables(compareArgs[jobIndex,0], compareArgs[jobIndex,1],compareArgs[jobIndex,2]);
			// Tells the progress loop to hurry, since this job is done.
			progressAdvancingTime = progressSpeedUpConst;
		}

		private void PopulateCompareTables(int session1,int session2,int scanReferenceId)
		{
			// The native library is loaded from the plugin folder, and functionName is its export
			// name.
			PluginConfig pluginConfig = new PluginConfig("mainPluginLNSS8Id");
			string dllName = System.IO.Path.Combine(pluginConfig.PluginFolder, "compareOp.Dll");
			string functionName = "CompareScans";

			#region Create Dll on the fly
				/// First, you set up a dynamic assembly tasked with hosting the method, describing the method
				/// signature and adding the DLLImportAttribute. Once this is done, you reference the
				/// method via reflection.
			
				// Create dyanamic DLL with the given arguments
				AssemblyName asmName = new AssemblyName();
				asmName.Name = "tempDll";
				// Every call builds a fresh in-memory assembly just to host the P/Invoke stub.
				AssemblyBuilder dynAsmb = AppDomain.CurrentDomain.DefineDynamicAssembly(asmName, AssemblyBuilderAccess.Run);
				ModuleBuilder dynModuleBuilder = dynAsmb.DefineDynamicModule("tempModule");

				// Three int ids followed by five byte flags, matching paramArray below.
				Type[] argTypes = {typeof(int), typeof(int), typeof(int)
									, typeof(byte), typeof(byte), typeof(byte), typeof(byte)
									, typeof(byte)};
				Type retType = typeof(System.Int32);

				// http://en.csharp-online.net/CSharp_FAQ:_Why_do_PInvoke_declarations_use_keywords_like_public_static_and_extern_so_extensively
				// The static and extern keywords are the most common modifiers you will encounter when working with PInvoke declarations.
				// The static keyword is used since the PInvoke declarations are project-wide global methods that do not require an instance
				// of a class to use.
				// The extern keyword modifies P/Invoke declarations so that the compiler knows that the methods are implemented externally.
				MethodBuilder pmbMethod = dynModuleBuilder.DefinePInvokeMethod(functionName, dllName,
					MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.PinvokeImpl, 
					CallingConventions.Standard,
					retType, argTypes,
					CallingConvention.Winapi,
					CharSet.Ansi);
				pmbMethod.SetImplementationFlags(MethodImplAttributes.PreserveSig);
				// Global methods become visible to GetMethod only after CreateGlobalFunctions.
				dynModuleBuilder.CreateGlobalFunctions();

				MethodInfo mi = dynModuleBuilder.GetMethod(functionName);
				object retValue = new object();
				// The five byte flags are passed as 1, 1, 1, 1, 0.
				object[] paramArray = new object[] {session1, session2, scanReferenceId, (byte)1, (byte)1, (byte)1, (byte)1, (byte)0};

				try
				{
					retValue = mi.Invoke(null, paramArray); 
				}
				catch (Exception e)
				{
					// Any exception from the call is logged and swallowed, so the caller carries
					// on with the next comparison.
					GFILog.LogEntry(GFILogType.Error ,"Comparison information could not be generated in the Database : {0}", e.Message);
				}
			#endregion
		}
		#endregion
	}
}
