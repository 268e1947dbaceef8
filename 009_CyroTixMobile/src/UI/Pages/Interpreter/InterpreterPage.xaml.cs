/*
 * Test page that evaluates typed script commands and lists each result. Every click runs the text
 * in a new DictionaryAppContext, so no state carries over between commands; a failure is only
 * logged and leaves the history unchanged.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using ZalroNor.Context.Impl;
using CyroTix.Process.Lib.Cache;
using CyroTix.Process.Lib.Interpreter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Pages.Interpreter
{
	/// <summary>
	/// Scripting-test
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InterpreterPage
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		public InterpreterPage()
		{
			Title = "Scripting";

			InitializeComponent();

			EvaluationHistory.ItemsSource = new List<string>();
		}

		private void EvaluateButton_OnClick(object sender, EventArgs e)
		{
			try
			{
				var command = EvaluateCommand.Text;
				var context = new DictionaryAppContext();
				var resolver = new ScriptResolver(null, null);

				var result = ScriptInterpreter.Execute(context, command, resolver);

				// The list is copied and reassigned because a plain List raises no change events,
				// so the list view refreshes only on a new ItemsSource.
				var history = new List<string>(EvaluationHistory.ItemsSource as List<string>);
				history.Add(result?.ToString() ?? "null");

				EvaluationHistory.ItemsSource = history;
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex);
			}
		}
	}
}
