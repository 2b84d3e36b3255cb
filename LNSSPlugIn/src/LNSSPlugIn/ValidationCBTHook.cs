/*
 * Installs a hook that sees each window about to be created on the calling thread, and decides
 * whether to stop that window based on the license state and on captions. On each creation, the
 * callback reloads the plugin configuration and licensing file, then passes the license key to
 * GetDataEx.GetData. A nonzero result makes ValidTextValues check the new window's caption against
 * the configured captions, which may search for a product combo box and a browser-hosted page. Set
 * the caption and product properties before calling InstallHook, and call UnInstallHook on the
 * same instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using reporterCRMI;

namespace LNSSPlugIn
{
	public class ValidationCBTHook
	{
		/// <summary>
		/// Handle returned by SetWindowsHookEx. It stays zero until InstallHook runs, and it is
		/// passed on to CallNextHookEx and UnhookWindowsHookEx.
		/// </summary>
		private IntPtr ghCBTHook = IntPtr.Zero;
		/// <summary>
		/// Static, so it is shared by every instance while the handle is per instance: after any
		/// instance installs, InstallHook on another instance does nothing.
		/// </summary>
		private static bool isInstalled = false;
		
		/// <summary>
		/// Held in a field so the delegate stays reachable by the garbage collector for as long as
		/// native code holds its function pointer.
		/// </summary>
		private NativeMethods.HookProc CBTProcCallback = null;

		private string validDlgCaption;
		private string validParentDlgCaption;		
		private string validProductName;
		private IntPtr hProductCombo;		
		private string validErrorDlgCaption;
		private string errorText;
		private string dataParam;
		private string productSelection;
		private string comboParentCaption;
		private string fileName;

		public ValidationCBTHook()
		{
	
		}

		public void InstallHook()
		{
		
			if (!isInstalled)
			{
				Trace.WriteLine("Hook is Installed");
				CBTProcCallback = new NativeMethods.HookProc(MyCallbackFunction);

				// A zero module handle together with the current thread id makes this a
				// thread-local hook, so only windows created on this thread reach
				// MyCallbackFunction.
				ghCBTHook = NativeMethods.SetWindowsHookEx(NativeMethods.HookType.WH_CBT,
					CBTProcCallback,  IntPtr.Zero,
					AppDomain.GetCurrentThreadId());
				isInstalled = true;			
			}				
		}

		public void UnInstallHook()
		{
			if(isInstalled)
			{
				Trace.WriteLine("Hook is Uninstalled");				
				// The return value is ignored, and the flag is cleared whether or not the unhook
				// succeeded.
				NativeMethods.UnhookWindowsHookEx(ghCBTHook);
				isInstalled = false;
			}
		}


		public string FileName
		{
			set{fileName = value;}
			get{return fileName;}
		}

		public string ComboParentCaption
		{
			set{comboParentCaption = value;}
			get{return comboParentCaption;}
		}

		public string ProductSelection
		{
			set{productSelection = value;}
			get{return productSelection;}
		}

		public string DataParam
		{
			set{dataParam = value;}
			get{return dataParam;}
		}

		public string ErrorText
		{
			set{errorText = value;}
			get {return errorText;}
		}

		public string ValidDlgCaption
		{
			set{validDlgCaption = value;}
			get{return validDlgCaption;}
		}

		public string ValidParentDlgCaption
		{
			set{validParentDlgCaption = value;}
			get{return validParentDlgCaption;}
		}

		public string ValidProductName
		{
			set{validProductName = value;}
			get{return validProductName;}
		}


		public IntPtr HProductCombo
		{
			set{hProductCombo = value;}
			get{return hProductCombo;}
		}

		public string ValidErrorDlgCaption
		{
			set{validErrorDlgCaption = value;}
			get{return validErrorDlgCaption;}
		}

		/// <summary>
		/// Returns true when the window being created should be blocked. Only the error dialog
		/// caption and the main dialog caption can give true; any other caption gives false, and
		/// dlgParentCaption is not read.
		/// </summary>
		private bool ValidTextValues (string dlgCaption, string dlgParentCaption)
		{
			if (dlgCaption == validErrorDlgCaption)
				return true;
			else if (dlgCaption == validDlgCaption)
			{
				FindCustomCombo C = new FindCustomCombo(productSelection, comboParentCaption);
				// Search result is stored through HProductCombo; zero means no combo was found,
				// and the window is then blocked.
				IntPtr comboHandle = C.Search();
				HProductCombo = comboHandle;

				if (hProductCombo!=IntPtr.Zero)
				{
					string name = GetDlgCaption(hProductCombo);
					// Example: combo shows "A", validProductName is "B", and the page text lacks
					// "B", so this returns false and the window is allowed. If the combo shows
					// "B", this returns true and the window is blocked.
					if (name != validProductName && !IsPresent())
						return false;
				}
				return true;
			}
			else 
				return false;
		}

		/// <summary>
		/// True only when the window found by validParentDlgCaption exists and its text, read
		/// through InternetExplorer_Server.GetText, contains validProductName as a substring.
		/// </summary>
		private bool IsPresent()
		{
			FindInternetExplorer cps = new FindInternetExplorer(validParentDlgCaption);
			IntPtr intPtr = cps.Search();
			if (intPtr != IntPtr.Zero)
			{
				string str = InternetExplorer_Server.GetText(intPtr);
				if (str.IndexOf(validProductName) >= 0)
					return true;
				return false;
			}
			
			return false;
		}

		private int MyCallbackFunction(int code, IntPtr wParam, IntPtr lParam)
		{
			// Only window creation is examined; every other CBT code, and any creation that is not
			// blocked, is passed to the next hook.
			if(code == NativeMethods.HCBT_CREATEWND)
			{
				reporterCRMI.PluginConfig lblPluginConfig = new reporterCRMI.PluginConfig("mainPluginLNSS8Id");
				reporterCRMI.PluginSettings lobjPluginSettings = new reporterCRMI.PluginSettings(lblPluginConfig.SettingsDTAFile, lblPluginConfig.ConnectionStringFile);
				reporterCRMI.Licensing lblLicensing = new reporterCRMI.Licensing(lblPluginConfig.LicensingFile);
				// The license state is read again on every window creation, so a change takes
				// effect for the next window; zero lets creation go on untouched.
				int lnState = GetDataEx.GetData(lblLicensing.LicenseKey);
				if(lnState != 0)
				{
					NativeMethods.CBT_CREATESTRUCT	cs = new NativeMethods.CBT_CREATESTRUCT();
					// For HCBT_CREATEWND, lParam points to a CBT_CREATESTRUCT, whose lpcs points
					// to the CREATESTRUCT that holds the caption.
					cs = (NativeMethods.CBT_CREATESTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.CBT_CREATESTRUCT));
					NativeMethods.CREATESTRUCT	cr = new NativeMethods.CREATESTRUCT();
					cr = (NativeMethods.CREATESTRUCT)Marshal.PtrToStructure(cs.lpcs, typeof(NativeMethods.CREATESTRUCT));
					string dlgText = cr.lpszName;
					string dlgParentText = "";
					if(this.ValidTextValues(dlgText, dlgParentText))
					{
						// The warning appears only for the main dialog; the error dialog is
						// blocked silently.
						if (dlgText == this.validDlgCaption)
							MessageBox.Show(errorText, validProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);		
						// A nonzero return from a CBT hook on window creation makes Windows cancel
						// that creation.
						return 1;
					}
				}
			}
			return NativeMethods.CallNextHookEx(ghCBTHook, code, wParam, lParam);
		}

		/// <summary>
		/// Sizes the buffer as length + 1 to leave room for the terminating null that GetWindowText
		/// writes within nMaxCount; a window with no text gives an empty string.
		/// </summary>
		internal static string GetDlgCaption(IntPtr hWnd)
		{
			int length = NativeMethods.GetWindowTextLength(hWnd);
			StringBuilder windowText = new StringBuilder(length + 1);
			NativeMethods.GetWindowText(hWnd, windowText, windowText.Capacity);
			return windowText.ToString();
		}

		internal class NativeMethods
		{
			#region Structures
			/// <summary>
			/// Fields follow the Win32 CBT_CREATEWND layout: a pointer to the CREATESTRUCT, then
			/// the insert-after handle.
			/// </summary>
			public struct CBT_CREATESTRUCT
			{
				public IntPtr lpcs;
				private int hwndInsertAfter;
			} 

			/// <summary>
			/// Fields follow Win32 CREATESTRUCT order so PtrToStructure maps them by position; only
			/// lpszName is read here.
			/// </summary>
			public struct CREATESTRUCT
			{
				private int lpCreateParams;
				private int hInstance;
				private int hMenu;
				public IntPtr hwndParent;
				private int cy;
				public int cx;
				private int y;
				public int x;
				private int style;
				public string lpszName;
				public int lpszClass;
				private int dwExStyle;
			}

			#endregion
			#region Enumerations

			internal enum HookType : int
			{
				WH_JOURNALRECORD = 0,
				WH_JOURNALPLAYBACK = 1,
				WH_KEYBOARD = 2,
				WH_GETMESSAGE = 3,
				WH_CALLWNDPROC = 4,
				WH_CBT = 5,
				WH_SYSMSGFILTER = 6,
				WH_MOUSE = 7,
				WH_HARDWARE = 8,
				WH_DEBUG = 9,
				WH_SHELL = 10,
				WH_FOREGROUNDIDLE = 11,
				WH_CALLWNDPROCRET = 12,
				WH_KEYBOARD_LL = 13,
				WH_MOUSE_LL = 14
			}
			#endregion
		
			internal delegate int HookProc (int code, IntPtr wParam, IntPtr lParam);
			internal const int WM_GETTEXT = 0x000D; 
			internal const int WM_GETTEXTLENGTH = 0x000E;			

			internal const int HCBT_CREATEWND = 3;

			[DllImport("User32.dll", EntryPoint="SetWindowsHookEx")]
			internal static extern IntPtr SetWindowsHookEx (
				HookType code, //hook type
				HookProc func, //hook procedure
				IntPtr hInstance, //handle to current instance
				int threadID //thread identifier
				);

			//Call the next hook in the hook chain procedure.
			[DllImport("User32.dll", EntryPoint="CallNextHookEx")]
			internal static extern int CallNextHookEx(
				IntPtr hhk, //handle to current hook
				int nCode, //hook code passed to hook procedure
				IntPtr wParam, //wParam value passed to hook procedure
				IntPtr lParam //lParam value passed to hook procedure
				);

			//Removes a hook procedure installed in a hook chain.
			[DllImport("User32.dll", EntryPoint="UnhookWindowsHookEx")]
			internal static extern bool UnhookWindowsHookEx(
				IntPtr hhk //handle to hook procedure
				);

			[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
			internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
			
			[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
			internal static extern int GetWindowTextLength(IntPtr hWnd);

			[DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
			internal static extern IntPtr GetParent(IntPtr hWnd);

			[DllImport("user32", CharSet = CharSet.Auto)]
			internal static extern IntPtr SendMessage(IntPtr hWnd,	uint Msg, IntPtr wParam, IntPtr lParam);

			[DllImport("user32.dll")] 
			internal static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd); 
			/// <summary>
			/// Passed as uCmd to GetWindow, it asks for the window's owner rather than its parent.
			/// </summary>
			internal const uint GW_OWNER = 4; 

		}
	}
}
