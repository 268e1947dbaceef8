/*
 * Handles exception types whose namespace starts with System and whose name ends in Exception. It
 * sends only Message and InnerException. On read, it runs the type's (string, Exception)
 * constructor on the existing instance; if there is no such constructor, Fill leaves the instance
 * untouched.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using CyroTix.Framework.Util;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable
{
  public class ExceptionSerializable : IFixedSerializable
  {
    public void Fill(SerializationInfo info, object target)
    {
      Exception inner = (Exception)info.GetValue("InnerException", typeof(Exception));
      string message = info.GetString("Message");
      ConstructorInfo ctor = TypeUtil.GetConstructor(info.ObjectType, new[] {typeof(string), typeof(Exception)});
      if (ctor != null)
        ctor.Invoke(target, new object[] {message, inner});
    }

    public void GetObjectData(SerializationInfo info, object target)
    {
      Exception ex = (Exception)target;
      info.AddValue("Message", ex.Message);
      info.AddValue("InnerException", ex.InnerException);
    }

    public bool IsSerializable(object o, Type targetType)
    {
      // For example, System.IO.IOException matches; the test is purely on these name strings.
      if (targetType.Namespace.StartsWith("System") && targetType.Name.EndsWith("Exception"))
        return true;

      return false;
    }
  }
}
