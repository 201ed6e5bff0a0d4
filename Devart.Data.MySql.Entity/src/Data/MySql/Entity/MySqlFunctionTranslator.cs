/*
 * Turns Entity Framework command trees into MySQL SQL text and returns it as a MySqlCommand
 * wrapped in MySqlCommandDecorator. GenerateSqlAndCommand is the entry point. For query trees it
 * builds the parameters here and gets the text from a new translator's GenerateSql. For insert,
 * update, delete and function trees it hands the work to MySqlModificationCommandBuilder. While a
 * query is generated, the Visit overrides and the handlers filled in by RegisterFunctions write
 * MySQL-specific SQL from the already translated argument text. Skip and Limit fold their values
 * into the single LimitData of a MySqlFragmentSql.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Data.Common.CommandTrees;
using Devart.Common;
using Devart.Data.MySql;
using Devart.Common.Entity;

namespace Devart.Data.MySql.Entity
{
  internal partial class MySqlFunctionTranslator : EntitySqlGenerator
  {
    /// <summary>
    /// Created on the first GetInstance call; GenerateSqlAndCommand builds a new translator for
    /// each query instead of using it.
    /// </summary>
    private static MySqlFunctionTranslator _instance;

    public MySqlFunctionTranslator()
    {
    }

    internal static MySqlFunctionTranslator GetInstance()
    {
      if (_instance == null)
        _instance = new MySqlFunctionTranslator();
      return _instance;
    }

    /// <summary>
    /// Casts parameters by setting the parameter's MySQL type from the EDM type usage instead of
    /// writing cast text. The downcast requires a MySqlParameter.
    /// </summary>
    protected override void WriteParameterCast(DbParameterBase parameter, TypeUsage usage)
    {
      MySqlTypeMap.SetupParameterMySqlType((MySqlParameter)parameter, usage);
    }

    protected override void RegisterFunctions()
    {
      // Functions that only need a rename go in CanonicalFunctionNames, for example tolower
      // becomes LOWER(x). Functions whose arguments must be reordered or wrapped get a handler in
      // FunctionTranslators. Keys are the lowercase canonical names.
      CanonicalFunctionNames = new Dictionary<string, string>();
      CanonicalFunctionNames.Add("tolower", "LOWER");
      CanonicalFunctionNames.Add("toupper", "UPPER");

      FunctionTranslators = new Dictionary<string, FunctionHandler>();
      FunctionTranslators.Add("indexof", HandleFunctionIndexOf);
      FunctionTranslators.Add("currentdatetime", HandleFunctionCurrentDateTime);
      FunctionTranslators.Add("currentutcdatetime", HandleFunctionCurrentUtcDateTime);

      FunctionTranslators.Add("bitwiseand", HandleFunctionBitwiseAnd);
      FunctionTranslators.Add("bitwiseor", HandleFunctionBitwiseOr);
      FunctionTranslators.Add("bitwisexor", HandleFunctionBitwiseXor);
      FunctionTranslators.Add("bitwisenot", HandleFunctionBitwiseNot);
      FunctionTranslators.Add("millisecond", HandleFunctionMilliSecond);

    }

    /// <summary>
    /// Two arguments map to INSTR(haystack, needle), so the canonical argument order is swapped.
    /// Three map to LOCATE(needle, haystack, start), which gives the position in the whole string
    /// (0 if not found). Any other argument count leaves the unclosed text "INSTR(".
    /// </summary>
    FragmentSql HandleFunctionIndexOf(EntitySqlGenerator sqlgen, DbFunctionExpression e)
    {
      SqlBuilder result = new SqlBuilder();
      result.Append(e.Arguments.Count == 3 ? "LOCATE(" : "INSTR(");

      if (e.Arguments.Count == 2)
      {
        result.Append(e.Arguments[1].Accept(sqlgen));
        result.Append(", ");
        result.Append(e.Arguments[0].Accept(sqlgen));
        result.Append(")");
      }
      else if (e.Arguments.Count == 3)
      {
        // For example, LOCATE('o', 'carol', 3) gives 4, and 0 from start 5.
        result.Append(e.Arguments[0].Accept(sqlgen));
        result.Append(", ");
        result.Append(e.Arguments[1].Accept(sqlgen));
        result.Append(", ");
        result.Append(e.Arguments[2].Accept(sqlgen));
        result.Append(")");
      }

      return result;
    }

    FragmentSql HandleFunctionCurrentDateTime(EntitySqlGenerator sqlgen, DbFunctionExpression e)
    {
      SqlBuilder result = new SqlBuilder();
      // NOW() is evaluated on the server in the session time zone, not from the client clock.
      result.Append("NOW()");
      return result;
    }

    FragmentSql HandleFunctionCurrentUtcDateTime(EntitySqlGenerator sqlgen, DbFunctionExpression e)
    {
      SqlBuilder result = new SqlBuilder();
      // UTC_TIMESTAMP() gives UTC whatever the session time zone is.
      result.Append("UTC_TIMESTAMP()");
      return result;
    }

    /// <summary>
    /// MySQL's bit operators work on unsigned 64-bit values, so the results are cast back to signed
    /// integers: ~5 is -6, not 18446744073709551610.
    /// </summary>
    FragmentSql HandleFunctionBitwiseAnd(EntitySqlGenerator sqlgen, DbFunctionExpression e)
    {
      SqlBuilder result = new SqlBuilder();

      // The inner parentheses make the whole operation the operand of CAST, for example 6 & 3
      // becomes CAST((6 & 3) AS SIGNED), which is 2.
      result.Append("CAST((");
      result.Append(e.Arguments[0].Accept(sqlgen));
      result.Append(" & ");
      result.Append(e.Arguments[1].Accept(sqlgen));
      result.Append(") AS SIGNED)");

      return result;
    }

    FragmentSql HandleFunctionBitwiseOr(EntitySqlGenerator sqlgen, DbFunctionExpression e)
    {
      SqlBuilder result = new SqlBuilder();

      result.Append("CAST((");
      result.Append(e.Arguments[0].Accept(sqlgen));
      result.Append(" | ");
      result.Append(e.Arguments[1].Accept(sqlgen));
      result.Append(") AS SIGNED)");

      return result;
    }

    FragmentSql HandleFunctionBitwiseXor(EntitySqlGenerator sqlgen, DbFunctionExpression e)
    {
      SqlBuilder result = new SqlBuilder();

      result.Append("CAST((");
      result.Append(e.Arguments[0].Accept(sqlgen));
      result.Append(" ^ ");
      result.Append(e.Arguments[1].Accept(sqlgen));
      result.Append(") AS SIGNED)");

      return result;
    }

    FragmentSql HandleFunctionBitwiseNot(EntitySqlGenerator sqlgen, DbFunctionExpression e)
    {
      SqlBuilder result = new SqlBuilder();

      result.Append("CAST(( ~ ");
      result.Append(e.Arguments[0].Accept(sqlgen));
      result.Append(") AS SIGNED)");

      return result;
    }    

    /// <summary>
    /// MICROSECOND returns 0..999999, so the integer division by 1000 gives milliseconds: 999999
    /// gives 999.
    /// </summary>
    FragmentSql HandleFunctionMilliSecond(EntitySqlGenerator sqlgen, DbFunctionExpression e)
    {
      SqlBuilder result = new SqlBuilder();
      // The outer parentheses make the DIV result one operand for whatever SQL surrounds it,
      // giving (MICROSECOND(x) DIV 1000).
      result.Append("(");

      result.Append("MICROSECOND(");
      result.Append(e.Arguments[0].Accept(sqlgen));
      result.Append(") DIV 1000)");

      return result;
    }

    public override FragmentSql Visit(DbApplyExpression e)
    {
      // MySQL has no APPLY. Both apply kinds throw NotSupportedException with the operator's name,
      // and any other kind throws ArgumentException.
      string apply;
      if (e.ExpressionKind == DbExpressionKind.OuterApply)
        apply = "OUTER APPLY";
      else if (e.ExpressionKind == DbExpressionKind.CrossApply)
        apply = "CROSS APPLY";
      else
        throw new ArgumentException(string.Format("Unexpected expression kind '{0}'", e.ExpressionKind));
      throw new NotSupportedException(string.Format("{0} is not supported by MySQL", apply));
    }

    public override FragmentSql Visit(DbConstantExpression e)
    {
      PrimitiveTypeKind typeKind;
      SqlBuilder result = new SqlBuilder();

      // Constants whose result type is not primitive are rejected.
      if (!e.ResultType.GetTypeKind(out typeKind))
        throw new NotSupportedException();

      switch (typeKind)
      {
        // A TimeSpan is written as days, then h:m:s and three-digit milliseconds, and cast to
        // TIME. For example, 1 day 2:03:04.005 gives "1 2:3:4.005". Every other primitive kind is
        // left to the base generator.
        case PrimitiveTypeKind.Time:
          result.Append("cast(");
          TimeSpan ts = (TimeSpan)e.Value;
          result.Append(GetTextConverter(string.Format("{0} {1}:{2}:{3}.{4:D3}", ts.Days, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds)));
          result.Append(" as time)");
          break;
        default:
          return base.Visit(e);
      }

      return result;
    }

    internal DbCommand GenerateSqlAndCommand(DbCommandTree tree, DbConnection connection, DbProviderManifest manifest)
    {
      if (tree == null)
        throw new ArgumentNullException("tree");

      // Creating the command through the connection gives the provider's own command type. The
      // connection is then cleared, so the returned command is not bound to it.
      var command = (connection != null) ? (MySqlCommand)connection.CreateCommand() : new MySqlCommand();
      command.Connection = null;
      command.FetchAll = true;
      command.CommandType = CommandType.Text;

      List<string> columns = null;
      List<Type> columnTypes = null;

      if ((tree is DbQueryCommandTree))
      {
        foreach (var param in tree.Parameters)
        {
          var p = new MySqlParameter();
          var paramTypeUsage = param.Value;
          // Guid parameters are typed VarChar, which matches ToQuery casting Guid values to char.
          // Because base.SetParameterType is skipped here, name, direction and nullability are set
          // by hand. Every other parameter is typed by the base.
          if (paramTypeUsage.IsPrimitiveType(PrimitiveTypeKind.Guid))
          {
            p.ParameterName = param.Key;
            p.Direction = ParameterDirection.Input;
            p.IsNullable = paramTypeUsage.IsNullable();
            p.MySqlType = MySqlType.VarChar;
          }
          else
            base.SetParameterType(p, param);

          command.Parameters.Add(p);
        }

        // columns receives the result column names produced during generation and goes to the
        // decorator along with the query's column types.
        command.CommandText = new MySqlFunctionTranslator().GenerateSql((DbQueryCommandTree)tree, out columns);
        // Queries hand the decorator their result column names and types; modification commands
        // (below) hand it the returning column types only.
        return new MySqlCommandDecorator(command, columns, EntitySqlGenerator.GetColumnTypes(((DbQueryCommandTree)tree).Query));
      }
      else
      {
        // The builder writes text and parameters straight into command. Only update and insert
        // trees with a Returning clause record column types. Delete and function trees leave
        // columnTypes null.
        MySqlModificationCommandBuilder generator = new MySqlModificationCommandBuilder();

        if (tree is DbUpdateCommandTree)
        {
          DbUpdateCommandTree ut = (DbUpdateCommandTree)tree;

          if (ut.Returning != null)
            columnTypes = EntitySqlGenerator.GetColumnTypes(ut.Returning);

          generator.GenerateSql(ut, command, manifest);
        }
        else if (tree is DbInsertCommandTree)
        {
          DbInsertCommandTree it = (DbInsertCommandTree)tree;
  
          if (it.Returning != null)
            columnTypes = EntitySqlGenerator.GetColumnTypes(it.Returning);

          generator.GenerateSql(it, command, manifest);
        }
        else if (tree is DbDeleteCommandTree)
        {
          generator.GenerateSql((DbDeleteCommandTree)tree, command, manifest);
        }
        else if (tree is DbFunctionCommandTree)
        {
          generator.GenerateSql((DbFunctionCommandTree)tree, command, manifest);
        }
        else
        {
          // Any other tree type has no SQL form here.
          throw new NotSupportedException(string.Format("CommandTree type {0} is not supported.", tree.GetType().FullName));
        }

        return new MySqlCommandDecorator(command, null, columnTypes);
      }
    }

    public override FragmentSql Visit(DbSkipExpression e)
    {
      DistinctData outerDistinctData;
      // If the processed input cannot take a LIMIT clause of this kind, it is wrapped in one more
      // select level before the sort keys and offset are added.
      MySqlFragmentSql select = (MySqlFragmentSql)ProcessArgument(e.Input.Expression, e.Input.VariableName, e.Input.VariableType, out outerDistinctData);
      if (!IsCompatibleWithLimitExpression(select, e.ExpressionKind))
        select = (MySqlFragmentSql)ProcessArgument(select, e.Input.VariableName, e.Input.VariableType, out outerDistinctData);
      // The offset counts rows in the order of the Skip's own sort keys.
      PostprocessArgument(select, e.Input.VariableName, outerDistinctData, true);
      AddSortKeys(select, e.SortOrder);

      LimitData limitData;

      // The skip count becomes the offset, and a limit already on the select is kept. For example,
      // an existing LIMIT 10 with Skip 5 gives LimitData(5, 10).
      if (select.Limit == null)
        limitData = new LimitData(GetTextConverter(e.Count), null);
      else
        limitData = new LimitData(GetTextConverter(e.Count), select.Limit.Limit);

      select.Limit = limitData;

      return select;
    }

    public override FragmentSql Visit(DbLimitExpression e)
    {
      // Limit adds no sort keys. If the input cannot take a limit, it is wrapped under the alias
      // "top".
      MySqlFragmentSql select = (MySqlFragmentSql)ProcessArgument(e.Argument, false);
      DistinctData outerDistinctData;

      if (!IsCompatibleWithLimitExpression(select, e.ExpressionKind))
      {
        var typeUsage = e.Argument.ResultType.GetMetadata();
        select = (MySqlFragmentSql)ProcessArgument(select, "top", typeUsage, out outerDistinctData);
        PostprocessArgument(select, "top", outerDistinctData, false);
      }

      LimitData limitData;

      // An offset already set by Skip is kept. For example, Skip 5 then Take 10 gives LimitData(5,
      // 10), so the offset applies before the count.
      if (select.Limit == null)
        limitData = new LimitData(null, GetTextConverter(e.Limit));
      else
        limitData = new LimitData(select.Limit.Offset, GetTextConverter(e.Limit));

      select.Limit = limitData;

      return select;
    }

    /// <summary>
    /// Every fragment the base creates is a MySqlFragmentSql, which is why the Visit overrides can
    /// cast to it and read Limit.
    /// </summary>
    protected override FragmentSql CreateFragmentSql()
    {
      return new MySqlFragmentSql();
    }

    internal override string QuoteIdentifier(string name)
    {
      return Data.MySql.MySqlDataAdapter.QuoteIdentifier(name);
    }

    protected override void ToQuery(SqlBuilder p, object value, TypeUsage overridingType)
    {
      // Wraps value as " cast(value as type)". The target type is taken from overridingType, not
      // from the value.
      PrimitiveType targetType = (PrimitiveType)overridingType.EdmType;
      bool isBinary = false;
      string suffix = null;

      switch (targetType.PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.Binary:
          isBinary = true;
          goto case PrimitiveTypeKind.String;
        case PrimitiveTypeKind.String:
          // Lengths over 65536 drop the length. For example, a max length of 100 gives " as
          // char(100))", or " as binary(100))" for binary.
          int maxLength = 65537;
          overridingType.GetMaxLength(out maxLength);
          suffix = string.Format(" as {0}{1})", (isBinary ? "binary" : "char"), 
            (maxLength > 65536 ? "" : "(" + maxLength + ")"));
          break;
        case PrimitiveTypeKind.Time:
          suffix = " as time)";
          break;
        case PrimitiveTypeKind.DateTime:
          suffix = " as datetime)";
          break;
        case PrimitiveTypeKind.Double:
        case PrimitiveTypeKind.Single:
          suffix = " as double)";
          break;
        case PrimitiveTypeKind.Decimal:
          suffix = " as decimal)";
          break;
        case PrimitiveTypeKind.SByte:
        case PrimitiveTypeKind.Int16:
        case PrimitiveTypeKind.Int32:
        case PrimitiveTypeKind.Int64:
          suffix = " as signed)";
          break;
        case PrimitiveTypeKind.Boolean:
          // Booleans are normalised, so any nonzero value becomes 1: 5 gives if(cast(5 as
          // signed)=0, 0, 1), which is 1, and 0 stays 0.
          p.Append("if(cast(");
          p.Append(value);
          p.Append(" as signed)=0, 0, 1)");
          return;
        case PrimitiveTypeKind.Byte:
          // Byte is unsigned (0..255), so it casts to unsigned. SByte is grouped with the signed
          // integers.
          suffix = " as unsigned)";
          break;
        case PrimitiveTypeKind.Guid:
          suffix = " as char)";
          break;
      }

      p.Append(" cast(");
      p.Append(value);
      p.Append(suffix);
    }
  }
}
