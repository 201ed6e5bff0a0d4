// Stand-in for the MySQL data provider runtime's SQL parser, as far as the web data source uses
// it: one SELECT (or UNION of SELECTs) is split into its head, select options, body, ORDER BY,
// LIMIT and locking tail; ToString gives the text back with the replaced clauses.
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Common;

namespace Devart.Common
{
  [Flags]
  public enum ParserBehavior
  {
    None = 0,
    DoForceQuery = 1,
    CalculateOutput = 2
  }
}

namespace Devart.Data.MySql
{
  [Flags]
  public enum MySqlSelectOption
  {
    None = 0,
    All = 1,
    Distinct = 2,
    DistinctRow = 4,
    HighPriority = 8,
    StraightJoin = 0x10,
    SqlSmallResult = 0x20,
    SqlBigResult = 0x40,
    SqlBufferResult = 0x80,
    SqlCache = 0x100,
    SqlNoCache = 0x200,
    SqlCalcFoundRows = 0x400
  }

  public class MySqlSelectLimit
  {
    public MySqlSelectLimit(int offset, int count)
    {
      Offset = offset;
      Count = count;
    }

    public int Offset { get; private set; }

    public int Count { get; private set; }

    public override string ToString()
    {
      return "LIMIT " + Offset + ", " + Count;
    }
  }

  public class MySqlOrderByList
  {
    private readonly List<string> items = new List<string>();

    public int Count { get { return items.Count; } }

    public void Add(string expression, bool descending)
    {
      items.Add(descending ? expression + " DESC" : expression);
    }

    public void Clear()
    {
      items.Clear();
    }

    public override string ToString()
    {
      return string.Join(", ", items);
    }
  }

  public class MySqlSelectStatement
  {
    private static readonly string[] OptionWords = { "ALL", "DISTINCT", "DISTINCTROW", "HIGH_PRIORITY", "STRAIGHT_JOIN",
      "SQL_SMALL_RESULT", "SQL_BIG_RESULT", "SQL_BUFFER_RESULT", "SQL_CACHE", "SQL_NO_CACHE", "SQL_CALC_FOUND_ROWS" };

    private string head;
    private string optionsText;
    private MySqlSelectOption parsedOptions;
    private string body;
    private string limitText;
    private string tail;
    private MySqlSelectLimit limit;

    private MySqlSelectStatement()
    {
      OrderBy = new MySqlOrderByList();
    }

    public MySqlOrderByList OrderBy { get; private set; }

    public MySqlSelectOption SelectOptions { get; set; }

    public MySqlSelectLimit Limit
    {
      get { return limit; }
      set { limit = value; limitText = null; }
    }

    /// <summary>
    /// behavior is never read. Limit stays null even when the text has a LIMIT clause, and ORDER BY
    /// becomes one item that holds the whole clause however many keys it lists, where a full parse
    /// gives one item per key.
    /// </summary>
    public static MySqlSelectStatement Parse(string sql, ParserBehavior behavior)
    {
      var words = Words(sql ?? "");
      if (words.Count == 0 || !IsWord(sql, words[0], "SELECT"))
        throw new ArgumentException("The text is not a SELECT statement.", "sql");
      var statement = new MySqlSelectStatement();
      int optionsStart = words[0].Item1 + words[0].Item2, optionsEnd = optionsStart, i = 1;
      for (; i < words.Count && words[i].Item3 == 0; i++)
      {
        int option = Array.FindIndex(OptionWords, word => IsWord(sql, words[i], word));
        if (option < 0)
          break;
        statement.parsedOptions |= (MySqlSelectOption)(1 << option);
        optionsEnd = words[i].Item1 + words[i].Item2;
      }
      int order = -1, limitStart = -1, tailStart = -1;
      for (; i < words.Count && tailStart < 0; i++)
      {
        var word = words[i];
        string next = i + 1 < words.Count ? sql.Substring(words[i + 1].Item1, words[i + 1].Item2).ToUpperInvariant() : null;
        if (word.Item3 != 0)
          continue;
        if (IsWord(sql, word, "UNION"))
          order = limitStart = -1;
        else if (IsWord(sql, word, "ORDER") && next == "BY")
          order = i;
        else if (IsWord(sql, word, "LIMIT"))
          limitStart = word.Item1;
        else if (word.Item2 == 1 && sql[word.Item1] == ';' || IsWord(sql, word, "PROCEDURE")
          || IsWord(sql, word, "FOR") && next == "UPDATE" || IsWord(sql, word, "LOCK") && next == "IN"
          || IsWord(sql, word, "INTO") && (order >= 0 || limitStart >= 0))
          tailStart = word.Item1;
      }
      int end = tailStart < 0 ? sql.Length : tailStart;
      int bodyEnd = Math.Min(end, limitStart < 0 ? end : limitStart);
      if (order >= 0)
      {
        int orderText = words[order + 1].Item1 + words[order + 1].Item2;
        statement.OrderBy.Add(sql.Substring(orderText, bodyEnd - orderText).Trim(), false);
        bodyEnd = words[order].Item1;
      }
      statement.head = sql.Substring(0, optionsStart);
      statement.optionsText = sql.Substring(optionsStart, optionsEnd - optionsStart);
      statement.SelectOptions = statement.parsedOptions;
      statement.body = sql.Substring(optionsEnd, bodyEnd - optionsEnd).TrimEnd();
      statement.limitText = limitStart < 0 ? null : sql.Substring(limitStart, end - limitStart).Trim();
      statement.tail = tailStart < 0 ? null : sql.Substring(tailStart).Trim();
      return statement;
    }

    public override string ToString()
    {
      var text = new StringBuilder(head);
      if (SelectOptions == parsedOptions)
        text.Append(optionsText);
      else
        for (int i = 0; i < OptionWords.Length; i++)
          if ((SelectOptions & (MySqlSelectOption)(1 << i)) != 0)
            text.Append(' ').Append(OptionWords[i]);
      text.Append(body);
      if (OrderBy.Count > 0)
        text.Append(" ORDER BY ").Append(OrderBy);
      string limitClause = limit != null ? limit.ToString() : limitText;
      if (limitClause != null)
        text.Append(' ').Append(limitClause);
      if (tail != null)
        text.Append(tail == ";" ? "" : " ").Append(tail);
      return text.ToString();
    }

    private static bool IsWord(string sql, Tuple<int, int, int> word, string keyword)
    {
      return word.Item2 == keyword.Length && string.Compare(sql, word.Item1, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) == 0;
    }

    // Words (but names after '.', ':' or '@') and ';' outside quotes and comments, as (start,
    // length, parenthesis depth).
    private static List<Tuple<int, int, int>> Words(string sql)
    {
      var words = new List<Tuple<int, int, int>>();
      int depth = 0, i = 0;
      while (i < sql.Length)
      {
        char c = sql[i];
        int end = MySqlCommand.SkipQuotedOrComment(sql, i);
        if (end >= 0)
        {
          i = end;
          continue;
        }
        end = i + 1;
        if (char.IsLetterOrDigit(c) || c == '_' || c == '$')
        {
          while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_' || sql[end] == '$'))
            end++;
          if (i == 0 || ".:@".IndexOf(sql[i - 1]) < 0)
            words.Add(Tuple.Create(i, end - i, depth));
        }
        else if (c == '(')
          depth++;
        else if (c == ')')
          depth--;
        else if (c == ';')
          words.Add(Tuple.Create(i, 1, depth));
        i = end;
      }
      return words;
    }
  }
}
