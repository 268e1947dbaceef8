/*
 * Each call opens a new SQLite connection to a fixed database file in the personal folder, storing
 * DateTime values as ticks.
 */
using System;
using System.IO;
using CyroTix.Mobile.Interface.Service;
using SQLite;

namespace cyrotix.mobile.Droid.Service
{
  public class SQLiteService : ISQLite
  {
    public SQLiteConnection GetConnection()
    {
      var dbName = "lanrono.db3";
      return new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName), storeDateTimeAsTicks: true);
    }
  }
}
