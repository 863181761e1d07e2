using System;

namespace IXVALIO.Usage.Checker
{
	/// <summary>
	/// Registration code calculator.
	/// </summary>
	public class CRPN
	{
		private const string symbols = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		private const int keyLength = 5;

		// The registration code of a device id
		public string CalculateKey(string id, int seed)
		{
			uint value = (uint)seed;
			for (int i = 0; i < id.Length; i++)
			{
				value = value * 31 + id[i];
			}

			string key = "";
			for (int i = 0; i < keyLength; i++)
			{
				key += symbols[(int)(value % symbols.Length)];
				value /= (uint)symbols.Length;
			}
			return key;
		}
	}
}
