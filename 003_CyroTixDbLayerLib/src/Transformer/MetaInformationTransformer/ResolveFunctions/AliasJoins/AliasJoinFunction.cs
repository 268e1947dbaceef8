/*
 * Turns a join function whose arguments alternate table number and table alias into a chain of
 * join infos, each joining one listed table to the next, and writes the caller's aliases onto
 * them. Eval checks the argument count before handing over to the base join logic. For each pair,
 * GenerateJoinInfo lets the base overload build the join for the two table numbers, then reads
 * LeftDefTable and RightDefTable to choose where the aliases go: through a type catalog alias,
 * onto the outer ends of a trans link, or onto the single JoinInfo. The overrides for each pairing
 * of table kinds fill in table names and key columns.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.Joins;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;

#endregion

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoins {
    /// <summary>
    /// Shared base of the inner, left and right alias join functions and of the master variant.
    /// </summary>
    public class AliasJoinFunction : JoinFunction {

        #region Constructors and Destructor

        public AliasJoinFunction ( string name ) : base ( name ) { }

        #endregion

        #region Functions

        protected override void GenerateJoinInfos ( SqlFunction lhSqlFunction ) {
            // Reset Joins
            this.ListOfJoinInfos = new List<IJoinInfo> ();

            // Generate Joins
            for ( int i = 0; i <= lhSqlFunction.ArgumentsCount - 4; i = i + 2 ) {
                // Consecutive pairs are chained. With six arguments, i = 0 joins the table at
                // argument 0 to the one at argument 2, and i = 2 joins argument 2 to argument 4.
                // Four arguments give exactly one join. Int32.Parse throws on a table number that
                // is not numeric.
                GenerateJoinInfo ( Int32.Parse ( lhSqlFunction[( i )] ),
                                   lhSqlFunction[( i + 1 )],
                                   Int32.Parse ( lhSqlFunction[( i + 2 )] ),
                                   lhSqlFunction[( i + 3 )],
                                   i );
            }
        }

        /// <summary>
        /// The parameter i is the argument index of the left pair, not a join index.
        /// </summary>
        protected void GenerateJoinInfo ( int leftDefTblNr , string leftDefTblAlias , 
                                          int rightDefTblNr , string rightDefTblAlias , int i ) {
            // Everything below reads LeftDefTable, RightDefTable and ListOfJoinInfos after this
            // call to decide the alias placement for this pair.
            GenerateJoinInfo ( leftDefTblNr , rightDefTblNr , false );

            // Stays null unless one side is a DefDbObject with a TransChild link to the trans
            // table on the other side. Only a non-null TypeCatalog mode opens the type catalog
            // branches below.
            TransFromTypeCatalogMode? transFromTypeCatalogMode = null;

            // T_DB_* JOIN T_DB_TRANS
            if ( ( this.LeftDefTable is DefDbObject ) && ( this.RightDefTable is DefDbTrans ) ) {
                // T_DB_* besitzt eine Verknüpfung mit der Transaktion
                TransChild transChild = 
                    ( ( DefDbObject ) this.LeftDefTable )
                    .Transes
                    .FirstOrDefault ( tc => tc.Trans.TableNo == this.RightDefTable.TableNo );

                // Without a matching link the mode stays null, and the pair falls through to the
                // later branches.
                if ( transChild != null ) {
                    transFromTypeCatalogMode = transChild.TransFromTypeCatalog;
                }
            }

            // T_DB_TRANS JOIN T_DB_*
            if ( ( this.RightDefTable is DefDbObject ) && ( this.LeftDefTable is DefDbTrans ) ) {
                // T_DB_* besitzt eine Verknüpfung mit der Transaktion
                TransChild transChild = 
                    ( ( DefDbObject ) this.RightDefTable )
                    .Transes
                    .FirstOrDefault ( tc => tc.Trans.TableNo == this.LeftDefTable.TableNo );

                if ( transChild != null ) {
                    transFromTypeCatalogMode = transChild.TransFromTypeCatalog;
                }
            }

            // T_DB_* JOIN T_DB_USER_TRANS ON G = CPARG OR INVGUID
            if ( ( this.LeftDefTable is DefDbObject ) && ( transFromTypeCatalogMode
                     == TransFromTypeCatalogMode.TypeCatalog ) ) {

                // The join runs through the object's type catalog table, aliased as "a" plus its
                // table number (TypeCat.TableNo 17 gives "a17"). Entry 0 pairs that alias with the
                // left alias, and entry 1 pairs it with the right alias.
                this.ListOfJoinInfos[( 0 )].LeftTableAlias =
                    "a" + ( ( DefDbObject ) this.LeftDefTable ).TypeCat.TableNo;
                this.ListOfJoinInfos[( 0 )].RightTableAlias = leftDefTblAlias;
                this.ListOfJoinInfos[( 1 )].LeftTableAlias =
                    "a" + ( ( DefDbObject ) this.LeftDefTable ).TypeCat.TableNo;
                this.ListOfJoinInfos[( 1 )].RightTableAlias = rightDefTblAlias;
                // Returning here keeps the default assignment to JoinInfo at the end from running.
                return;
            }

            // T_DB_USER_TRANS JOIN T_DB_* ON CPARG OR INVGUID = G
            if ( ( this.RightDefTable is DefDbObject ) && ( transFromTypeCatalogMode
                     == TransFromTypeCatalogMode.TypeCatalog ) ) {

                // Same routing with the object on the right: the catalog alias comes from the
                // right table, entry 0 still gets the left alias and entry 1 the right alias.
                this.ListOfJoinInfos[( 0 )].LeftTableAlias =
                    "a" + ( ( DefDbObject ) this.RightDefTable ).TypeCat.TableNo;
                this.ListOfJoinInfos[( 0 )].RightTableAlias = leftDefTblAlias;
                this.ListOfJoinInfos[( 1 )].LeftTableAlias =
                    "a" + ( ( DefDbObject ) this.RightDefTable ).TypeCat.TableNo;
                this.ListOfJoinInfos[( 1 )].RightTableAlias = rightDefTblAlias;
                return;
            }

            // T_TRANS JOIN T_TRANS
            if ( ( ( this.LeftDefTable is DefDbTrans ) & ( this.RightDefTable is DefDbTrans ) ) ) {
                // Addresses the last two join infos, which this call produced through the link
                // table.
                this.ListOfJoinInfos[( this.ListOfJoinInfos.Count - 2 )].LeftTableAlias = leftDefTblAlias;
                // Only the outer ends get the caller's aliases: the left alias goes on the entry
                // before last and the right alias on the last entry. The sides that meet the link
                // table are not changed here.
                this.ListOfJoinInfos[( this.ListOfJoinInfos.Count - 1 )].RightTableAlias = rightDefTblAlias;
                return;
            }

            // Default case, a single direct join: both aliases go onto JoinInfo.
            this.JoinInfo.LeftTableAlias = leftDefTblAlias;
            this.JoinInfo.RightTableAlias = rightDefTblAlias;
        }

        public override Node Eval ( SqlFunction lhSqlFunction ) {
            // A usable count is even and at least four, since arguments come in number/alias pairs
            // for at least two tables. An odd count of five or more is first passed to
            // SetHiraFromArguments. ArgumentsCount is read again afterwards, so only an even count
            // of four or more reaches base.Eval, and every other count raises
            // FunctionArgumentException.
            if ( ( lhSqlFunction.ArgumentsCount >= 5 ) && ( ( lhSqlFunction.ArgumentsCount % 2 ) == 1 ) ) {
                SetHiraFromArguments ( lhSqlFunction );
            }

            if ( ( lhSqlFunction.ArgumentsCount >= 4 ) && ( ( lhSqlFunction.ArgumentsCount % 2 ) == 0 ) ) {
                return base.Eval ( lhSqlFunction );
            }

            throw new FunctionArgumentException ( this.Name );
        }

        #region Region Obj

        // Obj JOIN Obj
        protected override bool Obj_Obj ( IJoinInfo joinInfo ) {
            // Delegates to the overload that also takes both aliases, passing the ones already
            // stored on the join info.
            return Obj_Obj ( joinInfo , joinInfo.LeftTableAlias , joinInfo.RightTableAlias );
        }

        // Obj JOIN UTr
        protected override bool Obj_UTr ( IJoinInfo joinInfo ) {
            // Handles only an object on the left with a user trans on the right; any other pairing
            // returns false. The user trans must belong to this object, meaning its Parent has the
            // same table number; otherwise NotJoinableException is thrown.
            if ( ( this.LeftDefTable is DefDbObject & this.RightDefTable is DefDbUTrans ) ) {
                var leftDefTable = ( DefDbObject ) this.LeftDefTable;
                var rightDefTable = ( DefDbUTrans ) this.RightDefTable;

                // Join T_DB_{Tabellennr}
                // Join T_DB_USER_TRANS ON G = CPARG
                if ( leftDefTable.TableNo == rightDefTable.Parent.TableNo ) {
                    if ( string.IsNullOrEmpty ( leftDefTable.DbTable ) ) {
                        throw new ArgumentException ( "Tablename of left jointable must be set" );
                    }
                    if ( string.IsNullOrEmpty ( rightDefTable.DbTable ) ) {
                        throw new ArgumentException ( "Tablename of right jointable must be set" );
                    }

                    joinInfo.LeftTableName = leftDefTable.DbTable;
                    joinInfo.RightTableName = rightDefTable.DbTable;
                    // Slot 0 is overwritten rather than appended, so each field list must already
                    // hold a first entry. The object's G is matched to the user trans's CPARG.
                    joinInfo.LeftTableJoinFields[0] = "G";
                    joinInfo.RightTableJoinFields[0] = "CPARG";
                    return true;
                } else {
                    throw new NotJoinableException ( leftDefTable.TableNo , rightDefTable.TableNo );
                }
            }

            return false;
        }

        #endregion

        #region Region UTr

        // UTr JOIN Obj
        protected override bool Utr_Obj ( IJoinInfo joinInfo ) {
            // Mirror of Obj_UTr with the user trans on the left. It joins on CPARG = G when the
            // user trans's Parent is the right object table and throws NotJoinableException
            // otherwise; other pairings return false.
            if ( ( this.LeftDefTable is DefDbUTrans & this.RightDefTable is DefDbObject ) ) {
                var leftDefTable = ( DefDbUTrans ) this.LeftDefTable;
                var rightDefTable = ( DefDbObject ) this.RightDefTable;
                
                // Join T_DB_USER_TRANS JOIN T_DB_{Tabellennr} ON CPARG = G
                if ( leftDefTable.Parent.TableNo == rightDefTable.TableNo ) {
                    if ( string.IsNullOrEmpty ( leftDefTable.DbTable ) ) {
                        throw new ArgumentException ( "Tablename of left jointable must be set" );
                    }
                    if ( string.IsNullOrEmpty ( rightDefTable.DbTable ) ) {
                        throw new ArgumentException ( "Tablename of right jointable must be set" );
                    }

                    joinInfo.LeftTableName = leftDefTable.DbTable;
                    joinInfo.RightTableName = rightDefTable.DbTable;
                    joinInfo.LeftTableJoinFields[0] = "CPARG";
                    joinInfo.RightTableJoinFields[0] = "G";
                    return true;
                } else {
                    throw new NotJoinableException ( leftDefTable.TableNo , rightDefTable.TableNo );
                }
            }

            return false;
        }

        #endregion

        #region Region Tr

        // Trans JOIN Trans
        protected override bool Tr_Tr ( IJoinInfo joinInfo ) {
            // Builds only the key columns for a hop through the link table, appending them with
            // Add. The side named T_TRANS_LINK decides the columns: trans A to the link gives A.G
            // = LTRG, and the link to trans B gives RTRG = B.G. Both table names must be non-null,
            // since Equals is called on them. A trans pair without the link table returns false.
            if ( ( this.LeftDefTable is DefDbTrans & this.RightDefTable is DefDbTrans ) ) {
                if ( joinInfo.RightTableName.Equals ( "T_TRANS_LINK" ) ){
                    joinInfo.LeftTableJoinFields.Add ( "G" );
                    joinInfo.RightTableJoinFields.Add ( "LTRG" );
                    return true;
                }
                if ( joinInfo.LeftTableName.Equals ( "T_TRANS_LINK" ) ){
                    joinInfo.LeftTableJoinFields.Add ( "RTRG" );
                    joinInfo.RightTableJoinFields.Add ( "G" );
                    return true;
                }
                return false;
            }

            return false;
        }

        #endregion

        #region Region TrUtr

        // Trans JOIN UTrans
        protected override bool Tr_Utr ( IJoinInfo joinInfo ) {
            // The left trans must list the right user trans among its UTranses, matched by table
            // number; otherwise NotJoinableException is thrown. The join is trans G = user trans
            // LOTRANSGUID.
            if ( ( this.LeftDefTable is DefDbTrans & this.RightDefTable is DefDbUTrans ) ) {
                var leftDefTable = ( DefDbTrans ) this.LeftDefTable;
                var rightDefTable = ( DefDbUTrans ) this.RightDefTable;

                if ( leftDefTable.UTranses.FirstOrDefault ( item => item.UTrans.TableNo
                                                                    == rightDefTable.TableNo ) != null ) {
                    if ( string.IsNullOrEmpty ( leftDefTable.DbTable ) ) {
                        throw new ArgumentException ( "Tablename of left jointable must be set" );
                    }
                    if ( string.IsNullOrEmpty ( rightDefTable.DbTable ) ) {
                        throw new ArgumentException ( "Tablename of right jointable must be set" );
                    }

                    joinInfo.LeftTableName = leftDefTable.DbTable;
                    joinInfo.RightTableName = rightDefTable.DbTable;
                    joinInfo.LeftTableJoinFields[0] = "G";
                    joinInfo.RightTableJoinFields[0] = "LOTRANSGUID";
                    return true;
                } else {
                    throw new NotJoinableException ( leftDefTable.TableNo , rightDefTable.TableNo );
                }
            }

            return false;
        }

        // UTrans JOIN Trans
        protected override bool Utr_Tr ( IJoinInfo joinInfo ) {
            // Mirror of Tr_Utr: the right trans must list the left user trans, and the join is
            // LOTRANSGUID = G.
            if ( ( this.LeftDefTable is DefDbUTrans & this.RightDefTable is DefDbTrans ) ) {
                var leftDefTable = ( DefDbUTrans ) this.LeftDefTable;
                var rightDefTable = ( DefDbTrans ) this.RightDefTable;

                if ( rightDefTable.UTranses.FirstOrDefault ( item => item.UTrans.TableNo == leftDefTable.TableNo )
                     != null ) {
                    if ( string.IsNullOrEmpty ( leftDefTable.DbTable ) ) {
                        throw new ArgumentException ( "Tablename of left jointable must be set" );
                    }
                    if ( string.IsNullOrEmpty ( rightDefTable.DbTable ) ) {
                        throw new ArgumentException ( "Tablename of right jointable must be set" );
                    }

                    joinInfo.LeftTableName = leftDefTable.DbTable;
                    joinInfo.RightTableName = rightDefTable.DbTable;
                    joinInfo.LeftTableJoinFields[0] = "LOTRANSGUID";
                    joinInfo.RightTableJoinFields[0] = "G";
                    return true;
                } else {
                    throw new NotJoinableException ( leftDefTable.TableNo , rightDefTable.TableNo );
                }
            }

            return false;
        }
        #endregion

        #endregion
    }
}
