/*
 * Tests ProgressDialogHelpers on the server side. The Ui class keeps the progress bar state in
 * memory, and the Dialog class records each call the client's progress dialog receives as a
 * string. Run installs a Unity container that returns these objects, clears the cached proxy
 * factory of CallableFactory so the new registration is used, and restores both in finally. The
 * tests check that a step reaches the dialog only once the interval has passed since the stored
 * state, and is only counted otherwise, and that Wait resets both sides.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CyroTix.DefLib.Access.View.Ribbon;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.RemoteTable;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Server.VfmApi.Lib.ProgressDialog;
using CyroTix.Tests.Part008;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part022
{
	/// <summary>
	/// Server side (no CallableFactory.Server): IUiApi comes from the proxy factory, the client's progress dialog from
	/// the client call table.
	/// </summary>
	[Collection(UnityCollection.Name)]
	public class ProgressDialogHelpersTests
	{
		/// <summary>
		/// IUiApi kept in memory and read and written by the helpers; members the tests never reach
		/// throw.
		/// </summary>
		private sealed class Ui : IUiApi
		{
			public ProgressBarStatusChange State;
			public void ResetProgressBar() => State = new ProgressBarStatusChange(DateTime.MinValue, 0);
			public double AddProgressBar(ProgressBarStatusChange addValued) => throw new NotSupportedException();
			public ProgressBarStatusChange SetProgressBar(ProgressBarStatusChange newValue) => State = newValue;
			public ProgressBarStatusChange GetProgressBar() => State;
			public RibbonTab[] GetRibbonList(string installId, string userId) => throw new NotSupportedException();
			public byte[] LoadImage(string installId, string name, int size) => throw new NotSupportedException();
		}

		/// <summary>
		/// Logs each call as text so that the tests can compare the exact order of calls.
		/// </summary>
		private sealed class Dialog : IProgressDialogClientApi
		{
			public readonly List<string> Reports = new List<string>();
			public void ReportSetProgress(double value, string message) => Reports.Add(value + ":" + message);
			public void ResetProgressBoundaries(double min, double max) => Reports.Add("bounds " + min + "-" + max);
			public void SetIsIndeterminate(bool value) => Reports.Add("indeterminate " + value);
			public void SetIcon(string iconfilename) => throw new NotSupportedException();
		}

		private sealed class Factory : IProxyFactory
		{
			public Ui Ui;
			/// <summary>
			/// Each proxy made is the same Ui object, whatever the interface or channel.
			/// </summary>
			public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking) => Ui;
		}

		/// <summary>
		/// The static cached proxy factory, reached by reflection so that Run can clear it.
		/// </summary>
		private static readonly FieldInfo CachedFactory = typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static);

		private static void Run(Ui ui, Dialog dialog, Action act)
		{
			var container = new UnityContainer();
			container.RegisterInstance<IProxyFactory>(new Factory { Ui = ui });
			container.RegisterInstance<IClientRemoteCallTable>(new CyroTix.Tests.Part021.OneProxyTable(dialog));
			UnityBase.Reinit(container);
			// Cleared after Reinit so that the next use builds the factory from the test
			// container.
			CachedFactory.SetValue(null, null);
			try
			{
				act();
			}
			finally
			{
				// Cleared again before the default container is restored, so later tests do not
				// keep these objects.
				CachedFactory.SetValue(null, null);
				UnityBase.Reinit();
			}
		}

		[Fact]
		public void ProgressGoesToTheClientOnceTheIntervalHasPassed()
		{
			// The stored state is ten seconds old at 20. Adding 5 with interval 2 gives 25, and
			// since more than 2 have passed, 25:step is sent to the dialog.
			var ui = new Ui { State = new ProgressBarStatusChange(DateTime.Now.AddSeconds(-10), 20) };
			var dialog = new Dialog();

			Run(ui, dialog, () => ProgressDialogHelpers.ReportSetProgressFromServer(5, "step", 2));

			Assert.Equal(25, ui.State.Percentage);
			Assert.Equal(new[] { "25:step" }, dialog.Reports);
		}

		[Fact]
		public void ProgressWithinTheIntervalIsOnlyCounted()
		{
			// The stored state is stamped now. Setting 60 with interval 5 updates only the stored
			// percentage, so the dialog receives no report.
			var ui = new Ui { State = new ProgressBarStatusChange(DateTime.Now, 20) };
			var dialog = new Dialog();

			Run(ui, dialog, () => ProgressDialogHelpers.SetAbsoluteProgress(60, "later", 5));

			Assert.Equal(60, ui.State.Percentage);
			Assert.Empty(dialog.Reports);
		}

		[Fact]
		public void WaitMakesTheDialogIndeterminateAndResetsTheBar()
		{
			var ui = new Ui { State = new ProgressBarStatusChange(DateTime.Now, 70) };
			var dialog = new Dialog();

			Run(ui, dialog, () => ProgressDialogHelpers.Wait("bitte warten"));

			// The dialog is made indeterminate, its bounds are reset to 0-1, and 0 is reported
			// with the message, in that order; the stored bar drops from 70 to 0.
			Assert.Equal(new[] { "indeterminate True", "bounds 0-1", "0:bitte warten" }, dialog.Reports);
			Assert.Equal(0, ui.State.Percentage);
		}
	}
}
