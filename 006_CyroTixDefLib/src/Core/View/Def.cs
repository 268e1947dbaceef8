/*
 * Root object of a .defview XML file, wrapping a single DefView. Reading goes through
 * XmlSerializerCache and lets errors reach the caller, whereas ToXmlFile logs any exception and
 * returns normally, so callers cannot tell that a write failed.
 */
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Logging;
using System;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class Def
    {
        public Def()
        {
        }

        public Def(DefView defView)
        {
            DefView = defView;
        }

        public DefView DefView { get; set; }

        public static Def FromXmlFile(string fileName)
        {
            return XmlSerializerCache.DeserializeFromFile<Def>(fileName);
        }

        public void ToXmlFile(string fileName)
        {
            try
            {
                XmlSerializerCache.SerializeToFile(fileName, this);
            }
            catch (Exception exc)
            {
                LogWrapper.LogException(exc, "unable to write " + fileName, LogCategories.Error);
            }

 
        }
    }
}
