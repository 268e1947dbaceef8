using System;

namespace CyroTix.Framework.IoC {

/// <summary>
/// Use this attribute if you want to setup IoC method under specific instance
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class MethodInjectionAttribute : Attribute {

}

}
