/*
 * Declares the key-value storage operations that scripts can call, addressed by a string key plus
 * a nullable package id. Each member carries ApiFunction metadata (display name, English and
 * German descriptions, return description) and ArgInfo metadata per argument, which together
 * describe how the function appears to callers. Every method takes an IAppContext as its first
 * parameter, ahead of the script-visible arguments. Writing, reading and removing all share the
 * same key and package addressing, so a value stored under a key and package id is found again by
 * that same pair.
 */
namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    using System;

    using BrickSDK1.Attr;

    using ZalroNor.APIDefinition.Attribute;
    using ZalroNor.Context;

    public interface IStorageApiScripting
    {
        /// <summary>
        /// The cached flag falls back to false through DefaultContextSource when a script omits it.
        /// Its ArgInfo text says cached values are reloaded from the T_Storage table when the
        /// install id becomes active.
        /// </summary>
        [ApiFunction(DisplayName = "StoreValue", Description = "Stores a value", DescriptionDe = "Speichert einen Wert",
            ReturnDescription = "true if successful, false otherwise", ReturnDescriptionDe = "true wenn erfolgreich")]
        bool StoreValue(
            IAppContext context,
            [ArgInfo("key", "the key to store the value", "Schlüssel unter dem der Wert gespeichert werden soll")] string key,
            [ArgInfo("pkgId", "the package id (current packege is used if not set)", "Die PackageId (aktuelles Package falls nicht gesetzt)", IsOptional = true)] int? pkgId,
            [ArgInfo("value", "the value to store", "Der Wert der zu Speichern ist")] object value,
            [ArgInfo("cached", "if set the value will be put into a memory cache (all cached values will be read from the T_Storage table when the installid becomes active)", "", IsOptional = true), DefaultContextSource(typeof(bool), false)] bool cached);

        /// <summary>
        /// Unlike StoreValue there is no cached flag: per its German description, the value lives
        /// only while the server runs and the install id stays active.
        /// </summary>
        [ApiFunction(DisplayName = "StoreMemoryCacheValue", Description = "Stores a value", DescriptionDe = "Speichert einen Wert im Memory Cache (Der Wert existiert nur solang der Server läuft und die InstallId aktiv ist)",
            ReturnDescription = "true if successful, false otherwise", ReturnDescriptionDe = "true wenn erfolgreich")]
        bool StoreMemoryCacheValue(
            IAppContext context,
            [ArgInfo("key", "the key to store the value", "Schlüssel unter dem der Wert gespeichert werden soll")] string key,
            [ArgInfo("pkgId", "the package id (current packege is used if not set)", "Die PackageId (aktuelles Package falls nicht gesetzt)", IsOptional = true)] int? pkgId,
            [ArgInfo("value", "the value to store", "Der Wert der zu Speichern ist")] object value);

        /// <summary>
        /// Here the pkgId ArgInfo is not marked IsOptional, unlike the other methods' pkgId
        /// arguments. The result is typed object so that any value handed to the store methods can
        /// be returned.
        /// </summary>
        [ApiFunction(DisplayName = "RetrieveValue", Description = "Retrieves a stored value", DescriptionDe = "Fügt einen Task in für die parallele Ausführung ein",
            ReturnDescription = "The task id", ReturnDescriptionDe = "Die Id des Tasks")]
        object RetrieveValue(
            IAppContext context,
            [ArgInfo("key", "the key to store the value", "Schlüssel unter dem der Wert gespeichert werden soll")] string key,
            [ArgInfo("pkgId", "the package id (current packege is used if not set)", "Die PackageId (aktuelles Package falls nicht gesetzt)")] int? pkgId);

        [ApiFunction(DisplayName = "RemoveValue", Description = "Removes the value identifierd by pkgId and key", DescriptionDe = "Fügt einen Task in für die parallele Ausführung ein",
            ReturnDescription = "The task id", ReturnDescriptionDe = "Die Id des Tasks")]
        bool RemoveValue(
            IAppContext context,
            [ArgInfo("key", "the key to store the value", "Schlüssel unter dem der Wert gespeichert werden soll")] string key,
            [ArgInfo("pkgId", "the package id (current packege is used if not set)", "Die PackageId (aktuelles Package falls nicht gesetzt)", IsOptional = true)] int? pkgId);
        
        /// <summary>
        /// Takes no key, so its scope is the whole package given by pkgId rather than a single
        /// entry.
        /// </summary>
        [ApiFunction(DisplayName = "ClearValues", Description = "Retrieves a stored value", DescriptionDe = "Fügt einen Task in für die parallele Ausführung ein",
            ReturnDescription = "The task id", ReturnDescriptionDe = "Die Id des Tasks")]
        bool ClearValues(
            IAppContext context,
            [ArgInfo("pkgId", "the package id (current packege is used if not set)", "Die PackageId (aktuelles Package falls nicht gesetzt)", IsOptional = true)] int? pkgId);
    }
}
