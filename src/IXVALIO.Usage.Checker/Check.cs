/*
 * Runs a time-limited trial and registration check for a Windows Mobile application, keeping a
 * 50-byte record in the current user's registry. Validate builds a device ID from the phone's
 * serial number and the application key. It then reads the record through GetData, which undoes
 * the byte shift applied by Wrap. From that record it starts a trial with RegTrial, checks a
 * stored code with IsValid, or counts the days left, and it may lead through FrmReg to RegApp,
 * which marks the record as registered. Every write goes through SetData, which shifts the array
 * in place, so the array must not be read again after saving.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Microsoft.WindowsMobile.SharedSource.Utilities;
using System.Runtime.InteropServices;

namespace IXVALIO.Usage.Checker
{
	public partial class VCheck
	{
		private string clientApplication = "";
		private string applicationID = "";
		private string url = "";

		private string subKey = "";
		/// <summary>
		/// Registry root used by both GetData and SetData; the constructor sets it to the
		/// current-user hive.
		/// </summary>
		private System.IntPtr hKeyRoot = IntPtr.Zero;
		public struct GeneralInfo
		{
			public string Manufacturer;
			public string Model;
			public string Revision;
			public string SerialNumber;
			public string SubscriberNumber;
		}

		bool bTrial = false;

		[DllImport("Cellcore.dll")]
		private static extern Int32 lineGetGeneralInfo(IntPtr hLine, byte[] lpLineGeneralInfo);

		public VCheck(string appName, string appKey)
		{
			clientApplication = appName;
			applicationID = appKey;
			hKeyRoot = Registry.GetRootKey(Registry.HKey.CurrentUser);
			subKey =  "Privonor";
			// The key path ends up as the literal name prefixed with Software\ and is opened
			// relative to hKeyRoot.
			subKey =  subKey.Insert(0, @"Software\");
			this.url = "www.handango.com";
		}

		public bool Validate(int numDays)
		{
			int days = numDays;
			bool valid = false;
			int dayUsed = 0;
			string deviceID = GetRegistrationID();
			// No serial number means no device ID, so the application is refused without any
			// dialog.
			if (deviceID.Length == 0)
			{
				return false;
			}

			object obj = GetData();
			if (obj == null)
			{
				// A call with zero days never starts a trial, so a device with no record is
				// refused silently.
				if (days == 0)
				{
					return false;
				}
				// A negative day count skips RegTrial and falls through to the dialog showing 0
				// days remaining.
				if (days > 0 && RegTrial(days))
				{
					valid = true;
					dayUsed = days;
				}
				else
				{
					valid = false;
					dayUsed = 0;
				}
			}
			else
			{
				byte[] data = (byte[])obj;
				// Layout of the record: byte 0 is a signature, byte 1 is a length, bytes 2-5 hold
				// trial days, bytes 6-17 hold the start year, month and day, bytes 18-29 hold the
				// last-run date, and the code starts at byte 30. A value of 99 in the trial days
				// marks a registered copy.
				int trialDays = BitConverter.ToInt32(data, 2);
				bTrial = (trialDays != 99);
				if (!bTrial)
				{
					return IsValid(data);
				}

				int year = BitConverter.ToInt32(data, 6);
				int month = BitConverter.ToInt32(data, 10);
				int day = BitConverter.ToInt32(data, 14);
				DateTime regData = new DateTime(year, month, day);
				DateTime currentData = DateTime.Now;
				TimeSpan ts = currentData - regData;
				// Refreshes the last-run stamp and saves it, so every trial check rewrites the
				// record.
				Now(data);
				SetData(data);
				// Days remaining, not days used. For example, a 30-day trial started 10 days ago
				// gives 30 - 10 = 20; once more than 30 days have passed, the result is clamped to
				// 0.
				dayUsed = trialDays - ts.Days;
				if (dayUsed < 0)
				{
					dayUsed = 0;
				}
				if (dayUsed > 0)
				{
					valid = true;
				}
				// With zero days and time left, the check passes quietly. In every other case the
				// reminder dialog is shown, even while the trial is still valid.
				if (numDays == 0)
				{
					if (valid)
					{
						return valid;
					}
				}
			}

			string caption = string.Format("{0} Trial", clientApplication);
			string msg = "";
			msg += string.Format("Days remaining: {0}\n\n", dayUsed);
			msg += "Use PC to purchase at\n";
			msg += "" + url;
			msg += "\n\n(support@privonor.com)";
			DialogResult result = MessageBox.Show(msg, caption,
				MessageBoxButtons.OKCancel,
				MessageBoxIcon.Information,
				MessageBoxDefaultButton.Button2);
			// OK opens the registration form with the device ID. A non-empty code entered there is
			// then checked and stored by RegApp.
			if (result == DialogResult.OK)
			{
				FrmReg f = new FrmReg();
				f.DEVICEID = deviceID;	
				f.ShowDialog();

				string code = f.REGISTRATIONCODE;
				if (code.Length > 0)
				{
					if (RegApp(code))
					{
						valid = true;
					}
				} 
			}

			return valid;
		}

		private bool IsValid(object value) 
		{ 
			string regCode = ""; 
			byte[] data = (byte[])value; 
			// Reads exactly five characters starting at offset 30, which is where RegApp writes
			// the code.
			int i = 0x1e;
			for (int j = 0; j < 5; j++)
			{
				regCode += (char)data[i++];
			}

			return IsValid(regCode); 
		}

		private bool IsValid(string regCode)
		{
			string id = GetRegistrationID();
			CRPN crpn = new CRPN();
			// A code is accepted only if it is equal to the key that CRPN derives from this
			// device's ID with the constant 123.
			string cal = crpn.CalculateKey(id, 123);
			if (cal != regCode)
				return false;
			return true;
		}

		private bool RegTrial(int numDays)
		{
			DateTime now = DateTime.Now;

			byte[] data = new byte[50];
			Random x = new Random();
			// Bytes from 1 to 255 fill the positions that are never written, so the 50 bytes are
			// never all zero.
			for (int i = 0; i < data.Length; i++)
			{
				data[i] = (byte)x.Next(1,256);
			}

			int num;
			byte[] b;
			int j;
			int k = 0;

			data[k++] = (byte)0xba; 	// signature
			data[k++] = (byte)k; 

			// number of days
			num = numDays; 
			b = BitConverter.GetBytes(num); 
			for (j = 0; j < b.Length; j++) 
				data[k++] = b[j]; 
			// year
			num = now.Year; 
			b = BitConverter.GetBytes(num); 
			for (j = 0; j < b.Length; j++) 
				data[k++] = b[j]; 
			// month
			num = now.Month; 
			b = BitConverter.GetBytes(num); 
			for (j = 0; j < b.Length; j++) 
				data[k++] = b[j]; 
			// day
			num = now.Day; 
			b = BitConverter.GetBytes(num); 
			for (j = 0; j < b.Length; j++) 
				data[k++] = b[j]; 

			k += Now(data);
			// At this point k is 2 + 16 + 12 = 30, so byte 1 stores 28, the count of bytes from
			// offset 2 through 29.
			data[1] = (byte)(k-2);
			SetData(data);
			return true;
		}

		private bool RegApp(string regCode) 
		{
			string msg = "";

			bool valid =  IsValid(regCode); 
			if(valid) { 
				byte[] data = (byte[])GetData(); 
				int k; 
				// Marks the record as registered by replacing the trial days with 99. The record
				// must already exist, because GetData returns null otherwise.
				byte[] b = BitConverter.GetBytes(99); 
				int j = 2; 
				for(k = 0; k < b.Length; k++) 
					data[j++] = b[k]; 
				j=	0x1e;
				// Code characters are stored one byte each from offset 30, and the 50-byte record
				// leaves room for 20.
				for( k=0;k<regCode.Length;k++)
				{
					data[j++] = (byte)regCode[k];
				}
				SetData(data);
				msg += String.Format("Thank you for registring {0}\n", clientApplication); 
			} else {
				msg += "Sorry, registration code is not correct";
			}

			MessageBox.Show(msg, "User Registration"); 

			return valid;
		}

		private object GetData()
		{
			string valueName = ValueName();
			// The registry value name is the application name after the character shift, so it
			// never appears as plain text.
			Wrap(ref valueName);
			System.IntPtr hKey = Registry.OpenKey(hKeyRoot, subKey);
			if (hKey == System.IntPtr.Zero)
			{
				return null;
			}
			object obj = Registry.GetValue(hKey, valueName);
			Registry.CloseKey (hKey);
			if (obj == null)
			{
				return null;
			}
			// Undoes, in place, the shift that SetData applied before writing.
			Wrap((byte[])obj, false);
			return obj;
		}

		private int Now(byte[] data)
		{
			DateTime now = DateTime.Now;
			// Writes the current year, month and day as three Int32 values at offsets 18-29 and
			// returns 12, the number of bytes written.
			int i = 18;
			int k = i;
			int age = now.Year;
			byte[] b = BitConverter.GetBytes(age);
			for (int j = 0; j < b.Length; j++) data[k++] = b[j];
			age = now.Month;
			b = BitConverter.GetBytes(age);
			for (int j = 0; j < b.Length; j++) data[k++] = b[j];
			age = now.Day;
			b = BitConverter.GetBytes(age);
			for (int j = 0; j < b.Length; j++) data[k++] = b[j];
			return k-i;
		}

		private void SetData(byte[] data)
		{
			Wrap(data, true);
			string valueName = ValueName();
			Wrap(ref valueName);
			System.IntPtr hKey = Registry.CreateKey(hKeyRoot, subKey);
			if (hKey == System.IntPtr.Zero)
			{
				return;
			}
			Registry.SetValue(hKey, valueName, data);
			Registry.CloseKey(hKey);
		}

		private void Wrap(ref string s)
		{
			int n = s.Length;
			if (n < 1) return;
			// The shifts are taken starting from the last entry and moving backwards, so the first
			// character gets 10, the second 3, and so on, with the sequence repeating every ten
			// characters. Characters that are not letters or digits stay unchanged but still use
			// up a shift.
			byte[] shifts = new byte[] { 11, 2, 9, 4, 7, 6, 5, 8, 3, 10 };
			int index = (int)shifts.Length - 1;

			string str = "";
			for (int j = 0; j < n; j++)
			{
				char c = s[j];
				if (c >= 'A' && c <= 'Z')
				{
					c += (char)shifts[index];
					// An overflow is reduced by 25. For example, 'X' (88) + 10 = 98, which becomes
					// 73, 'I'.
					if (c > 'Z')
					{
						c -= (char)(90);
						c += (char)(65);
					}
				}
				else if (c >= 'a' && c <= 'z')
				{
					c += (char)shifts[index];
					if (c > 'z')
					{
						c -= (char)(122);
						c += (char)(97);
					}
				}
				else if (c >= '0' && c <= '9')
				{
					c += (char)shifts[index];
					if (c > '9')
					{
						// Digits are reduced by 9. For example, '5' + 10 = 63, which becomes 54,
						// '6'.
						c -= (char)(57);
						c += (char)(48);
					}
				}

				str += c;

				index--;
				if (index < 0)
				{
					index = (int)shifts.Length - 1;
				}
			}

			str = str.ToLower();
			s = str;
		}

		// Scramble the trial record in place; wrap == false undoes it
		private void Wrap(byte[] data, bool wrap)
		{
			byte[] shifts = new byte[] { 11, 2, 9, 4, 7, 6, 5, 8, 3, 10 };
			for (int j = 0; j < data.Length; j++)
			{
				// Byte arithmetic wraps at 256, so applying the shift with true and then with
				// false gives back the original bytes.
				int shift = shifts[j % shifts.Length];
				data[j] = (byte)(wrap ? data[j] + shift : data[j] - shift);
			}
		}

		private string GetRegistrationID()
		{
			string serialNumber = "";

			CTapiApi tapi = new CTapiApi(IntPtr.Zero);
			tapi.Initialize();

			uint dwLineId = 0;
			IntPtr hLine = tapi.OpenLine(dwLineId, 2, 0);

			GeneralInfo genInfo = GetGeneralInfo(hLine);
			serialNumber = genInfo.SerialNumber;

			tapi.CloseLine(hLine);
			tapi.ShutDown();

			if (serialNumber.Length == 0)
			{
				return "";
			}

			string registrationCode = "";

			int i = 0;
			int regLenth = 14;
			if (serialNumber.Length < regLenth)
			{
				string regCode = serialNumber;
				// A short serial number is padded to 14 characters by repeating its start. For
				// example, "ABC12" becomes "ABC12ABC12" and then "ABC12ABC12ABC1".
				while (regCode.Length < regLenth)
				{
					i = regLenth - regCode.Length;
					if (i > serialNumber.Length) i = serialNumber.Length;
					for (int j = 0; j < i; j++)
					{
						regCode += serialNumber[j];
					}
				}
				serialNumber = regCode;
			}

			string p1 = "";
			string p2 = "";
			regLenth = 6;
			i = 8;
			// Takes serial characters 8-13 and the first four characters of the application key,
			// which must therefore be at least four characters long.
			p1 = serialNumber.Substring(i, regLenth);
			i = 0;
			regLenth = 4;
			p2 = applicationID.Substring(i, regLenth);
			i = 0;
			regLenth = 4;
			registrationCode = "";
			for (int j = 0; j < regLenth; j++)
			{
				registrationCode += p1[i];
				registrationCode += p2[i];
				i++;
			}

			regLenth = p1.Length;
			for (; i < regLenth; i++)
			{
				registrationCode += p1[i];
			}

			int f = registrationCode.Length;
			while (f < regLenth)
			{
				registrationCode += serialNumber[f];
			}

			Wrap(ref registrationCode);

			// Wrap returns lower case, so the ID is raised to upper case afterwards.
			registrationCode = registrationCode.ToUpper();
			return registrationCode;
		}

		char CSum(int m, int n)
		{
			int chs = m * 2 + n;
			// Reduces a non-negative value modulo 10. For example, m = 7 and n = 3 give 17, then
			// 7, then '7'.
			for (; chs > 9; chs -= 10) ;
			string sum = chs.ToString();
			return sum[0];
		}

		char CSum(string s, int n)
		{
			char c = s[0];
			char first = '\0', last = '\0';

			if (c >= 'a' && c <= 'z')
			{
				first = 'a';
				last = 'z';
			}
			else if (c >= 'A' && c <= 'Z')
			{
				first = 'A';
				last = 'Z';
			}
			else
			{
				// Only letters are advanced. Any other first character is returned unchanged.
				return c;
			}

			for (; n > 0; n--)
			{
				c++;
			}
			if (c > last)
			{
				// An overflow past the last letter becomes c - last + first. For example, 'z'
				// advanced by 2 gives '|' (124), then 124 - 122 + 97 = 99, which is 'c'.
				c -= last;
				c += first;
			}
			return c;
		}

		private GeneralInfo GetGeneralInfo(IntPtr l)
		{
			GeneralInfo gInfo = new GeneralInfo();

			byte[] genInfoBuffer = new byte[512];
			// The first four bytes of the buffer give its total size, as the line-info call
			// requires.
			BitConverter.GetBytes(512).CopyTo(genInfoBuffer, 0);
			int lret = lineGetGeneralInfo(l, genInfoBuffer);
			// A failure only shows a notice. The buffer is still parsed below, and that parse
			// produces the serial number.
			if (lret != 0)
			{
				string msg = "";
				msg = "Device is in Flight Mode.\n";
				msg += "Please activate phone system for registration.\n";
				msg += "Don’t worry it won’t connect to any network.";
				MessageBox.Show(msg);
			}

			// The size and offset pair at bytes 36 and 40 locates the UTF-16 serial number inside
			// the buffer.
			int nameSize = BitConverter.ToInt32(genInfoBuffer, 36);
			int nameOffset = BitConverter.ToInt32(genInfoBuffer, 40);
			gInfo.SerialNumber = Encoding.Unicode.GetString(genInfoBuffer, nameOffset, nameSize);

			return gInfo;
		}

		void Notify(string p)
		{
			string s = p; 
			s += "\n\n" + url;
			MessageBox.Show(s);
		}

		string ValueName()
		{
			string v = "";
			v += clientApplication;
			return v;
		}

		/// <summary>
		/// Replaces each character with its decimal code. For example, "AB" becomes "6566".
		/// </summary>
		void Numbers(ref string s)
		{
			int x, k;
			int n = s.Length;
			string t = "";
			for (k=0; k<n; k++)
			{
				x = (int)s[k];
				t += x.ToString();
			}
			s = t;
		}
	}
}
