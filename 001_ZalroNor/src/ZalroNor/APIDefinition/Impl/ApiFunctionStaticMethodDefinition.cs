using System;
using System.Reflection;

namespace ZalroNor.APIDefinition.Impl {
  /// <summary>
  /// Definition einer statischen Methode. Der Interpreter ruft sie nicht über den Brick-Table auf,
  /// sondern löst sie über seinen Script-Resolver auf.
  /// </summary>
  [Serializable]
  public class ApiFunctionStaticMethodDefinition : ApiFunctionDefinition {

    public ApiFunctionStaticMethodDefinition(string internName, MethodInfo method)
      : base(internName, method) {
      if (!method.IsStatic) {
        throw new ArgumentException("method " + method.Name + " is not static");
      }
    }
  }
}
