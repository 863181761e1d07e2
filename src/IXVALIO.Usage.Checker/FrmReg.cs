/*
 * Registration dialog: the caller sets DEVICEID, shows the form modally, then reads
 * REGISTRATIONCODE. The OK button is both the accept button and set to DialogResult.OK, so
 * pressing Enter or clicking it closes the dialog with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVALIO.Usage.Checker
{
	/// <summary>
	/// Registration dialog: shows the device id and takes the registration code.
	/// </summary>
	public class FrmReg : Form
	{
		private Label lblDeviceID;
		private TextBox txtCode;
		private Button btnOK;

		// Constructor
		public FrmReg()
		{
			this.Text = "Registration";
			this.ClientSize = new Size(240, 150);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;

			Label lblID = new Label();
			lblID.Text = "Device ID:";
			lblID.SetBounds(10, 10, 220, 20);

			lblDeviceID = new Label();
			lblDeviceID.SetBounds(10, 30, 220, 20);

			Label lblCode = new Label();
			lblCode.Text = "Registration code:";
			lblCode.SetBounds(10, 60, 220, 20);

			txtCode = new TextBox();
			txtCode.SetBounds(10, 80, 220, 20);

			btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.SetBounds(160, 115, 70, 25);

			this.AcceptButton = btnOK;
			this.Controls.AddRange(new Control[] { lblID, lblDeviceID, lblCode, txtCode, btnOK });
		}

		/// <summary>
		/// Write-only; the value goes straight into the label and can't be read back.
		/// </summary>
		public string DEVICEID
		{
			set { lblDeviceID.Text = value; }
		}

		public string REGISTRATIONCODE
		{
			// Returns the text box contents as typed, with no trimming or case change.
			get { return txtCode.Text; }
		}
	}
}
