/*
 * Holds one shared instance of each comparison operator, so callers pick an operator through a
 * static field. FieldValueFilter's null check compares its operator against the Identic instance
 * by reference.
 */
using System;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints.Compare
{
  [Serializable]
  public abstract class Compare : FilterConstraint
  {
    public static readonly Compare Identic = new Identic();
    public static readonly Compare GreaterThan = new GreaterThan();
    public static readonly Compare LessThan = new LessThan();
    public static readonly Compare GreaterEqualThan = new GreaterEqualThan();
    public static readonly Compare LessEqualThan = new LessEqualThan();
    public static readonly Compare Like = new Like();
    public static readonly Compare NotIdentic = new NotIdentic();
  }
}
