/*
 * Holds an application name and key in static fields, checks a trial period through an external
 * checker, shows an about box and ends the Windows Forms application.
 */
using System;

namespace CrissCross
{
	/// <summary>
	/// Summary description for CAppCommon.
	/// </summary>
	public sealed class CAppCommon
	{
		private static string applicationName = "";
		private static string applicationKey = "";

		// Constructor
		public CAppCommon(string appName, string appKey)
		{
			// Both fields are static, so each new instance overwrites the values that every other
			// instance's VApp will use.
			applicationName = appName;
			applicationKey = appKey;
		}

		// Validate the trial period
		public bool VApp(int nTrialDays)
		{
			string applicationName = CAppCommon.applicationName;
			string applicationKey = CAppCommon.applicationKey;

			IXVALIO.Usage.Checker.VCheck objConfirm =
				new IXVALIO.Usage.Checker.VCheck(applicationName, applicationKey);

			// Returns whatever the checker's Validate reports for the given day count; the result
			// is not cached.
			bool bResult = objConfirm.Validate(nTrialDays);
			return bResult;
		}

		public void AppAbout()
		{
			string strMessage = "CrissCross Version 1.000\n";
			strMessage += "Developed by Sam Example\n\n";
			strMessage += "Copyright Northwind Studio 2007\n";
			strMessage += "   www.northwindstudio.example\n";
			
			System.Windows.Forms.MessageBox.Show
				(strMessage, "About CrissCross");
		}

		public void AppExit()
		{
			System.Windows.Forms.Application.Exit();
		}
	}
}
