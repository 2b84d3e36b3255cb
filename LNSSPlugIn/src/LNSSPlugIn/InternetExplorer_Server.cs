/*
 * Declares user32 and oleacc imports for window messaging and accessibility. The two
 * SendMessageTimeout overloads differ only in wParam and result types. With PreserveSig false,
 * ObjectFromLresult throws when the HRESULT fails and returns the requested interface as an
 * object.
 */
using System;
using System.Runtime.InteropServices;
namespace LNSSPlugIn
{
	public class InternetExplorer_Server
	{
		[DllImport("user32", CharSet = CharSet.Auto, SetLastError=true) ]
		public static extern uint RegisterWindowMessage(string lpString);

		// http://msdn.microsoft.com/library/en-us/winui/winui/windowsuserinterface/windowing/windows/windowreference/windowfunctions/sendmessagetimeout.asp
		[DllImport("user32", CharSet = CharSet.Auto, SetLastError=true) ]
		public static extern IntPtr SendMessageTimeout(
			IntPtr hWnd,
			uint Msg,
			UIntPtr wParam,
			IntPtr lParam,
			SendMessageTimeoutFlags fuFlags,
			uint uTimeout,
			out UIntPtr lpdwResult);

		/// <summary>
		/// Overload taking signed pointers for wParam and result, for callers that already hold
		/// IntPtr values.
		/// </summary>
		[DllImport("user32", CharSet = CharSet.Auto, SetLastError=true) ]
		public static extern IntPtr SendMessageTimeout(
			IntPtr windowHandle,
			uint Msg,
			IntPtr wParam,
			IntPtr lParam,
			SendMessageTimeoutFlags flags,
			uint timeout,
			out IntPtr result);

		// http://msdn.microsoft.com/library/en-us/oleacc/oleacc/objectfromlresult.asp
		[DllImport("oleacc.dll", PreserveSig = false)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public static extern object ObjectFromLresult(
			UIntPtr lResult,
			[MarshalAs(UnmanagedType.LPStruct)]
			Guid refiid,
			IntPtr wParam);

		/// <summary>
		/// Marked Flags, so values combine bitwise: for example, SMTO_BLOCK | SMTO_ABORTIFHUNG
		/// gives 0x3.
		/// </summary>
		[Flags]
		public enum SendMessageTimeoutFlags : uint
		{
			SMTO_NORMAL = 0x0,
			SMTO_BLOCK = 0x1,
			SMTO_ABORTIFHUNG = 0x2,
			SMTO_NOTIMEOUTIFNOTHUNG = 0x8
		}
	
		/// <summary>
		/// Reads the page text of the browser window hWnd: asks the window for its document
		/// (WM_HTML_GETOBJECT), takes the document object from the result and reads the text of
		/// its body. A window that gives no document gives empty text.
		/// </summary>
		public static string GetText(IntPtr hWnd)
		{
			uint msg = RegisterWindowMessage("WM_HTML_GETOBJECT");
			UIntPtr result;
			SendMessageTimeout(hWnd, msg, UIntPtr.Zero, IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out result);
			if (result == UIntPtr.Zero)
				return "";
			// IID_IHTMLDocument
			object document = ObjectFromLresult(result, new Guid("626FC520-A41E-11CF-A731-00A0C9082637"), IntPtr.Zero);
			object body = document.GetType().InvokeMember("body", System.Reflection.BindingFlags.GetProperty, null, document, null);
			object text = body == null ? null : body.GetType().InvokeMember("innerText", System.Reflection.BindingFlags.GetProperty, null, body, null);
			return text == null ? "" : text.ToString();
		}
	}
}
