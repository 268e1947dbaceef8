/*
 * Implements IDefReaderApi with no logic of its own. Each method calls FakeInvoke on the injected
 * IProxy with its own name, taken from nameof, and its arguments packed in declaration order into
 * an object array. Each result is cast to the interface's return type, so the proxy must hand back
 * an object of exactly that type or null; anything else throws InvalidCastException. The void
 * methods ignore whatever the proxy returns.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Def;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.Server.Network.Lib.Callable;
using System;

namespace CyroTix.Server.CoreApi.Lib
{
  public class DefReaderApiMockUp : IDefReaderApi
  {
    /// <summary>
    /// Set once by the constructor and shared by every method.
    /// </summary>
    private readonly IProxy _proxy;

    public DefReaderApiMockUp(IProxy proxy)
    {
      _proxy = proxy;
    } 

    public List<DefDb> ReadDefDbs(string installId)
    {
      return (List<DefDb>)_proxy.FakeInvoke(nameof(ReadDefDbs),new object[] { installId});
    }

    public List<DefView> ReadDefViews(string installId, string defViewViewWorldDefViewWorldName, ViewType viewsToGet)
    {
      return (List<DefView>)_proxy.FakeInvoke(nameof(ReadDefViews), new object[] { installId, defViewViewWorldDefViewWorldName, viewsToGet });
    }

    public Ribbon ReadViewRibbon(string installId, string defViewViewWorldName)
    {
      return (Ribbon)_proxy.FakeInvoke(nameof(ReadViewRibbon), new object[] { installId, defViewViewWorldName });
    }

    public Ribbon ReadViewRibbonFiltered(string installId, string defViewViewWorldName)
    {
      return (Ribbon)_proxy.FakeInvoke(nameof(ReadViewRibbonFiltered), new object[] { installId, defViewViewWorldName });
    }

    public string ReadDefGuid(string installId, bool isDefDb)
    {
      return (string)_proxy.FakeInvoke(nameof(ReadDefGuid), new object[] { installId, isDefDb });
    }

    public void DeleteDefGuid(string installId, bool isDefDb)
    {
      _proxy.FakeInvoke(nameof(DeleteDefGuid), new object[] { installId, isDefDb });
    }

    public void DeleteDefGuids(string installId)
    {
      _proxy.FakeInvoke(nameof(DeleteDefGuids), new object[] { installId });
    }

    /// <summary>
    /// The Guid is boxed into the argument array and reaches the proxy between installId and
    /// isDefDb.
    /// </summary>
    public string WriteDefGuid(string installId, Guid guid, bool isDefDb)
    {
      return (string)_proxy.FakeInvoke(nameof(WriteDefGuid), new object[] { installId, guid, isDefDb });
    }
  }
}
