/*
 * Contract for a surrogate that creates an object and fills it, through Fill or FillOriginal.
 */
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter;

namespace CyroTix.Server.Network.Lib.Formatter
{
    public interface IFastSerializerSurrogate
    {
        void Fill(object o);

        void FillOriginal(object o);

        object CreateObject();
    }
}
