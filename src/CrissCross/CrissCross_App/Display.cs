/*
 * Defines display-mode constants and a managed DEVMODE layout for interop, and exposes
 * GetOrientation, which reports orientation as a code from the DMDO set.
 */
using System.Runtime.InteropServices;

namespace IXVALIO.Utilities.Display
{
	public sealed class Display
	{
		private const int CCHDEVICENAME	= 32;
		private const int CCHFORMNAME	= 32;

		/// <summary>
		/// Orientation codes; DMDO_DEFAULT and DMDO_0 share the value 0, so a result of 0 cannot
		/// tell them apart.
		/// </summary>
		private const int DMDO_DEFAULT	= 0;
		private const int DMDO_0		= 0;
		private const int DMDO_90		= 1;
		private const int DMDO_180		= 2;
		private const int DMDO_270		= 4;
		
		public class DEVMODE
		{
	       public ushort    dmSpecVersion;
		   public ushort    dmDriverVersion;
		   public ushort    dmSize;
		   public ushort    dmDriverExtra;
		   public uint      dmFields;

		   public short     dmOrientation;
		   public short     dmPaperSize;
		   public short     dmPaperLength;
		   public short     dmPaperWidth;

		   public short     dmScale;
		   public short     dmCopies;
		   public short     dmDefaultSource;
		   public short     dmPrintQuality;
		   public short     dmColor;
		   public short     dmDuplex;
		   public short     dmYResolution;
		   public short     dmTTOption;
		   public short     dmCollate;
		   
		   public uint      dmLogPixels;
		   public uint      dmBitsPerPel;
		   public uint      dmPelsWidth;
		   public uint      dmPelsHeight;
		   public uint      dmDisplayFlags;
		   public uint      dmDisplayFrequency;
		   public uint      dmDisplayOrientation;

		   /// <summary>
		   /// MarshalAs marshals each name as a fixed 32-element array of one-byte chars, so the
		   /// initializer length must match SizeConst.
		   /// </summary>
		   [MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.I1, SizeConst=CCHDEVICENAME)]
		   public char[] dmDeviceName = new char[CCHDEVICENAME];
		   [MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.I1, SizeConst=CCHFORMNAME)]
		   public char[] dmFormName = new char[CCHFORMNAME];
		}

		public static int GetOrientation()
		{
			// Returns the constant 0 without querying the display, so every caller sees the
			// default orientation.
			return DMDO_DEFAULT;
		}
	}
}
