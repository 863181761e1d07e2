/*
 * Checks the trial and registration path of CAppCommon.VApp; COwnHome.Run gives each test a fresh
 * process and empty registry, and CDialogs answers and records each modal dialog in turn.
 */
using System;
using Xunit;

namespace CrissCross.Tests
{
	// The trial check, through VCheck.Validate as CAppCommon.VApp calls it
	public class CCheckTests
	{
		private static bool VApp(int nTrialDays)
		{
			return new CAppCommon("CrissCross", "CRSX2007").VApp(nTrialDays);
		}

		[Fact]
		public void NoTrialDaysGrantNothingOnAFreshRegistry()
		{
			COwnHome.Run(delegate
			{
				using (CDialogs dialogs = new CDialogs())
				{
					Assert.False(VApp(0));
					Assert.Empty(dialogs.Shown);
				}
			});
		}

		[Fact]
		public void PhoneWithNoSerialGetsNoTrial()
		{
			// The empty string becomes PHONE_SERIAL in the child process, and even 30 trial days
			// are then refused without a dialog.
			COwnHome.Run(delegate
			{
				using (CDialogs dialogs = new CDialogs())
				{
					Assert.False(VApp(30));
					Assert.Empty(dialogs.Shown);
				}
			}, "");
		}

		[Fact]
		public void StartedTrialIsReadBack()
		{
			COwnHome.Run(delegate
			{
				using (CDialogs dialogs = new CDialogs(CDialogs.Press("Cancel")))
				{
					Assert.True(VApp(30));
					Assert.StartsWith("CrissCross Trial: Days remaining: ", dialogs.Shown[0]);
				}
				// Zero days now pass without a dialog, because the first call stored the trial
				// start.
				using (CDialogs dialogs = new CDialogs())
				{
					Assert.True(VApp(0));
					Assert.Empty(dialogs.Shown);
				}
			});
		}

		[Fact]
		public void WrongCodeIsRefusedAndTrialGoesOn()
		{
			COwnHome.Run(delegate
			{
				// OK on the trial dialog opens registration; after the wrong code, the third
				// dialog is the refusal, answered OK.
				using (CDialogs dialogs = new CDialogs(CDialogs.Press("OK"), CDialogs.Type("WRONG"), CDialogs.Press("OK")))
				{
					Assert.True(VApp(30));
					Assert.Equal(3, dialogs.Shown.Count);
					Assert.Equal("User Registration: Sorry, registration code is not correct", dialogs.Shown[2]);
				}
				using (CDialogs dialogs = new CDialogs(CDialogs.Press("Cancel")))
				{
					Assert.True(VApp(30));
					Assert.StartsWith("CrissCross Trial: ", Assert.Single(dialogs.Shown));
				}
			});
		}

		[Fact]
		public void EmptyCodeGivesNoRegistrationMessage()
		{
			COwnHome.Run(delegate
			{
				// Submitting an empty code shows no third dialog; Shown[1] is the registration
				// prompt itself.
				using (CDialogs dialogs = new CDialogs(CDialogs.Press("OK"), CDialogs.Type("")))
				{
					Assert.True(VApp(30));
					Assert.Equal(2, dialogs.Shown.Count);
					Assert.StartsWith("Registration", dialogs.Shown[1]);
				}
			});
		}
	}
}
