using System;
using System.Windows.Forms;

namespace IXVALIO.Utilities.Display
{
	/// <summary>
	/// Summary description for CWaitCursor.
	/// </summary>
	public class CWaitCursor : IDisposable
	{
		// Constructor
		public CWaitCursor()
		{
			Cursor.Current = Cursors.WaitCursor;
		}

		//	Interface: IDisposable
		public void Dispose()
		{
			Cursor.Current = Cursors.Default;
		}
	}
}
