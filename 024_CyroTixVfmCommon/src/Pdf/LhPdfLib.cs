/*
 * Loads the PDF library DLL that matches the process bitness from the folder of the executing
 * assembly, then unlocks it with a licence key. The loaded instance and two status flags are
 * exposed.
 */
using System.IO;
using System.Reflection;
using DebenuPDFLibraryDLL0913;
using CyroTix.Framework.Logging;

namespace CyroTix.Vfm.Common.Pdf
{
    public class LhPdfLib
    {
        public PDFLibrary Qp;
        public bool Loaded { get; private set; }
        public bool Unlocked { get; private set; }

        /// <summary>Constructor.</summary>
        public LhPdfLib()
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string dll32 = Path.Combine(path, "DebenuPDFLibraryDLL0913.dll");  // use for 32-bit CPU
            string dll64 = Path.Combine(path, "DebenuPDFLibrary64DLL0913.dll");  // use for 64-bit CPU

            // Construction throws only when both DLLs are missing. Any other failure just leaves
            // Loaded false.
            if (!File.Exists(dll64) && !File.Exists(dll32))
            {
                Loaded = false;

                string m = "LhPdfLib() -- Eine für die Erzeugung des PDF-Dokumentes erforderliche Ressource wurde nicht gefunden: " + dll32 + " / " + dll64;

                LogWrapper.Write(m);

                throw new FileNotFoundException(m, dll32);
            }

            // The dll is different for 32-bit and 64-bit Windows.
            if (System.IntPtr.Size == 4 && File.Exists(dll32))
                Qp = new PDFLibrary(dll32); // 32-bit dll
            else if (System.IntPtr.Size == 8 && File.Exists(dll64))
                Qp = new PDFLibrary(dll64); // 64-bit dll

            // Qp stays null when the DLL for the current bitness is absent, for example a 64-bit
            // process where only the 32-bit DLL exists. That case ends in the failure branch
            // below.
            if (Qp != null && Qp.LibraryLoaded())
            {
                Loaded = true;

                Qp.UnlockKey("YOUR-PDF-LIBRARY-LICENSE-KEY");

                // Unlocked is true for any non-zero result.
                Unlocked = Qp.Unlocked() != 0;
            }
            else
            {
                Loaded = false;

                var m = "PDF library initialisation failed.  DLL path: " + dll32 + " / " + dll64;

                LogWrapper.Write("LhPdfLib() -- " + m);
            }
        }
    }
}
