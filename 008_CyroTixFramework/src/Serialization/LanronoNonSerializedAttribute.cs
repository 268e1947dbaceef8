using System;

namespace CyroTix.Framework.Serialization {

/// <summary>
/// Use this attribute if you don't want to serialize method or field
/// </summary>
public class LanronoNonSerializedAttribute : Attribute
{}
}
