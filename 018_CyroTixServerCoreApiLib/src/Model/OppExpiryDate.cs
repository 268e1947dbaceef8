/*
 * A serializable record of public fields that pairs the string Opp with an ExpiryDate.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.CoreApi.Lib.Model
{
    [Serializable, LanronoSerializable]
    public class OppExpiryDate
    {
        public string Opp;
        public DateTime ExpiryDate;
    }
}
