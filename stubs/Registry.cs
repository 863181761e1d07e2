// Stand-in for the Windows Mobile registry helper (Microsoft.WindowsMobile.SharedSource.Utilities.Registry),
// which no package registry serves: keys are IntPtr handles, the work is handed on to Microsoft.Win32.Registry
// (on Mono kept under $HOME/.mono/registry).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsMobile.SharedSource.Utilities
{
	public sealed class Registry
	{
		public enum HKey
		{
			CurrentUser
		}

		public static IntPtr GetRootKey(HKey hKey)
		{
			return Handle(Microsoft.Win32.Registry.CurrentUser);
		}

		// IntPtr.Zero where the key is not there
		public static IntPtr OpenKey(IntPtr hKey, string subKey)
		{
			return Handle(Key(hKey).OpenSubKey(subKey, true));
		}

		public static IntPtr CreateKey(IntPtr hKey, string subKey)
		{
			return Handle(Key(hKey).CreateSubKey(subKey));
		}

		// null where nothing is stored
		public static object GetValue(IntPtr hKey, string valueName)
		{
			return Key(hKey).GetValue(valueName);
		}

		public static void SetValue(IntPtr hKey, string valueName, object value)
		{
			Key(hKey).SetValue(valueName, value);
		}

		public static void CloseKey(IntPtr hKey)
		{
			GCHandle handle = GCHandle.FromIntPtr(hKey);
			Key(hKey).Close();
			handle.Free();
		}

		private static IntPtr Handle(Microsoft.Win32.RegistryKey key)
		{
			if (key == null)
			{
				return IntPtr.Zero;
			}
			return GCHandle.ToIntPtr(GCHandle.Alloc(key));
		}

		private static Microsoft.Win32.RegistryKey Key(IntPtr hKey)
		{
			return (Microsoft.Win32.RegistryKey)GCHandle.FromIntPtr(hKey).Target;
		}
	}
}
