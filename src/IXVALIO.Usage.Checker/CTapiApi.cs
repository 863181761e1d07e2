/*
 * Wraps the TAPI line functions exported by coredll.dll behind one application handle. Initialize
 * must run first because it fills hLineApp, which OpenLine passes to lineOpen and ShutDown
 * releases. Lines opened here are returned to the caller, who closes them with CloseLine before
 * calling ShutDown.
 */
using System;
using System.Runtime.InteropServices;

namespace IXVALIO.Usage.Checker
{
	/// <summary>
	/// Wrapper of the phone's TAPI line functions.
	/// </summary>
	public class CTapiApi
	{
		private const int TAPI_API_VERSION = 0x00020000;
		private const int LINEINITIALIZEEXOPTION_USEEVENT = 2;

		private IntPtr hInstance = IntPtr.Zero;
		private IntPtr hLineApp = IntPtr.Zero;

		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		private static extern Int32 lineInitializeEx(out IntPtr lphLineApp, IntPtr hInstance, IntPtr lpfnCallback,
			string lpszFriendlyAppName, out int lpdwNumDevs, ref int lpdwAPIVersion, int[] lpLineInitializeExParams);

		[DllImport("coredll.dll")]
		private static extern Int32 lineOpen(IntPtr hLineApp, int dwDeviceID, out IntPtr lphLine, int dwAPIVersion,
			int dwExtVersion, IntPtr dwCallbackInstance, int dwPrivileges, int dwMediaModes, IntPtr lpCallParams);

		[DllImport("coredll.dll")]
		private static extern Int32 lineClose(IntPtr hLine);

		[DllImport("coredll.dll")]
		private static extern Int32 lineShutdown(IntPtr hLineApp);

		// Constructor
		public CTapiApi(IntPtr hInst)
		{
			hInstance = hInst;
		}

		// Register with TAPI; 0 when done
		public int Initialize()
		{
			// LINEINITIALIZEEXPARAMS: dwTotalSize, dwNeededSize, dwUsedSize, hEvent, Handles, dwOptions
			int[] initParams = new int[] { 24, 0, 0, 0, 0, LINEINITIALIZEEXOPTION_USEEVENT };
			// 24 is the byte size of the six 4-byte fields, given as dwTotalSize; the event option
			// makes TAPI report through an event handle, which is why no callback pointer is
			// passed.
			int apiVersion = TAPI_API_VERSION;
			int numDevs;
			// The device count and the version TAPI actually negotiates are written back here but
			// not kept; only the result code is returned.
			return lineInitializeEx(out hLineApp, hInstance, IntPtr.Zero, "", out numDevs, ref apiVersion, initParams);
		}

		// Open a line; IntPtr.Zero when it can't be opened
		public IntPtr OpenLine(uint dwLineId, int dwPrivileges, int dwMediaModes)
		{
			IntPtr hLine;
			// Any non-zero result collapses to IntPtr.Zero, so callers can't tell which error
			// occurred.
			if (lineOpen(hLineApp, (int)dwLineId, out hLine, TAPI_API_VERSION, 0,
				IntPtr.Zero, dwPrivileges, dwMediaModes, IntPtr.Zero) != 0)
			{
				return IntPtr.Zero;
			}
			return hLine;
		}

		public void CloseLine(IntPtr hLine)
		{
			// A zero handle, as OpenLine returns on failure, is skipped.
			if (hLine != IntPtr.Zero)
			{
				lineClose(hLine);
			}
		}

		public void ShutDown()
		{
			if (hLineApp != IntPtr.Zero)
			{
				lineShutdown(hLineApp);
				// Clearing the handle makes a second ShutDown call do nothing.
				hLineApp = IntPtr.Zero;
			}
		}
	}
}
