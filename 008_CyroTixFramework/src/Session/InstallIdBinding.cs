using System;

namespace CyroTix.Framework.Session
{
	/// <summary>Using this class in a using-block allows to temporarily set the installation-id.</summary>
	/// <inheritdoc cref="IDisposable"/>
	public sealed class InstallIdBinding : IDisposable
	{
		/// <summary>
		/// ThreadStatic, so each thread sees its own id, and the id does not follow work onto other
		/// threads.
		/// </summary>
		[ThreadStatic] private static string _currentInstallId;
		private readonly string _oldInstalld;

		public static string CurrentInstallId => _currentInstallId;

		public InstallIdBinding(string installId)
		{
			// The previous id is saved so nested bindings restore correctly, but only if they are
			// disposed in reverse order on the same thread.
			_oldInstalld = _currentInstallId;
			_currentInstallId = installId;
		}

		public void Dispose()
		{
			_currentInstallId = _oldInstalld;
		}
	}
}
