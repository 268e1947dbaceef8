/*
 * Turns a list of table definition numbers into a bracketed SQL join expression, or into a
 * resolved list of join descriptions for callers that build their own SQL. Eval and
 * GetMetaJoinInfo register the resolver delegates on first use, build one or two IJoinInfo entries
 * per adjacent table pair, and insert a link table or type catalog where the definitions require
 * one. They then pass each entry through JoinConstraintResolverContainer, whose delegates fill in
 * the join columns. The delegates read the shared LeftDefTable and RightDefTable fields, which are
 * set before each entry is resolved, and some of them append further entries while that loop runs.
 * Eval finally reverses the list and folds it recursively into nested FROM/JOIN nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.Joins
{
  public class JoinFunction : SqlFunctionResolver, ITableExprResolver
  {
    /// <summary>
    /// Prefix for the names built by GetViewName.
    /// </summary>
    public const string ViewnamePrefix = "V";
    public const string ColumnPrefixFromObjectTable = "O";
    public const string ColumnPrefixFromCatalogTable = "C";
    /// <summary>
    /// The join chain for the current call. Eval and GetMetaJoinInfo replace it with a new list,
    /// and GenerateJoinInfo appends to it. Resolver delegates may append to it, and
    /// EvalJoinConstraints replaces each entry with the resolver's result.
    /// </summary>
    public List<IJoinInfo> ListOfJoinInfos;
    /// <summary>
    /// Definitions of the two tables currently being joined. The resolver delegates take only the
    /// join entry, so they test these fields instead, and the fields must be set before each
    /// Resolve call.
    /// </summary>
    protected DefDb LeftDefTable;
    protected DefDb RightDefTable;
    /// <summary>
    /// Optional qualifier taken from a quoted last function argument and passed to
    /// FieldsWithCatalog when two object tables are joined. It keeps its value across calls until
    /// another quoted argument replaces it.
    /// </summary>
    protected string Hira;
    protected string AndClause;
    /// <summary>
    /// Guards GenerateJoinConstraints, so the delegate resolvers are added to the container only
    /// once per instance.
    /// </summary>
    protected bool JoinConstraintsGenerated;
    /// <summary>
    /// Entry most recently built by GenerateJoinInfo or GenerateJoinConstraint. The alias, OnStmt
    /// and join-type setters write to it after the call that creates it.
    /// </summary>
    protected IJoinInfo JoinInfo;
    /// <summary>
    /// Read by the CreateJoinStmtNode overload that builds each node, to pick the join keyword.
    /// Null or any unlisted value gives a plain JOIN.
    /// </summary>
    protected string JoinType;
    protected string LeftTableJoinField;
    protected string LeftTableName;
    protected string RightTableJoinField;
    protected string RightTableName;
    protected string Temp;

    /// <summary>
    /// Join kinds accepted by SetJoinType, which maps them to the strings stored in
    /// JoinInfo.JoinType.
    /// </summary>
    private enum JoinTypeDblayer
    {
      Left,
      Right,
      Inner
    }

    /// <summary>
    /// Holds every registered resolver; EvalJoinConstraints sends each join entry through its
    /// Resolve.
    /// </summary>
    protected JoinConstraintResolverContainer JoinConstraintResolverContainer = new JoinConstraintResolverContainer();

    public JoinFunction(string name) : base(name){}

    /// <summary>
    /// Two object catalogs have no join path here, so this combination always throws
    /// NotJoinableException. Any other combination returns false.
    /// </summary>
    private bool Cat_Cat(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbObjCat && RightDefTable is DefDbObjCat)
        throw new NotJoinableException(LeftDefTable.TableNo, RightDefTable.TableNo);
      return false;
    }

    /// <summary>
    /// Catalog to object: both sides join on their ObjCatId column. The value is written into slot
    /// 0, so both join-field lists must already hold at least one element.
    /// </summary>
    protected virtual bool Cat_Obj(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbObjCat && RightDefTable is DefDbObject)
      {
        joinInfo.LeftTableJoinFields[0] = LeftDefTable.FieldsFId(FKenns.ObjCatId).ColumnName;
        joinInfo.RightTableJoinFields[0] = RightDefTable.FieldsFId(FKenns.ObjCatId).ColumnName;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Catalog to transaction. If the catalog lists the transaction table, catalog G joins the
    /// transaction's PARG, or XPARG when the transaction is mirroring. If the right entry is the
    /// DMS link table, G joins LINKG. Any other transaction throws.
    /// </summary>
    private bool Cat_Tr(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbObjCat && RightDefTable is DefDbTrans)
      {
        var leftTable = (DefDbObjCat)LeftDefTable;
        var rightTable = (DefDbTrans)RightDefTable;

        // The match is made by table number against the catalog's Transes entries.
        if (leftTable.Transes.FirstOrDefault(item => item.Trans.TableNo == rightTable.TableNo) != null)
        {
          joinInfo.LeftTableJoinFields[0] = "G";
        
          if(rightTable.IsMirroringTrans)
            joinInfo.RightTableJoinFields[0] = "XPARG";
          else
            joinInfo.RightTableJoinFields[0] = "PARG";

          return true;
        }
        if (joinInfo.RightTableNr == NamedTables.TransDmsLink)
        {
          joinInfo.RightTableJoinFields[0] = "LINKG";
          joinInfo.LeftTableJoinFields[0] = "G";
          return true;
        }
         throw new NotJoinableException(leftTable.TableNo, rightTable.TableNo);
      }
      return false;
    }

    /// <summary>
    /// A catalog cannot be joined to a utrans table, so this pairing always throws.
    /// </summary>
    private bool Cat_Utr(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbObjCat && RightDefTable is DefDbUTrans)
        throw new NotJoinableException(LeftDefTable.TableNo, RightDefTable.TableNo);
      return false;
    }

    /// <summary>
    /// Example: arguments 12, 34, 'H' give Hira H and the single pair (12, 34). The count check
    /// runs before the quoted argument is removed, and an unquoted last argument leaves Hira as it
    /// was.
    /// </summary>
    public override Node Eval(SqlFunction sqlFunction)
    {
      if (sqlFunction.ArgumentsCount >= 2)
      {
        if (sqlFunction.Arguments.Last().StartsWith("'"))
        {
          Hira = sqlFunction.Arguments.Last().Trim('\'');
          sqlFunction.Arguments.RemoveAt(sqlFunction.ArgumentsCount - 1);
        }

        // The flag keeps a repeated Eval from adding every delegate to the container a second
        // time.
        if (!JoinConstraintsGenerated)
          GenerateJoinConstraints();
        // The order matters: entries are built first, then resolved (which fills the join columns
        // and may append entries), then reversed and folded into nodes.
        GenerateJoinInfos(sqlFunction);
        EvalJoinConstraints(ref ListOfJoinInfos);
        return GenerateJoinStmt();
      }

      // Fewer than two arguments cannot form a table pair.
      throw new FunctionArgumentException(Name, 2);
    }

    /// <summary>
    /// Builds and resolves join entries for explicit (left, right) table-number pairs, without
    /// building SQL nodes or reversing the list. The first pair goes through GenerateJoinInfo as it
    /// is. Each later pair must start at a transaction table and end at a utrans, transaction or
    /// catalog table; otherwise a plain Exception is thrown.
    /// </summary>
    public List<IJoinInfo> GetMetaJoinInfo(List<Tuple<int, int>> tblNbrs)
    {
      if (tblNbrs.Count >= 1)
      {
        if (!JoinConstraintsGenerated)
          GenerateJoinConstraints();

        ListOfJoinInfos = new List<IJoinInfo>();

        GenerateJoinInfo(tblNbrs[0].Item1, tblNbrs[0].Item2);

        for (int i = 1; i <= (tblNbrs.Count - 1); i++)
        {
          // GetDefTable throws DefNotExistsException for an unknown number before any type test
          // runs.
          DefDb leftDefTable = GetDefTable(tblNbrs[i].Item1);
          DefDb rightDefTable = GetDefTable(tblNbrs[i].Item2);

          if (leftDefTable is DefDbTrans && rightDefTable is DefDbUTrans)
            GenerateJoinInfo(leftDefTable.TableNo, rightDefTable.TableNo);
          else if (leftDefTable is DefDbTrans && rightDefTable is DefDbTrans)
            GenerateJoinInfo(leftDefTable.TableNo, rightDefTable.TableNo, true);
          else if (leftDefTable is DefDbTrans && rightDefTable is DefDbObjCat)
            GenerateJoinInfo(leftDefTable.TableNo, rightDefTable.TableNo, true);
          else
            throw new Exception("Unexpected tables in GetMetaJoinInfo!");

        }
        EvalJoinConstraints(ref ListOfJoinInfos);
        return ListOfJoinInfos;
      }

      // An empty pair list ends here.
      throw new FunctionArgumentException(Name, 2);
    }

    /// <summary>
    /// The loop bound re-reads Count on each pass. Eval and GetMetaJoinInfo pass ListOfJoinInfos
    /// itself, so entries that ObjCatDms or DmsObj append during Resolve are resolved by this same
    /// loop.
    /// </summary>
    protected void EvalJoinConstraints(ref List<IJoinInfo> aListOfJoinInfos)
    {
      for (int i = 0; i <= aListOfJoinInfos.Count - 1; i++)
      {
        // Link-table entries get no definition lookup on that side, so the field keeps whichever
        // definition was last assigned to it. Tr_Tr recognises the link side by its table name
        // instead.
        if (aListOfJoinInfos[i].LeftTableName != "T_TRANS_LINK" && aListOfJoinInfos[i].LeftTableName != "T_UTRANS_LINK")
          LeftDefTable = DefDbWorld.CreateDefDbWorld().Tables[aListOfJoinInfos[i].LeftTableNr];
        if (aListOfJoinInfos[i].RightTableName != "T_TRANS_LINK" && aListOfJoinInfos[i].RightTableName != "T_UTRANS_LINK")
          RightDefTable = DefDbWorld.CreateDefDbWorld().Tables[aListOfJoinInfos[i].RightTableNr];
        // The entry is replaced by whatever Resolve returns.
        aListOfJoinInfos[i] = JoinConstraintResolverContainer.Resolve(aListOfJoinInfos[i]);
      }
    }

    /// <summary>
    /// Reversing in place puts the last pair at index 0, so CreateJoinStmtNode nests the first pair
    /// deepest. For example, pairs A–B and B–C become ((A JOIN B ON ...) JOIN C ON ...). Callers
    /// that read ListOfJoinInfos afterwards see the reversed order.
    /// </summary>
    protected virtual Node GenerateJoinStmt()
    {
      ListOfJoinInfos.Reverse();

      return CreateJoinStmtNode();
    }

    /// <summary>
    /// Builds the join for entry i. While later entries exist, it replaces entry i's left table
    /// with the nested join of entry i + 1, so the recursion depth equals the list length. Columns
    /// are qualified by the alias when one is set, otherwise by the table name. Only slot 0 of each
    /// join-field list goes into the main ON comparison; further slots come from
    /// GenerateAndClauseNode.
    /// </summary>
    protected Node CreateJoinStmtNode(int i = 0)
    {
      // Although named rightJoinStmt, this holds the left side: the left table for the last index,
      // or the nested join for every other index.
      Node rightJoinStmt = Structure.CreateTableExprNode(ListOfJoinInfos[i].LeftTableName, ListOfJoinInfos[i].LeftTableAlias);
      Node leftTableJoinColumn = Structure.CreateFieldExprNode(ListOfJoinInfos[i].LeftTableJoinFields[0], ListOfJoinInfos[i].LeftTableAlias ?? ListOfJoinInfos[i].LeftTableName);
      Node rightTableName = Structure.CreateTableExprNode(ListOfJoinInfos[i].RightTableName, ListOfJoinInfos[i].RightTableAlias);
      Node rightTableJoinColumn = Structure.CreateFieldExprNode(ListOfJoinInfos[i].RightTableJoinFields[0], ListOfJoinInfos[i].RightTableAlias ?? ListOfJoinInfos[i].RightTableName);

      // A single entry has nothing to nest.
      if (ListOfJoinInfos.Count > 1)
        rightJoinStmt = (i < ListOfJoinInfos.Count - 1) ? CreateJoinStmtNode(i + 1) : rightJoinStmt;

      return CreateJoinStmtNode(ListOfJoinInfos[i], rightJoinStmt, leftTableJoinColumn, rightTableName, rightTableJoinColumn);
    }

    /// <summary>
    /// Emits ( left JOIN right ON leftCol = rightCol [AND ...] ) as a node tree. The node passed as
    /// lefTableNameNode may itself be a nested join.
    /// </summary>
    protected virtual Node CreateJoinStmtNode(IJoinInfo joinInfo,
      Node lefTableNameNode,
      Node leftTableJoinColumnNode,
      Node rightTableNameNode,
      Node rightTableJoinColumnNode)
    {
      var node = new Node(NodeIdent.Node);
      node.AddChild(NodeIdent.OpeningBracketToken, "(");

      var fromExpr = new Node(NodeIdent.FromExpr);
      fromExpr.AddChild(lefTableNameNode);

      var joinStmt = new Node(NodeIdent.JoinStmt);
      // The keyword comes from the instance field JoinType, not from joinInfo.JoinType.
      switch (JoinType)
      {
        case "INNER":
          joinStmt.AddChild(NodeIdent.InnerJoinToken, "INNER JOIN ");
          break;

        case "LEFT":
          joinStmt.AddChild(NodeIdent.LeftJoinToken, "LEFT JOIN ");
          break;

        case "RIGHT":
          joinStmt.AddChild(NodeIdent.RightJoinToken, "RIGHT JOIN ");
          break;

        default:
          joinStmt.AddChild(NodeIdent.JoinToken, "JOIN ");
          break;
      }
      joinStmt.AddChild(rightTableNameNode);
      joinStmt.AddChild(NodeIdent.OnToken, "ON ");

      var closedFieldExpr = new Node(NodeIdent.ClosedFieldExpr);
      closedFieldExpr.AddChild(leftTableJoinColumnNode);

      var cmpOpsNode = new Node(NodeIdent.CompareOps);
      cmpOpsNode.AddChild(NodeIdent.EqualToken, "= ");
      closedFieldExpr.AddChild(cmpOpsNode);
      closedFieldExpr.AddChild(rightTableJoinColumnNode);
      // GenerateAndClauseNode returns null when there are no extra column pairs.
      closedFieldExpr.AddChild(GenerateAndClauseNode(joinInfo));
      joinStmt.AddChild(closedFieldExpr);

      fromExpr.AddChild(joinStmt);
      node.AddChild(fromExpr);
      node.AddChild(NodeIdent.ClosingBracketToken, ") ");

      return node;
    }
    /// <summary>
    /// Extra AND terms are produced only when both lists hold more than one column and the same
    /// number of columns; otherwise this returns null. A one-argument call binds to this overload
    /// rather than to the one with the optional parameter.
    /// </summary>
    protected Node GenerateAndClauseNode(IJoinInfo joinInfo)
    {
      if ((joinInfo.LeftTableJoinFields.Count > 1 & joinInfo.RightTableJoinFields.Count > 1)
        && (joinInfo.LeftTableJoinFields.Count == joinInfo.RightTableJoinFields.Count))
        return GenerateAndClauseNode(joinInfo, 1);
      return null;
    }

    /// <summary>
    /// Recursively emits AND left[i] = right[i] for i from 1 to the end, nesting each next term
    /// inside the previous comparison. For example, [a, b, c] against [x, y, z] adds AND L.b = R.y
    /// AND L.c = R.z after the main L.a = R.x. Columns here are qualified by table name, never by
    /// alias.
    /// </summary>
    protected Node GenerateAndClauseNode(IJoinInfo joinInfo, int i = 1)
    {
      // Recursion stops once i passes the last left index; the caller has already checked that
      // both lists have equal length.
      if (i <= (joinInfo.LeftTableJoinFields.Count - 1))
      {
        var andClause = new Node(NodeIdent.JoinAndExpr);
        andClause.AddChild(NodeIdent.AndToken, "AND ");
        var joinField = new Node(NodeIdent.ClosedFieldExpr);

        joinField.AddChild(Structure.CreateFieldExprNode(joinInfo.LeftTableJoinFields[i], joinInfo.LeftTableName));

        var cmpOpsNode = new Node(NodeIdent.CompareOps);
        cmpOpsNode.AddChild(NodeIdent.EqualToken, "= ");
        joinField.AddChild(cmpOpsNode);

        joinField.AddChild(Structure.CreateFieldExprNode(joinInfo.RightTableJoinFields[i], joinInfo.RightTableName));
        Node recursiveResult = GenerateAndClauseNode(joinInfo, i + 1);

        if (recursiveResult != null)
          joinField.AddChild(recursiveResult);

        andClause.AddChild(joinField);
        return andClause;
      }
      return null;
    }

    /// <summary>
    /// Wraps each typed resolver in a DelegateBasedJoinConstraintResolver and adds it to the
    /// container in the order listed. Each delegate inspects LeftDefTable and RightDefTable. It
    /// returns true after writing the join columns and false when its type combination does not
    /// apply. Several throw NotJoinableException for combinations with no join path.
    /// </summary>
    private void GenerateJoinConstraints()
    {
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(ObjCatDms), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(DmsObj), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(IsPeg), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Obj_Obj), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Obj_Tr), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Obj_UTr), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Obj_Cat), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Tr_Obj), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Tr_Tr), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Tr_Utr), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Tr_Cat), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Utr_Tr), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Utr_Obj), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Utr_Utr), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Utr_Cat), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Cat_Obj), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Cat_Tr), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Cat_Utr), null);
      JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(Cat_Cat), null);

        JoinConstraintsGenerated = true; //All Join constraints are generated now.
    }


    /// <summary>
    /// Generates a join constraint between two tables and sets its join type.
    /// </summary>
    /// <param name="aLeftTblNr">Left Table Number</param>
    /// <param name="aLeftJoinField">Left join field</param>
    /// <param name="aRightTblNr">Right Table Number</param>
    /// <param name="aRightJoinField">Right join field</param>
    /// <param name="aJoinType">INNER, LEFT, RIGHT</param>
    private void GenerateJoinConstraint(int aLeftTblNr, FKenns aLeftJoinField, int aRightTblNr, FKenns aRightJoinField, JoinTypeDblayer aJoinType)
    {
      // The enum values are cast to the field ids that FieldsFId expects. SetJoinType writes to
      // JoinInfo, so it must follow the call that creates it; when a table is missing, the type
      // still lands on the fresh, unregistered entry.
      GenerateJoinConstraint(aLeftTblNr, (int)aLeftJoinField, aRightTblNr, (int)aRightJoinField);
      SetJoinType(aJoinType);
    }

    /// <summary>
    /// Registers a fixed join between two tables. Each side's column is found by field id and
    /// placed in slot 0, and the entry is wrapped in a SimpleJoinConstraintResovler. If either
    /// table number is absent from DefDbWorld, nothing is registered, but JoinInfo is still
    /// replaced by an empty entry.
    /// </summary>
    private void GenerateJoinConstraint(int aLeftTblNr, int aLeftJoinField, int aRightTblNr, int aRightJoinField)
    {
      JoinInfo = new JoinInfo {LeftTableJoinFields = new List<string>(), RightTableJoinFields = new List<string>()};

      if (!DefDbWorld.CreateDefDbWorld().Tables.ContainsKey(aLeftTblNr) || !DefDbWorld.CreateDefDbWorld().Tables.ContainsKey(aRightTblNr))
        return;

      LeftDefTable = DefDbWorld.CreateDefDbWorld().Tables[aLeftTblNr];
      RightDefTable = DefDbWorld.CreateDefDbWorld().Tables[aRightTblNr];

      JoinInfo.LeftTableNr = LeftDefTable.TableNo;
      JoinInfo.LeftTableName = LeftDefTable.DbTable;
      JoinInfo.LeftTableJoinFields.Insert(0, LeftDefTable.FieldsFId(aLeftJoinField).ColumnName);

      JoinInfo.RightTableNr = RightDefTable.TableNo;
      JoinInfo.RightTableName = RightDefTable.DbTable;
      JoinInfo.RightTableJoinFields.Insert(0, RightDefTable.FieldsFId(aRightJoinField).ColumnName);

      JoinConstraintResolverContainer.Add(new SimpleJoinConstraintResovler(JoinInfo), null);
    }

    /// <summary>
    /// Pairs each argument with the next one: 12, 34, 56 give (12, 34) and (34, 56). int.Parse
    /// throws FormatException on a non-numeric argument.
    /// </summary>
    protected virtual void GenerateJoinInfos(SqlFunction lfSqlFunction)
    {
      ListOfJoinInfos = new List<IJoinInfo>();
      
      for (int i = 0; i <= (lfSqlFunction.ArgumentsCount - 2); i++)
        GenerateJoinInfo(int.Parse(lfSqlFunction[i]), int.Parse(lfSqlFunction[i + 1]));
    }

    /// <summary>
    /// Generate Join Info from tables number, aliases and on statement.
    /// 
    /// <param name="leftDefTblNr">Left def table number</param>
    /// <param name="leftDefTblAlias">Left table alias</param>
    /// <param name="rightDefTblNr">Right def table number</param>
    /// <param name="rightDefTblAlias">Right table alias</param>
    /// <param name="onStmt">The statement to join the table</param>
    /// </summary>
    protected void GenerateJoinInfo(int leftDefTblNr, string leftDefTblAlias, int rightDefTblNr, string rightDefTblAlias, string onStmt)
    {
      // Sets OnStmt on JoinInfo after it is built; in the plain branch of GenerateJoinInfo, that
      // is the entry placed in the list.
      GenerateJoinInfo(leftDefTblNr, leftDefTblAlias, rightDefTblNr, rightDefTblAlias);
      JoinInfo.OnStmt = onStmt;
    }

    protected void GenerateJoinInfo(int leftDefTblNr, int rightDefTblNr, string onStmt)
    {
      GenerateJoinInfo(leftDefTblNr, rightDefTblNr, false);
      JoinInfo.OnStmt = onStmt;
    }

    /// <summary>
    /// The aliases go onto JoinInfo after the base call. Resolvers such as Obj_UTr and Tr_Utr can
    /// later clear them.
    /// </summary>
    protected virtual void GenerateJoinInfo(int leftDefTblNr, string leftDefTblAlias, int rightDefTblNr, string rightDefTblAlias)
    {
      GenerateJoinInfo(leftDefTblNr, rightDefTblNr, false);
      JoinInfo.LeftTableAlias = leftDefTblAlias;
      JoinInfo.RightTableAlias = rightDefTblAlias;
    }

    /// <summary>
    /// Appends one or two entries to ListOfJoinInfos for a table pair, chosen by definition type.
    /// Two transactions join through a link table. An object and a transaction taken from its type
    /// catalog join through that catalog. Every other pair gets one entry with an empty placeholder
    /// in slot 0 for the resolvers to overwrite. ListOfJoinInfos must already exist, since this
    /// method only appends to it.
    /// </summary>
    protected virtual void GenerateJoinInfo(int leftDefTblNr, int rightDefTblNr, bool rightDefTblNrIsOTrans = false)
    {
      JoinInfo = new JoinInfo();
      CreateDefTables(leftDefTblNr, rightDefTblNr);

      if (LeftDefTable is DefDbTrans && RightDefTable is DefDbTrans)
      {
        string linkTable = "T_TRANS_LINK";
        // Zero means no utrans link has been found. Without the flag, T_TRANS_LINK is used as the
        // link, with number 0.
        int linkTableDefNo = 0; //Undefined default value;

        // Searches the right transaction's utrans entries for one whose child is the left table;
        // that utrans becomes the link. If none matches, the method returns without adding
        // anything for this pair.
        if (rightDefTblNrIsOTrans)
        {
          foreach (var item in DefDbWorld.CreateDefDbWorld().Transes)
          {
            if (item.Key == RightDefTable.TableNo)
            {
              foreach (UTransChild uTransChild in item.Value.UTranses)
              {
                if (uTransChild.UTrans.Child.TableNo == LeftDefTable.TableNo)
                {
                  linkTableDefNo = uTransChild.UTrans.TableNo;
                  linkTable = uTransChild.UTrans.DbTable;
                }
                // Both breaks stop the search at the first match.
                if (linkTableDefNo != 0)
                  break;
              }
            }
            if (linkTableDefNo != 0)
              break;
          }

          if (linkTableDefNo == 0)
            return;
        }

        //JoinInfo 1
        var joinInfoOne = new JoinInfo
                          {
                            LeftTableJoinFields = new List<string>(),
                            LeftTableNr = LeftDefTable.TableNo,
                            LeftTableName = LeftDefTable.DbTable,
                            LeftTableAlias = LeftDefTable.DbTable + "_LEFT",
                            RightTableJoinFields = new List<string>(),
                            RightTableName = linkTable,
                            RightTableNr = linkTableDefNo,
                            RightTableAlias = $"{linkTable}_{leftDefTblNr}_{rightDefTblNr}" //Create unique alias
                          };
        // The join-field lists start empty, so Tr_Tr fills them with Add rather than by index. The
        // shared alias, for example T_TRANS_LINK_12_34 for the pair (12, 34), keeps the link
        // distinct when several pairs use the same link table, and ties this entry to the next
        // one.
        ListOfJoinInfos.Add(joinInfoOne);

        //JoinInfo 2
        var joinInfoTwo = new JoinInfo
                          {
                            LeftTableJoinFields = new List<string>(),
                            LeftTableName = linkTable,
                            LeftTableNr = linkTableDefNo,
                            LeftTableAlias = $"{linkTable}_{leftDefTblNr}_{rightDefTblNr}",
                            RightTableJoinFields = new List<string>(),
                            RightTableNr = RightDefTable.TableNo,
                            RightTableName = RightDefTable.DbTable,
                            RightTableAlias = RightDefTable.DbTable + "_RIGHT"
                          };
        // Second half of the pair: from the link alias to the right transaction, which is aliased
        // with _RIGHT.
        ListOfJoinInfos.Add(joinInfoTwo);

      }
      else if (IsObjectAndTransFromTypeCatalog(LeftDefTable, RightDefTable))
      {
        // The object's TypeCat gives the catalog. The entries are object–catalog, then
        // catalog–transaction, so the chain runs object, catalog, transaction.
        var typeCatalog = DefDbWorld.CreateDefDbWorld().Tables[((DefDbObject)LeftDefTable).TypeCat.TableNo];
        ListOfJoinInfos.Add(CreateJoinInfoCatObj(typeCatalog, ((DefDbObject)LeftDefTable)));
        ListOfJoinInfos.Add(CreateJoinInfoCatTrans(typeCatalog, (DefDbTrans)RightDefTable));
      }
      else if (IsObjectAndTransFromTypeCatalog(RightDefTable, LeftDefTable))
      {
        // Mirror case with the transaction on the left: the catalog–transaction entry comes first,
        // followed by an object–catalog entry.
        var typeCatalog = DefDbWorld.CreateDefDbWorld().Tables[((DefDbObject)RightDefTable).TypeCat.TableNo];
        ListOfJoinInfos.Add(CreateJoinInfoCatTrans(typeCatalog, (DefDbTrans)LeftDefTable));
        ListOfJoinInfos.Add(CreateJoinInfoCatObj(typeCatalog, ((DefDbObject)RightDefTable)));
      }
      else //Creating JoiInfo normal
      {
        JoinInfo.LeftTableJoinFields = new List<string>();
        JoinInfo.LeftTableNr = LeftDefTable.TableNo;
        JoinInfo.LeftTableName = LeftDefTable.DbTable;
        JoinInfo.RightTableJoinFields = new List<string>();
        JoinInfo.RightTableNr = RightDefTable.TableNo;
        JoinInfo.RightTableName = RightDefTable.DbTable;

        // The empty strings create slot 0 in both lists, which the resolvers assign by index.
        SetJoinFields("", "");
        ListOfJoinInfos.Add(JoinInfo);
      }
    }

    /// <summary>
    /// True only when obj is an object table, its Transes contain trans by table number, and that
    /// entry is marked TransFromTypeCatalogMode.TypeCatalog. A non-object first argument or an
    /// unrelated transaction gives false.
    /// </summary>
    private static bool IsObjectAndTransFromTypeCatalog(DefDb obj, DefDb trans)
    {
      if (obj is DefDbObject)
      {
        var joinedTrans = ((DefDbObject)obj).Transes.FirstOrDefault(t => t.Trans.TableNo == trans.TableNo);
        if (joinedTrans != null)
          return joinedTrans.TransFromTypeCatalog == TransFromTypeCatalogMode.TypeCatalog;
      }
      return false;
    }

    /// <summary>
    /// Object on the left, catalog on the right, with empty slot-0 placeholders that the
    /// object–catalog resolver fills with ObjCatId columns.
    /// </summary>
    private IJoinInfo CreateJoinInfoCatObj(DefDb typeCatalog, DefDbObject obj)
    {
      return new JoinInfo
             {
               LeftTableJoinFields = new List<string>{string.Empty},
               LeftTableNr = obj.TableNo,
               LeftTableName = obj.DbTable,
               RightTableJoinFields = new List<string>{string.Empty},
               RightTableNr = typeCatalog.TableNo,
               RightTableName = typeCatalog.DbTable
             };
    }

    /// <summary>
    /// Joins catalog G to transaction PARG up front; resolving the entry may still overwrite slot
    /// 0.
    /// </summary>
    private IJoinInfo CreateJoinInfoCatTrans(DefDb typeCatalog, DefDbTrans trans)
    {
      return new JoinInfo
             {
               LeftTableJoinFields = new List<string>{"G"},
               LeftTableNr = typeCatalog.TableNo,
               LeftTableName = typeCatalog.DbTable,
               RightTableJoinFields = new List<string>{"PARG"},
               RightTableNr = trans.TableNo,
               RightTableName = trans.DbTable
             };
    }

    protected void CreateDefTables(int leftDefTblNr, int rightDefTblNr)
    {
      LeftDefTable = GetDefTable(leftDefTblNr);
      RightDefTable = GetDefTable(rightDefTblNr);
    }

    /// <summary>
    /// Throws DefNotExistsException for an unknown number before the indexer lookup runs.
    /// </summary>
    private DefDb GetDefTable(int defno)
    {
      if (!DefDbWorld.CreateDefDbWorld().Tables.ToList().Exists((item) => item.Key == defno))
        throw new DefNotExistsException(defno);

      return DefDbWorld.CreateDefDbWorld().Tables[defno];
    }

    /// <summary>
    /// An unlisted value leaves JoinInfo.JoinType unchanged.
    /// </summary>
    private void SetJoinType(JoinTypeDblayer joinType)
    {
      switch (joinType)
      {
        case JoinTypeDblayer.Left: JoinInfo.JoinType = "LEFT"; break;
        case JoinTypeDblayer.Right: JoinInfo.JoinType = "RIGHT"; break;
        case JoinTypeDblayer.Inner: JoinInfo.JoinType = "INNER"; break;

        default: break;
      }
    }

    /// <summary>
    /// Inserts at index 0, pushing any existing column to slot 1.
    /// </summary>
    protected void SetJoinFields(string leftTableJoinField, string rightTableJoinField)
    {
      JoinInfo.LeftTableJoinFields.Insert(0, leftTableJoinField);
      JoinInfo.RightTableJoinFields.Insert(0, rightTableJoinField);
    }

    /// <summary>
    /// Throws whenever either side is a DefDbOther table, regardless of the other side.
    /// </summary>
    private bool IsPeg(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbOther || RightDefTable is DefDbOther)
        throw new NotJoinableException(LeftDefTable.TableNo, RightDefTable.TableNo);
      return false;
    }

    /// <summary>
    /// Object to catalog: both sides join on their ObjCatId column, written into slot 0.
    /// </summary>
    protected virtual bool Obj_Cat(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbObject && RightDefTable is DefDbObjCat)
      {
        joinInfo.LeftTableJoinFields[0] = LeftDefTable.FieldsFId(FKenns.ObjCatId).ColumnName;
        joinInfo.RightTableJoinFields[0] = RightDefTable.FieldsFId(FKenns.ObjCatId).ColumnName;

        return true;
      }
      return false;
    }

    /// <summary>
    /// A self-join gets _Left and _Right aliases, so the two copies can be told apart in the ON
    /// clause.
    /// </summary>
    protected virtual bool Obj_Obj(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbObject && RightDefTable is DefDbObject)
      {
        if (LeftDefTable.TableNo == RightDefTable.TableNo)
        {
          joinInfo.LeftTableAlias = joinInfo.LeftTableName + "_Left";
          joinInfo.RightTableAlias = joinInfo.RightTableName + "_Right";
        }
        return Obj_Obj(joinInfo, null, null);
      }
      return false;
    }

    /// <summary>
    /// For the same table: left ParentId joins right ObjCatId, or else left ObjCatId joins right
    /// ParentId, or else UniqueId joins UniqueId. For different tables: a right-hand field that
    /// references the left table (filtered by Hira) joins the left primary key. Failing that, a
    /// left-hand field that references the right table joins the right primary key. With neither,
    /// NotJoinableException is thrown. Only the first matching field is used.
    /// </summary>
    protected bool Obj_Obj(IJoinInfo joinInfo, string leftTableAlias, string rightTableAlias)
    {
      if (LeftDefTable is DefDbObject && RightDefTable is DefDbObject)
      {
        if (LeftDefTable.TableNo == RightDefTable.TableNo)
        {
          if (LeftDefTable.FieldsFId(FKenns.ParentId) != null)
          {
            joinInfo.LeftTableJoinFields[0] = LeftDefTable.FieldsFId(FKenns.ParentId).ColumnName;
            joinInfo.RightTableJoinFields[0] = RightDefTable.FieldsFId(FKenns.ObjCatId).ColumnName;
            return true;
          }
          if (RightDefTable.FieldsFId(FKenns.ParentId) != null)
          {
            joinInfo.LeftTableJoinFields[0] = LeftDefTable.FieldsFId(FKenns.ObjCatId).ColumnName;
            joinInfo.RightTableJoinFields[0] = RightDefTable.FieldsFId(FKenns.ParentId).ColumnName;
            return true;
          }
          joinInfo.LeftTableJoinFields[0] = LeftDefTable.FieldsFId(FKenns.UniqueId).ColumnName;
          joinInfo.RightTableJoinFields[0] = RightDefTable.FieldsFId(FKenns.UniqueId).ColumnName;
          return true;
        }

        List<Field> list2 = RightDefTable.FieldsWithCatalog(LeftDefTable.TableNo, Hira);
        if (list2.Any())
        {
          Field field2 = list2.First();
          joinInfo.LeftTableJoinFields[0] = LeftDefTable.PkField.ColumnName;
          joinInfo.RightTableJoinFields[0] = field2.ColumnName;
          return true;
        }

        List<Field> list = LeftDefTable.FieldsWithCatalog(RightDefTable.TableNo, Hira);
        if (!list.Any())
          throw new NotJoinableException(LeftDefTable.TableNo, RightDefTable.TableNo);

        Field field = list.First();
        joinInfo.RightTableJoinFields[0] = RightDefTable.PkField.ColumnName;
        joinInfo.LeftTableJoinFields[0] = field.ColumnName;
        return true;
      }
      return false;
    }

    /// <summary>
    /// An object or catalog joined to the DMS object table is rerouted. This entry's right side
    /// becomes the DMS link transaction (G = LINKG), and a new link-to-DMS entry (PARG = G) is
    /// appended. For example, X–DMS becomes X–link plus link–DMS, which after Eval's reverse nests
    /// as ((X JOIN link) JOIN DMS).
    /// </summary>
    private bool ObjCatDms(IJoinInfo joinInfo)
    {
      if ((LeftDefTable is DefDbObject || LeftDefTable is DefDbObjCat) && RightDefTable.TableNo == NamedTables.ObjDms)
      {
        var rightDef = (DefDbTrans)DefDbWorld.CreateDefDbWorld().Tables[NamedTables.TransDmsLink];

        // RightTableAlias is left as it was.
        joinInfo.RightTableName = rightDef.DbTable;
        joinInfo.RightTableNr = rightDef.TableNo;

        joinInfo.LeftTableJoinFields[0] = "G";
        joinInfo.RightTableJoinFields[0] = "LINKG";

        
        var dmsObj = (DefDbObject)DefDbWorld.CreateDefDbWorld().Tables[NamedTables.ObjDms];

        var dmsObjInfo = new JoinInfo
        {
          LeftTableJoinFields = new List<string>(),
          LeftTableNr = rightDef.TableNo,
          LeftTableName = rightDef.DbTable,
          RightTableJoinFields = new List<string>(),
          RightTableNr = dmsObj.TableNo,
          RightTableName = dmsObj.DbTable
        };
        dmsObjInfo.LeftTableJoinFields.Add("PARG");
        dmsObjInfo.RightTableJoinFields.Add("G");
        // The entry is appended to the list that EvalJoinConstraints is iterating, so it is
        // resolved in the same pass.
        ListOfJoinInfos.Add(dmsObjInfo);

        return true;
      }

      return false;
    }

    /// <summary>
    /// Reverse routing, with the DMS object on the left and an object on the right. Only the right
    /// table name is switched to the link table; its number stays the object's. The join is DMS G =
    /// link PARG, and an entry joining link LINKG = object G is appended.
    /// </summary>
    private bool DmsObj(IJoinInfo joinInfo)
    {
      if (LeftDefTable.TableNo == NamedTables.ObjDms && RightDefTable is DefDbObject)
      {
        var leftDef = (DefDbTrans)DefDbWorld.CreateDefDbWorld().Tables[NamedTables.TransDmsLink];

        joinInfo.RightTableName = leftDef.DbTable;

        joinInfo.LeftTableJoinFields[0] = "G";
        joinInfo.RightTableJoinFields[0] = "PARG";

        var rightObj = (DefDbObject)RightDefTable;
        var transObjInfo = new JoinInfo
        {
          LeftTableJoinFields = new List<string>(),
          LeftTableNr = leftDef.TableNo,
          LeftTableName = leftDef.DbTable,
          RightTableJoinFields = new List<string>(),
          RightTableNr = rightObj.TableNo,
          RightTableName = rightObj.DbTable
        };
        transObjInfo.LeftTableJoinFields.Add("LINKG");
        transObjInfo.RightTableJoinFields.Add("G");
        ListOfJoinInfos.Add(transObjInfo);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Example: 12 and 7 give V_12_7.
    /// </summary>
    public static string GetViewName(int objectTblNo, int typeCatTblNoOfObject)
    {
      return $"{ViewnamePrefix}_{objectTblNo}_{typeCatTblNoOfObject}";
    }

    /// <summary>
    /// Object to transaction. If the object lists the transaction table, object G joins PARG, or
    /// XPARG when the transaction is mirroring. A right side that is the DMS link joins G = LINKG.
    /// Any other transaction throws.
    /// </summary>
    private bool Obj_Tr(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbObject && RightDefTable is DefDbTrans)
      {
        var leftTable = (DefDbObject)LeftDefTable;
        var rightTable = (DefDbTrans)RightDefTable;

        if (leftTable.Transes.FirstOrDefault(item => item.Trans.TableNo == rightTable.TableNo) != null)
        {
          joinInfo.LeftTableJoinFields[0] = "G";

          if (rightTable.IsMirroringTrans)
            joinInfo.RightTableJoinFields[0] = "XPARG";
          else
            joinInfo.RightTableJoinFields[0] = "PARG";

          return true;
        }
        if (joinInfo.RightTableNr == NamedTables.TransDmsLink)
        {
          joinInfo.RightTableJoinFields[0] = "LINKG";
          joinInfo.LeftTableJoinFields[0] = "G";
          return true;
        }
        throw new NotJoinableException(leftTable.TableNo, rightTable.TableNo);
      }

      return false;
    }

    /// <summary>
    /// Joins an object to a utrans whose Parent is that object, G = CPARG. The aliases are cleared,
    /// so columns are qualified by table name. An empty table name throws ArgumentException, and a
    /// utrans with another parent throws NotJoinableException.
    /// </summary>
    protected virtual bool Obj_UTr(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbObject && RightDefTable is DefDbUTrans)
      {
        var leftTable = (DefDbObject)LeftDefTable;
        var rightTable = (DefDbUTrans)RightDefTable;

        if (leftTable.TableNo == rightTable.Parent.TableNo)
        {
          joinInfo.LeftTableAlias = null;
          joinInfo.RightTableAlias = null;

          if (string.IsNullOrEmpty(leftTable.DbTable))
            throw new ArgumentException("Tablename of left jointable must be set");
          if (string.IsNullOrEmpty(rightTable.DbTable))
            throw new ArgumentException("Tablename of right jointable must be set");
          joinInfo.LeftTableName = leftTable.DbTable;
          joinInfo.RightTableName = rightTable.DbTable;

          joinInfo.LeftTableJoinFields[0] = "G";
          joinInfo.RightTableJoinFields[0] = "CPARG";
          return true;
        }
        else
          throw new NotJoinableException(leftTable.TableNo, rightTable.TableNo);
      }
      return false;
    }

    /// <summary>
    /// Mirror of Obj_UTr, joining CPARG = G, but the aliases are kept.
    /// </summary>
    protected virtual bool Utr_Obj(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbUTrans && RightDefTable is DefDbObject)
      {
        var leftTable = (DefDbUTrans)LeftDefTable;
        var rightTable = (DefDbObject)RightDefTable;
        if (leftTable.Parent.TableNo == rightTable.TableNo)
        {
          if (string.IsNullOrEmpty(leftTable.DbTable))
            throw new ArgumentException("Tablename of left jointable must be set");
          if (string.IsNullOrEmpty(rightTable.DbTable))
            throw new ArgumentException("Tablename of right jointable must be set");
          joinInfo.LeftTableName = leftTable.DbTable;
          joinInfo.RightTableName = rightTable.DbTable;

          joinInfo.LeftTableJoinFields[0] = "CPARG";
          joinInfo.RightTableJoinFields[0] = "G";
          return true;
        }
        else
          throw new NotJoinableException(leftTable.TableNo, rightTable.TableNo);
      }
      return false;
    }

    /// <summary>
    /// Transaction PARG joins catalog G when the catalog lists the transaction. A left side that is
    /// the DMS link joins by LINKG instead. Otherwise this throws.
    /// </summary>
    private bool Tr_Cat(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbTrans && RightDefTable is DefDbObjCat)
      {
        var leftTable = (DefDbTrans)LeftDefTable;
        var rightTable = (DefDbObjCat)RightDefTable;
        
        if (rightTable.Transes.FirstOrDefault(item => item.Trans.TableNo == leftTable.TableNo) != null)
        {
          joinInfo.LeftTableJoinFields[0] = "PARG";
          joinInfo.RightTableJoinFields[0] = "G";

          return true;
        }
        if (joinInfo.LeftTableNr == NamedTables.TransDmsLink)
        {
          joinInfo.LeftTableJoinFields[0] = "LINKG";
          joinInfo.RightTableJoinFields[0] = "G";
          return true;
        }
        throw new NotJoinableException(leftTable.TableNo, rightTable.TableNo);
      }

      return false;
    }

    /// <summary>
    /// Transaction PARG joins object G when the object lists the transaction, with the table names
    /// reset from the definitions. A left side that is the DMS link joins LINKG = G instead.
    /// Otherwise this throws.
    /// </summary>
    private bool Tr_Obj(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbTrans && RightDefTable is DefDbObject)
      {
        var leftTable = (DefDbTrans)LeftDefTable;
        var rightTable = (DefDbObject)RightDefTable;

        if (rightTable.Transes.FirstOrDefault(item => item.Trans.TableNo == leftTable.TableNo) != null)
        {
          if (string.IsNullOrEmpty(leftTable.DbTable))
            throw new ArgumentException("Tablename of left jointable must be set");
          if (string.IsNullOrEmpty(rightTable.DbTable))
            throw new ArgumentException("Tablename of right jointable must be set");
          joinInfo.LeftTableName = leftTable.DbTable;
          joinInfo.RightTableName = rightTable.DbTable;

          joinInfo.LeftTableJoinFields[0] = "PARG";
          joinInfo.RightTableJoinFields[0] = "G";

          return true;
        }
        if (joinInfo.LeftTableNr == NamedTables.TransDmsLink)
        {
          joinInfo.LeftTableJoinFields[0] = "LINKG";
          joinInfo.RightTableJoinFields[0] = "G";
          return true;
        }
        throw new NotJoinableException(leftTable.TableNo, rightTable.TableNo);
      }
      return false;
    }

    /// <summary>
    /// Handles only entries created around T_TRANS_LINK. With the link on the right, transaction G
    /// joins link LTRG; with the link on the left, link RTRG joins transaction G. It uses Add
    /// because those entries start with empty lists. Two transactions with neither side named
    /// T_TRANS_LINK return false.
    /// </summary>
    protected virtual bool Tr_Tr(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbTrans && RightDefTable is DefDbTrans)
      {
        if (joinInfo.RightTableName.Equals("T_TRANS_LINK"))
        {
          joinInfo.LeftTableJoinFields.Add("G");
          joinInfo.RightTableJoinFields.Add("LTRG");
          return true;
        }
        if (joinInfo.LeftTableName.Equals("T_TRANS_LINK"))
        {
          joinInfo.LeftTableJoinFields.Add("RTRG");
          joinInfo.RightTableJoinFields.Add("G");
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A utrans listed in the transaction's UTranses joins G = LOTRANSGUID. A utrans whose Child is
    /// the transaction joins G = CG. Any other utrans throws.
    /// </summary>
    protected virtual bool Tr_Utr(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbTrans && RightDefTable is DefDbUTrans)
      {
        var leftTable = (DefDbTrans)LeftDefTable;
        var rightTable = (DefDbUTrans)RightDefTable;

        if (leftTable.UTranses.FirstOrDefault(item => item.UTrans.TableNo == rightTable.TableNo) != null)
        {
          joinInfo.LeftTableAlias = null;
          joinInfo.RightTableAlias = null;

          if (string.IsNullOrEmpty(leftTable.DbTable))
            throw new ArgumentException("Tablename of left jointable must be set");
          if (string.IsNullOrEmpty(rightTable.DbTable))
            throw new ArgumentException("Tablename of right jointable must be set");
          joinInfo.LeftTableName = leftTable.DbTable;
          joinInfo.RightTableName = rightTable.DbTable;

          joinInfo.LeftTableJoinFields[0] = "G";
          joinInfo.RightTableJoinFields[0] = "LOTRANSGUID";
          return true;
        }

        if (rightTable.Child.TableNo == leftTable.TableNo)
        {
          joinInfo.LeftTableAlias = null;
          joinInfo.RightTableAlias = null;

          if (string.IsNullOrEmpty(leftTable.DbTable))
            throw new ArgumentException("Tablename of left jointable must be set");
          if (string.IsNullOrEmpty(rightTable.DbTable))
            throw new ArgumentException("Tablename of right jointable must be set");
          joinInfo.LeftTableName = leftTable.DbTable;
          joinInfo.RightTableName = rightTable.DbTable;

          // The lists are cleared before adding, so the result has exactly one column per side.
          joinInfo.LeftTableJoinFields.Clear();
          joinInfo.LeftTableJoinFields.Add("G");
          joinInfo.RightTableJoinFields.Clear();
          joinInfo.RightTableJoinFields.Add("CG");
          return true;
        }
        throw new NotJoinableException(leftTable.TableNo, rightTable.TableNo);
      }
      return false;
    }

    /// <summary>
    /// Utrans to transaction when the transaction lists it: LOTRANSGUID joins G, with both lists
    /// reset to one column. Any other transaction throws.
    /// </summary>
    protected virtual bool Utr_Tr(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbUTrans && RightDefTable is DefDbTrans)
      {
        var leftTable = (DefDbUTrans)LeftDefTable;
        var rightTable = (DefDbTrans)RightDefTable;

        if (rightTable.UTranses.FirstOrDefault(item => item.UTrans.TableNo == leftTable.TableNo) != null)
        {
          joinInfo.LeftTableAlias = null;
          joinInfo.RightTableAlias = null;

          if (string.IsNullOrEmpty(leftTable.DbTable))
            throw new ArgumentException("Tablename of left jointable must be set");
          if (string.IsNullOrEmpty(rightTable.DbTable))
            throw new ArgumentException("Tablename of right jointable must be set");
          joinInfo.LeftTableName = leftTable.DbTable;
          joinInfo.RightTableName = rightTable.DbTable;

          joinInfo.LeftTableJoinFields.Clear();
          joinInfo.LeftTableJoinFields.Add("LOTRANSGUID");
          joinInfo.RightTableJoinFields.Clear();
          joinInfo.RightTableJoinFields.Add("G");
          return true;
        }
        throw new NotJoinableException(leftTable.TableNo, rightTable.TableNo);
      }
      return false;
    }

    /// <summary>
    /// A utrans cannot be joined to a catalog, so this pairing always throws.
    /// </summary>
    private bool Utr_Cat(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbUTrans && RightDefTable is DefDbObjCat)
        throw new NotJoinableException(LeftDefTable.TableNo, RightDefTable.TableNo);
      return false;
    }

    /// <summary>
    /// Two utrans tables cannot be joined directly, so this pairing always throws.
    /// </summary>
    private bool Utr_Utr(IJoinInfo joinInfo)
    {
      if (LeftDefTable is DefDbUTrans && RightDefTable is DefDbUTrans)
        throw new NotJoinableException(LeftDefTable.TableNo, RightDefTable.TableNo);
      return false;
    }

    /// <summary>
    /// Unlike Eval, a missing quoted last argument is an error here. For example, 'H' sets Hira to
    /// H and removes that argument.
    /// </summary>
    protected void SetHiraFromArguments(SqlFunction lhSqlFunction)
    {
      if (!lhSqlFunction.Arguments.Last().StartsWith("'"))
        throw new FunctionArgumentException(Name);
      Hira = lhSqlFunction.Arguments.Last().Trim('\'');
      lhSqlFunction.Arguments.RemoveAt(lhSqlFunction.ArgumentsCount - 1);
    }
  }
}
