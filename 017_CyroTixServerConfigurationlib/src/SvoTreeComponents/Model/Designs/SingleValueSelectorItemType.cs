/*
 * Serializable enum stating whether selector items hold integers or strings.
 */
using System;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
  [Serializable]
  public enum SingleValueSelectorItemType
  {
    Integer,

    String
  }
}
