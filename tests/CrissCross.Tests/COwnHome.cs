using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xunit;

namespace CrissCross.Tests
{
	// Runs a test in a mono process of its own, with a $HOME of its own, so that no trial record
	// (kept by Mono under $HOME/.mono/registry) leaks from one test to the next
	internal static class COwnHome
	{
		private const string childVariable = "CRISSCROSS_TEST";

		public static void Run(Action test, string phoneSerial = null, [CallerMemberName] string name = "")
		{
			// Inside the child the variable names this test, so the body runs there; in the parent
			// it starts the child instead.
			if (Environment.GetEnvironmentVariable(childVariable) == name)
			{
				test();
				return;
			}

			string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(home);
			ProcessStartInfo info = new ProcessStartInfo("mono");
			// The filter matches by method name alone, so test names must differ across classes.
			info.Arguments = string.Format("\"{0}\" \"{1}\" -method \"*.{2}\" -appdomains denied -parallel none -nologo",
				Assembly.GetEntryAssembly().Location, typeof(COwnHome).Assembly.Location, name);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.EnvironmentVariables["HOME"] = home;
			info.EnvironmentVariables[childVariable] = name;
			if (phoneSerial != null)
			{
				info.EnvironmentVariables["PHONE_SERIAL"] = phoneSerial;
			}

			using (Process child = Process.Start(info))
			{
				// Stderr is read alongside stdout so that neither full pipe blocks the child.
				Task<string> errors = child.StandardError.ReadToEndAsync();
				string output = child.StandardOutput.ReadToEndAsync().Result + errors.Result;
				// After 60 seconds the child is killed and the test fails with its output.
				bool exited = child.WaitForExit(60000);
				if (!exited)
				{
					child.Kill();
				}
				// Removed before the assertion, so a failing test leaves no home behind.
				Directory.Delete(home, true);
				Assert.True(exited && child.ExitCode == 0, output);
			}
		}
	}
}
