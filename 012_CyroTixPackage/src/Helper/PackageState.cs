/*
 * Builds a package state's display text once, in the constructor, from the state, an optional
 * error or package-list text and a user-changes flag. AdditionalInfo always keeps the extra text
 * exactly as passed. Only ExcludesPackages, Error and Serverversion copy it into Text, and only
 * UpToDate reads userChanges. Text is an ordinary settable property, so changing State afterwards
 * does not rebuild it.
 */
using CyroTix.MultiLang;
using System;

namespace CyroTix.Package.Helper
{
    public enum PackageStateEnum
    {
        UpdateAvailable,
        UpdateRequiresPackages,
        ToInstall,
        RequiresPackages,
        ExcludesPackages,
        VersionError,
        Serverversion,
        Error,
        UpToDate,
        NotOppChecked,
        SystemPackage,
    }

    public class PackageState
    {
        public PackageState(PackageStateEnum state, string errorOrPackageText = "", bool userChanges = false)
        {
            State = state;
            AdditionalInfo = errorOrPackageText;
            switch (state)
            {
                case PackageStateEnum.SystemPackage:
                    Text = LangHelper.T("4108#Systempaket");
                    break;
                case PackageStateEnum.NotOppChecked:
                    Text = LangHelper.T("4279#Nicht freigeschaltet");
                    break;
                case PackageStateEnum.ExcludesPackages:
                    // ": " is appended even when the package-list text is empty, leaving a
                    // trailing separator.
                    Text = LangHelper.T("4280#Folgende Pakete schließen dieses Paket aus") + ": " + errorOrPackageText;
                    break;
                case PackageStateEnum.RequiresPackages:
                    Text = LangHelper.T("4285#Kann installiert werden");
                    Text += " - ";
                    Text += LangHelper.T("7302#Das Paket besitzt Abhängigkeiten");
                    break;
                case PackageStateEnum.ToInstall:
                    Text = LangHelper.T("4285#Kann installiert werden");
                    break;
                case PackageStateEnum.UpdateAvailable:
                    Text = LangHelper.T("4282#Update verfügbar");
                    break;
                case PackageStateEnum.UpdateRequiresPackages:
                    Text = LangHelper.T("4282#Update verfügbar");
                    Text += " - ";
                    Text += LangHelper.T("7302#Das Paket besitzt Abhängigkeiten");
                    break;
                case PackageStateEnum.VersionError:
                    Text = LangHelper.T("4283#Fehler bei der Versionsnummernprüfung");
                    break;
                case PackageStateEnum.Error:
                    // With empty extra text the result is just the translated error word, with no
                    // colon. With "x" it becomes the error word, then ": x".
                    Text = LangHelper.T("98#Fehler") + (!string.IsNullOrEmpty(errorOrPackageText) ? ": " + errorOrPackageText : "");
                    break;
                case PackageStateEnum.UpToDate:
                    Text = LangHelper.T("4284#Aktuell");
                    if (userChanges) Text += " - " + LangHelper.T("7553#Benutzeranpassungen vorhanden");
                    break;
                case PackageStateEnum.Serverversion:
                    // The caller's text is used unchanged, so with the default argument Text is an
                    // empty string.
                    Text = errorOrPackageText;
                    break;
                default:
                    // Every named member has its own case, so this is reached only for a value
                    // cast from an integer outside the members, such as (PackageStateEnum)42.
                    throw new ArgumentOutOfRangeException(nameof(state));
            }
        }

        public PackageStateEnum State { get; set; }
        public string Text { get; set; }
        public string AdditionalInfo { get; set; }
    }
}
