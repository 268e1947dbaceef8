/*
 * Signals that one table definition cannot be attached to another, building a German message from
 * the child's and parent's string forms.
 */
using System;
using CyroTix.DefLib.Access.Db;

#pragma warning disable CS1591
namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import {
  public class ConstraintComplianceException : Exception{
    public ConstraintComplianceException(DefDb parent, DefDb child) 
      : base("Tabelle " + child + " kann nicht an " + parent + " angehängt werden"){
    }
  }
}
#pragma warning restore CS1591
