/*
 * Two enums with translatable labels: the kind of item a process-log entry concerns, and its
 * severity. Both are numbered implicitly from 0.
 */
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.Package.ProcessLog
{
    public enum ProcessLogType
    {
        [Lang("731#Paket")]
        Package,
        [Lang("2372#Regel")]
        Script,
        [Lang("1162#Ressource")]
        Resource,
        [Lang("1094#Bild")]
        Image,
        [Lang("5167#Web-Datei")]
        Web,
        [Lang("5168#Benutzerspezifischer Eintrag")]
        User
    }

    /// <summary>
    /// Critical is 0, so a default-initialised value reads as Critical.
    /// </summary>
    public enum ProcessLogState
    {
        [Lang("5182#Fehlermeldung")]
        Critical,
        [Lang("4802#Warnung")]
        Warning,
        [Lang("117#Hinweis")]
        Info
    }
}
