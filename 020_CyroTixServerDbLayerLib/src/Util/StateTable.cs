/*
 * Builds an in-memory reader for a new record of the given table number and picks its shape from
 * the table definition: a utrans reader, a trans reader, or an objcat reader for anything else.
 * First it resolves the mandator and checks that a foreign, non-zero mandator exists through
 * IRecordApi. The utrans branch looks up the parent trans record, and optionally the inner trans,
 * through StateTableAccess, then registers the new utrans with the change range. The trans branch
 * can swap the parent's two sides for a mirroring trans, fills system columns and looks up an
 * existing record. Objcat readers get only the base system columns.
 */
using System;
using System.Collections.Generic;
using CyroTix.DefLib.Access.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Lib.Util
{
    public class StateTable
    {
        public static StateTableReader Create(
            int defDbTable
        ,   Guid? recGuid
        ,   ParentDefinition parentIfAny
        ,   string pcName, string pcUsername, string userName
        ,   RestrictionSet restrictionOptions
        ,   IApiSession session
        ,   ChangeRangeAdapter cr
        ,   StateTableObjCatReader ifUTransObjCatParent
        ,   int uTransInnerTransDefDbObjCatTableNo = 0
        ,   Guid? utransUniqueId = null
        ,   StateTableTransReader ifUtransPredecessorTrans = null
        ,   Guid? ifUtransChildTransGuid = null
        ,   int? clientId = null)
        {
            // A utrans reader uses utransUniqueId instead, so this guid is used only by the trans
            // and objcat branches.
            var dataRecordGuid = recGuid ?? Guid.NewGuid();
            var defDb = DefUtils.DefDb(defDbTable);

            // The mandator starts as the thread token's mandator, is replaced by clientId when
            // given, and becomes 0 for global objcat tables.
            var mandantid = SecurityToken.FromThread().MandantId;
            if (clientId != null)
            {
                mandantid = clientId.Value;
            }

            var dbObjCatDefDb = defDb as DefDbObjCat;
            if (dbObjCatDefDb != null && dbObjCatDefDb.IsGlobal)
                mandantid = 0;

            // The lookup runs only for a non-zero mandator other than the caller's; its arguments
            // are passed as they stand.
            if (mandantid != 0 && mandantid != SecurityToken.FromThread().MandantId)
            {
                var recordApi = CallableFactory.Call<IRecordApi>();

                var check = recordApi.GetFirstObjCatByFIdValue(
                        65
                    ,   549
                    ,   mandantid
                    ,   null
                    ,   session
                    ,   CallSource.Server
                );
                
                // If the mandator is not found, creation stops with ArgumentException before any
                // reader is built.
                if (check == null)
                    throw new ArgumentException("the mandator: " + mandantid + " could not be found");
            }

            var defDbUtrans = defDb as DefDbUTrans;
            if (defDbUtrans != null) // is utrans
            {
                var parenUtrans = parentIfAny as UTransParentDefinition;
                // Any parent that is not a UTransParentDefinition, not only null, throws
                // ArgumentNullException.
                if (parenUtrans == null) throw new ArgumentNullException("parentIfAny");
                var innerTransDefDb = defDbUtrans.Child;

                var tr = StateTableAccess.FindTransRecord(
                    cr, session
                ,   parenUtrans.ParentObjCatDefDbTableNo
                ,   parentIfAny.DefDbTableNo
                ,   parenUtrans.UniqueId
                ,   restrictionOptions
                );

                IRecord innerConnection = null;
                // The inner trans is looked up only when a child guid is given;
                // ifUTransObjCatParent must be non-null here because both constructor arms read
                // its Key.
                if (ifUtransChildTransGuid != null)
                {
                    innerConnection = StateTableAccess.FindTransRecord(
                        cr, session
                    ,   ifUTransObjCatParent.Key.DefDbTableNo
                    ,   innerTransDefDb.TableNo
                    ,   ifUtransChildTransGuid.Value
                    ,   restrictionOptions
                    );
                }

                // The two arms differ in the child guid and the inner mandator. A found inner
                // record supplies its own mandator. If the child guid was given but not found, or
                // not given, the first arm uses that guid, or a new one, and the objcat parent's
                // mandator.
                StateTableUTransReader newUtrans = innerConnection == null ?
                        new StateTableUTransReader(
                            defDbUtrans.TableNo
                        ,   utransUniqueId ?? Guid.NewGuid()
                        ,   innerTransDefDb.TableNo
                        ,   ifUtransChildTransGuid ?? Guid.NewGuid()
                        ,   ifUTransObjCatParent.Key.DefDbTableNo
                        ,   ifUTransObjCatParent.Key.UniqueId
                        ,   ifUTransObjCatParent.GetMandantId(cr, session)
                        ,   0
                        ,   tr.Key.DefDbTableNo
                        ,   tr.Key.UniqueId
                        ,   parenUtrans.ParentObjCatDefDbTableNo
                        ,   parenUtrans.ParentObjCatUniqueId
                        ,   parenUtrans.TransMandatorId
                        ,   DateTime.Now
                        ,   DateTime.Now
                        ,   null
                        ,   restrictionOptions
                        ) :
                        new StateTableUTransReader(
                            defDbUtrans.TableNo
                        ,   utransUniqueId ?? Guid.NewGuid()
                        ,   innerTransDefDb.TableNo
                        ,   ifUtransChildTransGuid.Value
                        ,   ifUTransObjCatParent.Key.DefDbTableNo
                        ,   ifUTransObjCatParent.Key.UniqueId
                        ,   innerConnection.GetMandantId(cr, session)
                        ,   0
                        ,   tr.Key.DefDbTableNo
                        ,   tr.Key.UniqueId
                        ,   parenUtrans.ParentObjCatDefDbTableNo
                        ,   parenUtrans.ParentObjCatUniqueId
                        ,   parenUtrans.TransMandatorId
                        ,   DateTime.Now
                        ,   DateTime.Now
                        ,   null
                        ,   restrictionOptions
                        );

                // The mandator resolved above is checked but not stored in this branch; the new
                // utrans is added to the change range under tr before it is returned.
                cr.AddUTransParent(tr, newUtrans, session, restrictionOptions);
                return newUtrans;
            }

            if (defDb is DefDbTrans)
            {
                var defDbTrans = (DefDbTrans) defDb;

                // we are creating a virtual mirroring trans
                var dstParent = parentIfAny as DoubledSidedTransParentDefinition;
                // Mirroring applies only with a double-sided parent; defDb then becomes the
                // unmirrored trans, so the record key and the existence lookup use that table.
                if (dstParent != null && ((DefDbTrans) defDb).IsMirroringTrans)
                {
                    defDb = defDbTrans.UnmirroredTrans;
                    // The swap changes the caller's parent object in place. For example,
                    // DefDbTableNo 10 and XDefDbTableNo 20 with unmirrored parent table 20 become
                    // 20 and 10.
                    if (defDbTrans.UnmirroredParent != null &&
                        dstParent.DefDbTableNo != defDbTrans.UnmirroredParent.TableNo)
                    {
                        // switch target & src

                        var defDbTableNo = dstParent.XDefDbTableNo;
                        var objId = dstParent.XObjectId;
                        var mandId = dstParent.XMandantId;
                        var uniqweId = dstParent.XUniqueId;

                        dstParent.XDefDbTableNo = dstParent.DefDbTableNo;
                        dstParent.XObjectId = dstParent.ObjCatId;
                        dstParent.XMandantId = dstParent.MandantId;
                        dstParent.XUniqueId = dstParent.UniqueId;

                        dstParent.DefDbTableNo = defDbTableNo;
                        dstParent.ObjCatId = objId;
                        dstParent.MandantId = mandId;
                        dstParent.UniqueId = uniqweId;
                    }
                }

                // When the parent is double-sided, this is the same object, so it sees any swap
                // done above.
                var parentTable = parentIfAny as TransParentDefinition;
                if (parentTable == null)
                    throw new ArgumentNullException("parentIfAny");

                // The cast throws InvalidCastException if the parent table is not an objcat
                // definition.
                var objCatParent = (DefDbObjCat) CyroTix.Server.DbLayer.Api.Lib.Util.DefUtils.DefDb(parentTable.DefDbTableNo);
                var mandator = parentTable.MandantId;

                // A trans takes its mandator from the parent definition, not from the value
                // resolved at the top; a global parent table forces 0.
                if (objCatParent.IsGlobal)
                    mandator = 0;

                var args = new Dictionary<int, object>
                {
                    {
                        (int) FKenns.UniqueId
                    ,   dataRecordGuid
                    },
                    {
                        (int) FKenns.ParentId
                    ,   parentTable.ObjCatId
                    },
                    {
                        (int) FKenns.ParentUniqueId
                    ,   parentTable.UniqueId
                    },
                    {
                        (int) FKenns.ParentTableNo
                    ,   parentTable.DefDbTableNo
                    },
                    
                    {
                        (int) FKenns.UserName
                    ,   userName
                    },
                    {
                        (int) FKenns.CrTimeStamp
                    ,   DateTime.Now
                    },
                    {
                        (int) FKenns.TimeStamp
                    ,   DateTime.Now
                    },
                    {
                        (int) FKenns.MandatorId
                    ,   mandator
                    },
                    {
                        // a new trans occurs in no utrans yet (its count column UC, not null)
                        (int) FKenns.AsUTransCount
                    ,   0
                    }
                    // TransTableFirstObj (set to 0) has no system column among the trans fields
                    // (M/XM, PARID/XPARID, PARTBL/XPARTBL, PARG/XPARG): left out.
                };

                // The X columns are filled only for double-sided parents, with values taken after
                // any swap.
                if (dstParent != null)
                {
                    args[(int) FKenns.XmandatorId] = dstParent.XMandantId;
                    args[(int) FKenns.XparentId] = dstParent.XObjectId;
                    args[(int) FKenns.XparentTableNo] = dstParent.XDefDbTableNo;
                    args[(int) FKenns.XparentUniqueId] = dstParent.XUniqueId;
                }

                StateTableReader exists = null;
                // The existence lookup runs only with a caller-supplied guid and uses defDb, which
                // may already be the unmirrored table.
                if (recGuid != null)
                {
                    exists = CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(
                            defDb.TableNo
                        ,   recGuid.Value
                        ,   null
                        ,   null
                    );
                }

                var creating = exists == null;

                var trans = new StateTableTransReader(
                        new StateTableKey(
                            defDb
                        ,   objCatParent
                        ,   dataRecordGuid
                        )
                        , args
                );

                // Only an existing record is registered as a modification in the session.
                if (!creating)
                    session.AddModification(cr, trans);

                // The requested trans table is compared with the built key's table; when they
                // differ, a mirroring trans returns its other side through the session, otherwise
                // MainSide is returned.
                if (defDbTrans.TableNo == trans.Key.DefDb().TableNo)
                    return trans;

                return defDbTrans.IsMirroringTrans ? trans.GetOtherSide(session) : trans.MainSide;
            }

            // Any definition that is neither utrans nor trans ends here, with the mandator
            // resolved at the top and no parent in its key.
            var eargs = new Dictionary<int, object>
            {
                {
                    (int) FKenns.UniqueId
                    ,   dataRecordGuid
                },
                {
                    (int) FKenns.UserName
                    ,   userName
                },
                {
                    (int) FKenns.CrTimeStamp
                    ,   DateTime.Now
                },
                {
                    (int) FKenns.TimeStamp
                    ,   DateTime.Now
                },
                {
                    (int) FKenns.MandatorId
                    ,   mandantid
                }
            };

            return new StateTableObjCatReader(new StateTableKey(defDb, null, dataRecordGuid), eargs);
        }
        
    }
}
