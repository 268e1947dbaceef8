/*
 * Validates relationships between definition tables looked up through
 * DefDbWorld.CreateDefDbWorld(). Each method returns silently when the relationship holds and
 * throws ArgumentException when it does not. Callers use them as guard clauses before working with
 * a table number. IsTransParent walks an object's or catalog's child trans list. The other methods
 * check that a table number is a key of a DefDbWorld collection, or compare against the linked
 * table number of a UTrans entry.
 */
using System;
using System.Collections.Generic;
using CyroTix.DefLib.Access.Db;

namespace CyroTix.DefLib.Access
{
    /// <summary>
    ///     ! Hier dürfen KEINE Debug- und Traceaufrufe vorkommen !
    /// </summary>
    public static class DefGuard
    {
        public static void IsTransParent(string errMsg, int objCatTblNo, int transTblNo)
        {
            List<TransChild> transes = null;

            // Objects are searched first; Catalogs is consulted only when no Transes list was
            // found there, so a number present in both resolves to the object entry.
            if(DefDbWorld.CreateDefDbWorld().Objects.ContainsKey(objCatTblNo))
            {
                transes = DefDbWorld.CreateDefDbWorld().Objects[objCatTblNo].Transes;
            }

            if(transes == null && DefDbWorld.CreateDefDbWorld().Catalogs.ContainsKey(objCatTblNo))
            {
                transes = DefDbWorld.CreateDefDbWorld().Catalogs[objCatTblNo].Transes;
            }

            if(transes != null)
            {
                // A single child whose Trans table number matches is enough to pass; an empty or
                // missing list falls through to the exception.
                foreach(TransChild tc in transes)
                {
                    if(tc.Trans.TableNo == transTblNo)
                    {
                        return;
                    }
                }
            }

            // The message is built from the two table numbers.
            throw new ArgumentException("ObjCat table: " + objCatTblNo + " is not the parent of: " + transTblNo);
        }

        public static void IsOTrans(string errMsg, int otransTblNo, int utransTblNo)
        {
            // Passes only when the UTrans entry's OTrans points at exactly the given table number.
            if(DefDbWorld.CreateDefDbWorld().UTranses[utransTblNo].OTrans.TableNo != otransTblNo)
            {
                throw new ArgumentException(errMsg);
            }
        }

        public static void IsChildTrans(string errMsg, int childTransTblNo, int utransTblNo)
        {
            // Same comparison as IsOTrans, but against the UTrans entry's Child table.
            if(DefDbWorld.CreateDefDbWorld().UTranses[utransTblNo].Child.TableNo != childTransTblNo)
            {
                throw new ArgumentException(errMsg);
            }
        }

        public static void IsTrans(string errMsg, int tblNo)
        {
            if(!DefDbWorld.CreateDefDbWorld().Transes.ContainsKey(tblNo))
            {
                throw new ArgumentException(errMsg);
            }
        }

        public static void IsObjCat(string errMsg, int tblNo)
        {
            DefDbWorld dbw = DefDbWorld.CreateDefDbWorld();

            // A number passes if it is a key of either Objects or Catalogs.
            if(!dbw.Objects.ContainsKey(tblNo) && !dbw.Catalogs.ContainsKey(tblNo))
            {
                throw new ArgumentException(errMsg);
            }
        }

        public static void IsUtrans(string errMsg, int tblNo)
        {
            if(!DefDbWorld.CreateDefDbWorld().UTranses.ContainsKey(tblNo))
            {
                throw new ArgumentException(errMsg);
            }
        }
    }
}
