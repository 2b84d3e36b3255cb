/*
 * Wraps stdcall exports of the native license library, marshalling each string as a UTF-16
 * pointer, and adds two helpers that combine those calls. GetRemainingDays subtracts the day count
 * from ProcessData from the maximum days returned by ProcessDataEx. IsRestricted calls GetData
 * only when ProcessDataEx reports a nonzero code.
 */
using System.Runtime.InteropServices;

namespace LNSSPlugIn
{
	public class GetDataEx
	{
		[DllImport("modlop.dll",CallingConvention=CallingConvention.StdCall)]
		public static extern int GetData([MarshalAs(UnmanagedType.LPWStr)] string dataParam);
 
		[DllImport("modlop.dll",CallingConvention=CallingConvention.StdCall)]
		public static extern int ProcessData([MarshalAs(UnmanagedType.LPWStr)] string dataParam, out int days);

		[DllImport("modlop.dll",CallingConvention=CallingConvention.StdCall)]		
		public static extern int ProcessDataEx([MarshalAs(UnmanagedType.LPWStr)] string dataParam, out int nEval, out int p_nDays, out int p_nIps, out int p_nEdition);

		[DllImport("modlop.dll",CallingConvention=CallingConvention.StdCall)]		
		public static extern int Initialize([MarshalAs(UnmanagedType.LPWStr)] string dataParam);
		
		[DllImport("modlop.dll",CallingConvention=CallingConvention.StdCall)]		
		public static extern void Uninitialize(int pHandle);

		/// <summary>
		/// Example: ProcessData reports 12 days and ProcessDataEx reports a maximum of 30, so this
		/// returns 18. Both return codes are ignored, and the result turns negative once the day
		/// count passes the maximum.
		/// </summary>
		public static int GetRemainingDays(string dataParam)
		{
			int lnDays = 0;
			int lnMaxDays = 0;
			int lnMaxIPS = 0;
			int nEncyNumber = 0;
			int lnCode = 0;
			LNSSPlugIn.GetDataEx.ProcessData(dataParam, out lnDays);
			LNSSPlugIn.GetDataEx.ProcessDataEx(dataParam, out lnCode, out lnMaxDays, out lnMaxIPS, out nEncyNumber);
			return lnMaxDays - lnDays;
		}
		
		/// <summary>
		/// The other outputs of ProcessDataEx are discarded; only the first out value decides
		/// whether GetData runs.
		/// </summary>
		public static int IsRestricted(string dataParam)
		{
			int lnDays = 0;
			int lnMaxDays = 0;
			int lnMaxIPS = 0;
			int nEncyNumber = 0;
			int lnCode = 0;
			LNSSPlugIn.GetDataEx.ProcessDataEx(dataParam, out lnCode, out lnMaxDays, out lnMaxIPS, out nEncyNumber);
			if(lnCode != 0)	//  If the call to ProcessDataEx returns anything but 0 then we can assume it is restricted and
							//  the call to GetData needs to be made.
							//  If we were not to do this logic here, then we would be called to GetData uneccesarily for 
							//  each user and each error alert would be admninistered to a user that was using a product legitimately.
			{
				return LNSSPlugIn.GetDataEx.GetData(dataParam);
			}
			else
			{
				return 0;
			}
		}
	}
}
