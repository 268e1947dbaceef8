/*
 * Lists general status terms. Each member carries a Lang attribute with a numbered German default
 * text and a TermValidFor attribute with one or two integers.
 */
using CyroTix.MultiLang;

namespace CyroTix.Server.Configuration.Lib.Sources.Enums
{
  public enum GeneralTerms
  {
    [Lang("1811#Automatisch eingegangen")]
    [TermValidFor(5, 3)]
    AutoReceived,

    [Lang("1812#Storno")]
    [TermValidFor(8, 3)]
    Storno,

    [Lang("1813#Datensatz nicht änderbar")]
    [TermValidFor(3)]
    DataSetNoChangeable,

    [Lang("1814#Gedruckt")]
    [TermValidFor(249, 3)]
    Printed,

    [Lang("1815#In Bearbeitung")]
    [TermValidFor(277, 3)]
    InProcess,

    [Lang("1816#Aktiv")]
    [TermValidFor(28, 3)]
    Activ
  }
}
