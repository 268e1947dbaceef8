/*
 * Serializable record of a user's login, full name, email and password, all plain settable
 * strings.
 */
using System;
using CyroTix.Toolkit.Util;


namespace CyroTix.Server.CoreApi.Lib
{
  [Serializable]
  public sealed class DataManamgentUser
  {
    public string Login { get; set; }
    public string Fullname { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
  }

}
