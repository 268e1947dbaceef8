using System.Runtime.InteropServices;
using CyroTix.DbLayer.Lib.Parser;

namespace CyroTix.DbLayer.Lib.Transformer
{
    /// <summary>
    /// Summary description for ITransfomer.
    /// </summary>
    [ComVisible(false)]
    public interface ITransformer
    {

        /// <summary>
        /// führt die Transformation aus und liefert das Ergebnis des Transformation zurück. Der transformierten Baum
        /// muss genauso wie das aStructur fregegeben werden.
        /// </summary>
        /// <param name="aStructure"> zu transformierender Struktubaum</param>
        /// <param name="args">Zusätzliche Parameter</param>
        /// <returns>Wurzelknoten des transformierten Teilgraphen</returns>
        INode Transform(INode aStructure, object args);

    }

}
