/*
 * Holds password rules (a minimum length and two switches) as public fields, marked for both
 * serialization attributes.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.CoreApi.Lib.Model
{
    [Serializable][LanronoSerializable]
    public class PasswordGuideline
    {
        public int MinLength;
        public bool Complexity;
        public bool PreventLoginName;
    }
}
