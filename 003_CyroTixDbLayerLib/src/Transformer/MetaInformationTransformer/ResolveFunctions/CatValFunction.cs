/*
 * Resolves the CatVal meta function into a bracketed scalar subselect that reads a catalog column.
 * Eval checks the arguments against the definition registry in a fixed order: the foreign
 * definition from argument 0, its field from argument 1 and that field's catalog, then the catalog
 * definition and the catalog field from argument 2. When the catalog has the same table number as
 * the foreign definition, it hands off to CreateCatValSameTblNos for a self-lookup. Otherwise it
 * builds a subselect that joins the foreign table to the catalog table. Both paths return a plain
 * Node that wraps a FieldExpr.
 */
using System.Linq;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using Structure = CyroTix.DbLayer.Lib.Parser.Structure;


namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class CatValFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public CatValFunction(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Arguments are numbers parsed with int.Parse, so non-numeric text throws FormatException
        /// before any lookup. An optional fourth argument replaces the outer table name used in the
        /// WHERE clause.
        /// </summary>
        public override Node Eval(SqlFunction lhSqlFunction) {
            if (lhSqlFunction.ArgumentsCount < 3 || lhSqlFunction.ArgumentsCount > 4)
            {
                throw new MetaInformationException("Die CatVal-Funktion erfordert genau 3 oder 4 Argummente");
            }

            // Existence is checked first, so a missing definition raises DefNotExistsException
            // before the indexer below is used.
            if (DefDbWorld.CreateDefDbWorld().Tables.ToList().Exists(item => item.Key == int.Parse(lhSqlFunction[0])) == false) {
                throw new DefNotExistsException(int.Parse(lhSqlFunction[0]));
            }

            DefDb fremdDefDb = DefDbWorld.CreateDefDbWorld().Tables[int.Parse(lhSqlFunction[0])];
            string tabellenName = fremdDefDb.DbTable;
            if (lhSqlFunction.ArgumentsCount == 4) {
                tabellenName = lhSqlFunction[3];
            }

            // The field must exist and must carry a catalog, because its Catalog.TableNo names the
            // definition that the lookup reads from.
            if (fremdDefDb.FieldsFId(int.Parse(lhSqlFunction[1])) == null) {
                throw new ColumnNotExistsException(fremdDefDb.TableNo, int.Parse(lhSqlFunction[1]));
            }

            if (fremdDefDb.FieldsFId(int.Parse(lhSqlFunction[1])).Catalog == null) {
                throw new FIdHasNoCatalogException(fremdDefDb.TableNo, int.Parse(lhSqlFunction[1]));
            }
            int katDefNummer = fremdDefDb.FieldsFId(int.Parse(lhSqlFunction[1])).Catalog.TableNo;

            if (DefDbWorld.CreateDefDbWorld().Tables.ToList().Exists(item => item.Key == katDefNummer) == false) {
                throw new DefNotExistsException(katDefNummer);
            }

            // The cast throws InvalidCastException if the catalog's table number resolves to a
            // definition that is not a DefDbObjCat.
            DefDbObjCat katDef = (DefDbObjCat)DefDbWorld.CreateDefDbWorld().Tables[katDefNummer];
            if (katDef.FieldsFId(int.Parse(lhSqlFunction[2])) == null) {
                throw new ColumnNotExistsException(katDef.TableNo, int.Parse(lhSqlFunction[2]));
            }

            string katSchluesselSPalte = katDef.FieldsFId(int.Parse(lhSqlFunction[2])).ColumnName;
            string fremdSchluesselSpalte = fremdDefDb.FieldsFId(int.Parse(lhSqlFunction[1])).ColumnName;

            // Equal table numbers mean the catalog lives in the same table, so the join is
            // replaced by a self-lookup. Note the argument order: the foreign field's column goes
            // in as objColumn and the catalog field's column as catColumn.
            if (katDef.TableNo == fremdDefDb.TableNo)
                return CreateCatValSameTblNos(fremdDefDb, tabellenName, fremdSchluesselSpalte, katSchluesselSPalte);

            // Builds ( SELECT cat.katCol FROM fremd aliased fremd_cat JOIN cat ON cat.pk =
            // fremd_cat.fremdCol WHERE outer.G = fremd_cat.G ), appending children in the order
            // the clauses read.
            Node root = new Node(NodeIdent.Node);
            Node fieldExpr = new Node(NodeIdent.FieldExpr);
            fieldExpr.AddChild(NodeIdent.OpeningBracketToken, "(");              //klammer auf
            Node subselect = new Node(NodeIdent.SubSelect);
            Node selectStmt = new Node(NodeIdent.SelectStmt);
            selectStmt.AddChild(NodeIdent.SelectToken, "SELECT ");             //SELECT
            selectStmt.AddChild(Structure.Structure.CreateFieldExprNode(katSchluesselSPalte, katDef.DbTable));
            selectStmt.AddChild(NodeIdent.FromToken, " FROM ");                    //FROM
            Node fromExpr = new Node(NodeIdent.FromExpr);
            // The alias is the foreign table name, an underscore and the catalog table name; for
            // example, tables A and B give A_B. The join condition and the WHERE clause reach the
            // foreign table only through this alias.
            fromExpr.AddChild(Structure.Structure.CreateTableExprNode(fremdDefDb.DbTable, fremdDefDb.DbTable + "_" + katDef.DbTable));
            Node joinStmt = new Node(NodeIdent.JoinStmt);
            joinStmt.AddChild(NodeIdent.JoinToken, "JOIN ");
            joinStmt.AddChild(Structure.Structure.CreateTableExprNode(katDef.DbTable));
            joinStmt.AddChild(NodeIdent.OnToken, "ON ");
            Node closedFiledExpr = new Node(NodeIdent.ClosedFieldExpr);
            closedFiledExpr.AddChild(Structure.Structure.CreateFieldExprNode(katDef.PkField.ColumnName, katDef.DbTable)); //JOIN W004 ON W004.K99
            Node compareOps = new Node(NodeIdent.CompareOps);
            compareOps.AddChild(NodeIdent.EqualToken, " = ");
            closedFiledExpr.AddChild(compareOps);
            closedFiledExpr.AddChild(Structure.Structure.CreateFieldExprNode(fremdSchluesselSpalte, fremdDefDb.DbTable + "_" + katDef.DbTable)); // = OPG_AB.x
            joinStmt.AddChild(closedFiledExpr);
            fromExpr.AddChild(joinStmt);
            selectStmt.AddChild(fromExpr);
            Node whereExpr = new Node(NodeIdent.WhereExpr);
            Node whereExpr1 = new Node(NodeIdent.WhereExpr1);
            // Column G of tabellenName (the definition's table name, or argument 3) is compared
            // with G of the aliased row, which links the subselect to the table named there.
            whereExpr1.AddChild(Structure.Structure.CreateFieldExprNode("G", tabellenName));
            Node logicalOps = new Node(NodeIdent.LogicalOps);
            logicalOps.AddChild(NodeIdent.EqualToken, " = ");
            whereExpr1.AddChild(logicalOps);
            whereExpr1.AddChild(Structure.Structure.CreateFieldExprNode("G", fremdDefDb.DbTable + "_" + katDef.DbTable));
            whereExpr.AddChild(whereExpr1);
            // The WHERE token is added to selectStmt itself, before the whereExpr node, so it sits
            // between the FROM expression and the condition.
            selectStmt.AddChild(NodeIdent.WhereToken, "WHERE ");
            selectStmt.AddChild(whereExpr);
            subselect.AddChild(selectStmt);
            fieldExpr.AddChild(subselect);
            // The closing bracket carries a trailing space, which keeps any following text
            // separated from the expression.
            fieldExpr.AddChild(NodeIdent.ClosingBracketToken, ") "); //klammer zu
            root.AddChild(fieldExpr);
            return root;
        }

        /// <summary>
        /// Self-lookup for when the catalog and the foreign definition share one table. It selects
        /// catColumn from the table aliased as its own name doubled with an underscore (for example
        /// S004_S004), where tableName.objColumn equals the alias's primary key column.
        /// </summary>
        Node CreateCatValSameTblNos(DefDb table, string tableName, string objColumn, string catColumn) {
            Node root = new Node(NodeIdent.Node);
            Node fieldExpr = new Node(NodeIdent.FieldExpr);
            fieldExpr.AddChild(NodeIdent.OpeningBracketToken, "(");              //klammer auf
            Node subselect = new Node(NodeIdent.SubSelect);
            Node selectStmt = new Node(NodeIdent.SelectStmt);
            selectStmt.AddChild(NodeIdent.SelectToken, "SELECT ");             //SELECT S004
            selectStmt.AddChild(Structure.Structure.CreateFieldExprNode(catColumn, table.DbTable + "_" + table.DbTable));
            selectStmt.AddChild(NodeIdent.FromToken, " FROM ");                    //FROM S004_S004
            Node fromExpr = new Node(NodeIdent.FromExpr);
            fromExpr.AddChild(Structure.Structure.CreateTableExprNode(table.DbTable, table.DbTable + "_" + table.DbTable));
            selectStmt.AddChild(fromExpr);
            Node whereExpr = new Node(NodeIdent.WhereExpr);
            Node whereExpr1 = new Node(NodeIdent.WhereExpr1);
            whereExpr1.AddChild(Structure.Structure.CreateFieldExprNode(objColumn, tableName));
            Node logicalOps = new Node(NodeIdent.LogicalOps);
            logicalOps.AddChild(NodeIdent.EqualToken, " = ");
            whereExpr1.AddChild(logicalOps);
            // The primary key comes from the definition passed in, which here is both the foreign
            // definition and the catalog.
            whereExpr1.AddChild(Structure.Structure.CreateFieldExprNode(table.PkField.ColumnName, table.DbTable + "_" + table.DbTable));
            whereExpr.AddChild(whereExpr1);
            selectStmt.AddChild(NodeIdent.WhereToken, "WHERE ");
            selectStmt.AddChild(whereExpr);
            subselect.AddChild(selectStmt);
            fieldExpr.AddChild(subselect);
            fieldExpr.AddChild(NodeIdent.ClosingBracketToken, ") ");
            root.AddChild(fieldExpr);
            return root;
        }
    }
}
