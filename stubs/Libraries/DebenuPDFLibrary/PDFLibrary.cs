// Stand-in for the commercial Debenu PDF library's .NET wrapper (not served by any registry): it
// loads the native library from the given path, and unlocking always fails, as no licence exists here.
using System;
using System.Runtime.InteropServices;

namespace DebenuPDFLibraryDLL0913
{
	public class PDFLibrary
	{
		private readonly IntPtr _handle;

		public PDFLibrary(string dllFileName)
		{
			NativeLibrary.TryLoad(dllFileName, out _handle);
		}

		public bool LibraryLoaded() => _handle != IntPtr.Zero;

		/// <summary>The licence key is never accepted.</summary>
		public int UnlockKey(string licenseKey) => 0;

		public int Unlocked() => 0;
	}
}
