/*
 * Builds a DescriptionAttribute whose description, and the separately settable
 * LocalizedDescription, are both LangHelper.T applied to the given text.
 */
using System.ComponentModel;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core
{
  public class LocalizedDescriptionAttribute : DescriptionAttribute
  {
    public string LocalizedDescription { get; set; }

    public LocalizedDescriptionAttribute(string sDescription) : base(LangHelper.T(sDescription))
    {
      LocalizedDescription = LangHelper.T(sDescription);
    }
  }
}
