/*
 * Builds per-user views of the table definitions held by a DefDbWorld: catalogs, objects, transes
 * and utranses, each a dictionary keyed by table number. The four base lookups store their result
 * in a dictionary on the world object, keyed by user (null becomes an empty string), and lock that
 * dictionary while they read or add to it. Filtering uses the View right from
 * RightsSettings.GetRightSettings(). The userid only picks the cache slot and decides whether
 * filtering runs. The merging methods combine these cached results into fresh dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Vfm.Common;
using CyroTix.Toolkit.Session;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Toolkit.License;

namespace CyroTix.Server.Configuration.Lib.Util
{
  public static class DefDbRightsExtensions
  {
    public static Dictionary<int, DefDbObjCat> AvailableCatalogs(this DefDbWorld defDbWorld, string userid = null)
    {
      // Null and empty userid share the cache slot "", and both take the unfiltered branch below.
      var user = userid ?? string.Empty;

      lock (defDbWorld.AvailableCatalogs)
      {
        if (defDbWorld.AvailableCatalogs.TryGetValue(user, out var avlb))
        {
          return avlb;
        }

        var col = defDbWorld.Catalogs;

        if (string.IsNullOrEmpty(userid))
        {
          // ToDictionary gives a new dictionary, so the Remove below never touches
          // defDbWorld.Catalogs.
          avlb = col.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
        else
        {
          avlb = col.Where(kvp => RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        // Without the license ability, the entry with key 65 is dropped from this user's cached
        // view.
        if (!LicenseGuard.ClientAbility(defDbWorld.InstallId))
        {
          avlb.Remove(65);
        }

        // Dictionary.Add throws on an existing key, but the TryGetValue above under the same lock
        // rules that out.
        defDbWorld.AvailableCatalogs.Add(user, avlb);

        return avlb;
      }
    }

    public static Dictionary<int, DefDb> AvailableObjCats(this DefDbWorld defDbWorld, string userid = null)
    {
      // Both calls may return cached dictionaries. They are only read here, never changed.
      var aCat = defDbWorld.AvailableCatalogs(userid);
      var aObj = defDbWorld.AvailableObjects(userid);

      var sumAvailable = aCat.ToDictionary<KeyValuePair<int, DefDbObjCat>, int, DefDb>(newItem => newItem.Key, newItem => newItem.Value);

      foreach (var item in aObj)
      {
        // Add throws ArgumentException if a table number exists both as a catalog and as an
        // object.
        sumAvailable.Add(item.Key, item.Value);
      }

      return sumAvailable;
    }

    /// <summary>
    /// Default dictionary of objects database with tablenos and the corresponding object
    /// </summary>
    /// <param name="userid">Username for permission checking; if none, no permission check is done.</param>
    /// <returns></returns>
    public static Dictionary<int, DefDbObject> AvailableObjects(this DefDbWorld defDbWorld, string userid = null)
    {
      var user = userid ?? string.Empty;

      // Handle locking with Dictionary
      lock (defDbWorld.AvailableObjects)
      {
        // get the cached dictionary
        if (defDbWorld.AvailableObjects.TryGetValue(user, out var avl))
        {
          return avl;
        }

        var col = defDbWorld.Objects;

        if (string.IsNullOrEmpty(userid))
        {
          // Unfiltered, the cached entry is the same Dictionary instance as defDbWorld.Objects.
          // Changing the returned dictionary therefore changes Objects itself.
          avl = col;
        }
        else
        {
          avl = col
            .Where(kvp => RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, kvp.Key))
            .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        defDbWorld.AvailableObjects.Add(user, avl);

        return avl;
      }
    }

    public static Dictionary<int, DefDbTrans> AvailableTranses(this DefDbWorld defDbWorld, int objCatDefNo, string userid = null)
    {
      // Cached per catalog number and user. An objCatDefNo of 0 means the transes of every
      // catalog.
      var key = new Tuple<int, string>(objCatDefNo, userid ?? string.Empty);

      lock (defDbWorld.AvailableTranses)
      {
        if (defDbWorld.AvailableTranses.TryGetValue(key, out var avlb))
        {
          return avlb;
        }

        // Unlike the catalog and object lookups, filtering runs for any non-null userid, including
        // an empty string.
        if (userid != null)
        {
          if (objCatDefNo != 0)
          {
            // catalog's specificly
            if (defDbWorld.Tables.TryGetValue(objCatDefNo, out var objcat))
            {
              // If the table exists but is not a DefDbObjCat, the list is null and falls back to
              // empty, so an empty dictionary is cached.
              var tranList = (objcat as DefDbObjCat)?.Transes.Select(transchild => transchild.Trans).ToList();

              if (tranList == null)
              {
                tranList = new List<DefDbTrans>();
              }

              var rights = RightsSettings.GetRightSettings();

              avlb = tranList
                .Where(defDbTrans => rights.CheckTableRight(TableRights.View, defDbTrans.TableNo))
                .ToDictionary(d => d.TableNo, d => d);

              defDbWorld.AvailableTranses.Add(key, avlb);
            }
          }
          else
          {
            // Distinct drops repeated references (default equality) from Transes.Values. Without
            // it, ToDictionary would throw on a duplicate TableNo.
            avlb = defDbWorld.Transes.Values
              .Distinct()
              .Where(value => RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, value.TableNo))
              .ToDictionary(d => d.TableNo, d => d);

            defDbWorld.AvailableTranses.Add(key, avlb);
          }
        }
        else
        {
          // not catalog's specifically without security
          if (objCatDefNo != 0)
          {
            // If objCatDefNo is not in Tables, nothing is cached, avlb stays null and the final
            // line returns a new empty dictionary. The lookup is then repeated on every call.
            if (defDbWorld.Tables.TryGetValue(objCatDefNo, out var objcat))
            {
              avlb = (objcat as DefDbObjCat)?.Transes.Select(transchild => transchild.Trans).ToDictionary(d => d.TableNo, d => d) ??
                     new Dictionary<int, DefDbTrans>();

              defDbWorld.AvailableTranses.Add(key, avlb);
            }
          }
          else
          {
            avlb = defDbWorld.Transes.Values
              .Distinct()
              .ToDictionary(d => d.TableNo, d => d);

            defDbWorld.AvailableTranses.Add(key, avlb);
          }
        }

        // avlb is null only when the catalog number was not found in Tables.
        return avlb ?? new Dictionary<int, DefDbTrans>();
      }
    }

    /// <summary>
    /// Pay attention: This method creates the sum of objects and catalogs
    /// please use the method with tabletype parameter for better performance
    /// </summary>
    /// <param name="defDbWorld"></param>
    /// <param name="userid"></param>
    /// <returns></returns>
    public static Dictionary<int, DefDb> AvailableTables(this DefDbWorld defDbWorld, string userid = null)
    {
      // Add throws if a table number appears in more than one of the four sources, since the keys
      // are not merged.
      var sumAvailable = new Dictionary<int, DefDb>();

      foreach (var item in defDbWorld.AvailableObjects(userid))
      {
        sumAvailable.Add(item.Key, item.Value);
      }

      foreach (var item in defDbWorld.AvailableCatalogs(userid))
      {
        sumAvailable.Add(item.Key, item.Value);
      }

      // Passing 0 requests transes and utranses across all catalogs.
      foreach (var item in defDbWorld.AvailableTranses(0, userid))
      {
        sumAvailable.Add(item.Key, item.Value);
      }

      foreach (var item in defDbWorld.AvailableUTranses(0, userid))
      {
        sumAvailable.Add(item.Key, item.Value);
      }

      return sumAvailable;
    }

    /// <inheritdoc cref="AvailableTables(CyroTix.DefLib.Access.Db.DefDbWorld,string)"/>
    public static Dictionary<int, DefDb> AvailableTables(this DefDbWorld defDbWorld, DefTypes type, string userid = null)
    {
      var sumAvailable = new Dictionary<int, DefDb>();

      // Each flag is tested on its own. For example, Object|Trans fills only objects and transes,
      // and a value with none of the four flags returns an empty dictionary.
      if ((type & DefTypes.Object) == DefTypes.Object)
      {
        foreach (var item in defDbWorld.AvailableObjects(userid))
        {
          sumAvailable.Add(item.Key, item.Value);
        }
      }

      if ((type & DefTypes.Catalog) == DefTypes.Catalog)
      {
        foreach (var item in defDbWorld.AvailableCatalogs(userid))
        {
          sumAvailable.Add(item.Key, item.Value);
        }
      }

      if ((type & DefTypes.Trans) == DefTypes.Trans)
      {
        foreach (var item in defDbWorld.AvailableTranses(0, userid))
        {
          sumAvailable.Add(item.Key, item.Value);
        }
      }

      if ((type & DefTypes.UTrans) == DefTypes.UTrans)
      {
        foreach (var item in defDbWorld.AvailableUTranses(0, userid))
        {
          sumAvailable.Add(item.Key, item.Value);
        }
      }

      return sumAvailable;
    }

    public static Dictionary<int, DefDbUTrans> AvailableUTranses(this DefDbWorld defDbWorld, int objCatDefNo, string userid = null)
    {
      var key = new Tuple<int, string>(objCatDefNo, userid ?? string.Empty);

      // This lock is held while AvailableTranses takes its own lock. The order is always utranses
      // first, then transes.
      lock (defDbWorld.AvailableUTranses)
      {
        if (defDbWorld.AvailableUTranses.TryGetValue(key, out var avlb))
        {
          return avlb;
        }

        // Same catalog number and userid as this call, so the transes come from the matching cache
        // slot.
        var transes = defDbWorld.AvailableTranses(objCatDefNo, userid);

        if (userid != null)
        {
          // The rights check runs again on transes that AvailableTranses already filtered for a
          // non-null userid.
          var listOfUserTranses = transes.Where(defDbTrans => RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, defDbTrans.Key));

          // A utrans is kept only when its OTrans exists and that OTrans's table number is among
          // the allowed transes. For example, a utrans whose OTrans has TableNo 12 survives only
          // if key 12 is in transes.
          avlb = defDbWorld.UTranses.Values
            .Where(uTrans => listOfUserTranses.Any(t => uTrans.OTrans != null && t.Key == uTrans.OTrans.TableNo))
              .ToDictionary(d => d.TableNo, d => d);
        }
        else
        {
          avlb = defDbWorld.UTranses.Values
            .Where(uTrans => transes.Any(t => uTrans.OTrans != null && t.Key == uTrans.OTrans.TableNo))
            .ToDictionary(d => d.TableNo, d => d);
        }

        defDbWorld.AvailableUTranses.Add(key, avlb);

        return avlb;
      }
    }

    /// <summary>
    /// Not cached. The result is built from scratch on each call, on top of the cached transes.
    /// </summary>
    public static Dictionary<int, DefDbUTrans> AvailableUTransesForTrans(this DefDbWorld defDbWorld, int objCatDefNo, int transDefNo, string userid = null)
    {
      var transes = defDbWorld.AvailableTranses(objCatDefNo, userid);

      if (userid != null)
      {
        // ToList evaluates the rights check once, before the utranses are scanned.
        var listOfUserTranses = transes.Where(defDbTrans => RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, defDbTrans.Key)).ToList();

        return defDbWorld.UTranses.Values
          .Where(uTrans => listOfUserTranses.Any(t => uTrans.OTrans != null && t.Key == uTrans.OTrans.TableNo))
          .Where(utrans => utrans.OTrans.TableNo == transDefNo)
          .ToDictionary(d => d.TableNo, d => d);
      }

      return defDbWorld.UTranses.Values
        .Where(uTrans => transes.Any(t => uTrans.OTrans != null && t.Key == uTrans.OTrans.TableNo))
        .Where(utrans => utrans.OTrans.TableNo == transDefNo)
        .ToDictionary(d => d.TableNo, d => d);
    }

    /// <summary>
    /// get fields of a given table
    /// </summary>
    /// <param name="tblno"></param>
    /// <returns></returns>
    public static List<Field> AvailableFields(this DefDbWorld defDbWorld, int tblno, string userid = null)
    {
      // All four kinds are merged on every call. If tblno is missing, FirstOrDefault returns a
      // default pair whose Value is null, and the method returns null.
      var tbl = defDbWorld.AvailableTables(userid).FirstOrDefault(t => t.Key == tblno).Value;

      return tbl?.AvailableFields(userid);
    }
  }
}
