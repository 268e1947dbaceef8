/*
 * Pairs a script folder with a list of scripts as one serializable value. The constructor stores
 * the caller's list itself, so later changes to that list show through Scripts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using CyroTix.Framework;
using CyroTix.Framework.Serialization;
using CyroTix.Multilang;

namespace CyroTix.Process.Lib.Packages
{
    [Serializable]
    [LanronoSerializable]
    public class ScriptFolderWithScripts
    {
        public ScriptFolderWithScripts()
        {

        }

        public ScriptFolderWithScripts(ScriptFolder folder, List<Script> scripts)
        {
            Scripts = scripts;
            Folder = folder;
        }

        public ScriptFolder Folder { get; private set; }
        public List<Script> Scripts { get; private set; }
    }
}
