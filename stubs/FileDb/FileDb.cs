// Stand-in for FileDb (namespace FileDbNs), a file database that no package registry here serves.
// It holds only the members that BibleReader calls, and it really reads its file and filters it.
//
// Its file format is its own plain text, not FileDb's: a header line of tab-separated Name:Type
// fields (Type is Int32 or String), then one tab-separated row per line. Values hold no tabs or
// line breaks, and blank lines are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FileDbNs
{
  public enum DataTypeEnum
  {
    Int32,
    String
  }

  public enum FolderLocEnum
  {
    Default
  }

  public class Field
  {
    internal readonly string Name;
    internal readonly DataTypeEnum DataType;
    internal readonly int Ordinal;

    public Field(string name, DataTypeEnum dataType, int ordinal)
    {
      Name = name;
      DataType = dataType;
      Ordinal = ordinal;
    }
  }

  public class Fields : List<Field>
  {
    public Fields(int capacity)
      : base(capacity)
    {
    }

    /// <summary>
    /// Field names match without regard to case.
    /// </summary>
    internal Field Lookup(string name)
    {
      Field field = Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
      if (field == null)
        throw new ArgumentException("No field named " + name);
      return field;
    }
  }

  /// <summary>
  /// One row: its values by field ordinal, read and written by field name.
  /// </summary>
  public class Record
  {
    private readonly Fields mFields;
    private readonly object[] mValues;

    public Record(Fields fields)
      : this(fields, null)
    {
    }

    /// <summary>
    /// Null values give a record whose values are all null.
    /// </summary>
    public Record(Fields fields, object[] values)
    {
      mFields = fields;
      mValues = values ?? new object[fields.Count];
    }

    public object this[string fieldName]
    {
      get { return mValues[mFields.Lookup(fieldName).Ordinal]; }
      set { mValues[mFields.Lookup(fieldName).Ordinal] = value; }
    }
  }

  public class Records : List<Record>
  {
    public Records(int capacity)
      : base(capacity)
    {
    }
  }

  public class Table : List<Record>
  {
  }

  public class FileDb
  {
    private Fields mFields;
    private List<Record> mRows;

    /// <summary>
    /// Reads the whole file. The stand-in never writes, so readOnly changes nothing, and the path
    /// is used as given (with '\' read as this system's folder separator).
    /// </summary>
    public void Open(string dbFileName, bool readOnly, FolderLocEnum folderLoc)
    {
      string[] lines = File.ReadAllLines(dbFileName.Replace('\\', Path.DirectorySeparatorChar));
      string[] header = lines[0].Split('\t');
      Fields fields = new Fields(header.Length);
      for (int i = 0; i < header.Length; i++)
      {
        string[] nameType = header[i].Split(':');
        fields.Add(new Field(nameType[0], (DataTypeEnum)Enum.Parse(typeof(DataTypeEnum), nameType[1]), i));
      }
      List<Record> rows = new List<Record>();
      for (int n = 1; n < lines.Length; n++)
      {
        if (lines[n].Length == 0)
          continue;
        string[] cells = lines[n].Split('\t');
        if (cells.Length != fields.Count)
          throw new FormatException(string.Format("{0}, line {1}: {2} values for {3} fields", dbFileName, n + 1, cells.Length, fields.Count));
        object[] values = new object[cells.Length];
        for (int i = 0; i < cells.Length; i++)
          values[i] = fields[i].DataType == DataTypeEnum.Int32 ? (object)int.Parse(cells[i], CultureInfo.InvariantCulture) : cells[i];
        rows.Add(new Record(fields, values));
      }
      mFields = fields;
      mRows = rows;
    }

    public void Close()
    {
      mFields = null;
      mRows = null;
    }

    /// <summary>
    /// The records that match the filter, in file order. With fieldList, each holds only those
    /// fields, in that order.
    /// </summary>
    public Table SelectRecords(Filter filter, string[] fieldList = null)
    {
      if (mRows == null)
        throw new InvalidOperationException("The database is not open");
      Fields fields = mFields;
      if (fieldList != null)
      {
        fields = new Fields(fieldList.Length);
        foreach (string name in fieldList)
          fields.Add(new Field(name, mFields.Lookup(name).DataType, fields.Count));
      }
      Table table = new Table();
      foreach (Record row in mRows)
      {
        if (filter.Matches(row))
          table.Add(fieldList == null ? row : new Record(fields, fieldList.Select(name => row[name]).ToArray()));
      }
      return table;
    }
  }

  /// <summary>
  /// What FileDb.SelectRecords takes: a FilterExpression or a FilterExpressionGroup.
  /// </summary>
  public abstract class Filter
  {
    internal abstract bool Matches(Record record);
  }

  /// <summary>
  /// One comparison of a field with a value (= &lt;&gt; != &lt; &lt;= &gt; &gt;=), or with every value
  /// of another table's field (IN).
  /// Int32 fields compare as numbers, String fields as ordinal text.
  /// </summary>
  public class FilterExpression : Filter
  {
    private readonly string mField;
    private readonly string mOperator;
    private readonly object[] mValues;

    internal FilterExpression(string field, string op, object[] values)
    {
      mField = field;
      mOperator = op;
      mValues = values;
    }

    /// <summary>
    /// Parses one comparison, such as BookID=43 or [Name] &lt;&gt; 'Acts'.
    /// </summary>
    public static FilterExpression Parse(string expression)
    {
      FilterParser parser = new FilterParser(expression);
      FilterExpression result = parser.Comparison();
      parser.End();
      return result;
    }

    /// <summary>
    /// Matches fieldName against every value of tableFieldName in table.
    /// </summary>
    public static FilterExpression CreateInExpressionFromTable(string fieldName, Table table, string tableFieldName)
    {
      return new FilterExpression(fieldName, "IN", table.Select(r => r[tableFieldName]).ToArray());
    }

    internal override bool Matches(Record record)
    {
      object value = record[mField];
      if (mOperator == "IN")
        return mValues.Any(v => Compare(value, v) == 0);
      int c = Compare(value, mValues[0]);
      switch (mOperator)
      {
        case "=": return c == 0;
        case "<>":
        case "!=": return c != 0;
        case "<": return c < 0;
        case "<=": return c <= 0;
        case ">": return c > 0;
        default: return c >= 0;
      }
    }

    private static int Compare(object value, object other)
    {
      if (value is int)
        return ((int)value).CompareTo(Convert.ToInt32(other, CultureInfo.InvariantCulture));
      return string.CompareOrdinal(Convert.ToString(value, CultureInfo.InvariantCulture), Convert.ToString(other, CultureInfo.InvariantCulture));
    }
  }

  /// <summary>
  /// Comparisons joined by AND and OR, with parentheses; AND binds tighter than OR.
  /// </summary>
  public class FilterExpressionGroup : Filter
  {
    private readonly bool mAnd;
    private readonly List<Filter> mParts;

    internal FilterExpressionGroup(bool and, List<Filter> parts)
    {
      mAnd = and;
      mParts = parts;
    }

    public static FilterExpressionGroup Parse(string expression)
    {
      FilterParser parser = new FilterParser(expression);
      Filter result = parser.Or();
      parser.End();
      return result as FilterExpressionGroup ?? new FilterExpressionGroup(true, new List<Filter> { result });
    }

    internal override bool Matches(Record record)
    {
      return mAnd ? mParts.All(f => f.Matches(record)) : mParts.Any(f => f.Matches(record));
    }
  }

  internal class FilterParser
  {
    private static readonly string[] sOperators = { "=", "<>", "!=", "<", "<=", ">", ">=" };
    private const string SINGLE = "()";
    private const string OPERATOR_CHARS = "=<>!";

    private readonly string mText;
    private readonly List<string> mTokens = new List<string>();
    private int mPos;

    /// <summary>
    /// Tokens: ( ) operators, quoted text (kept with its quotes), [bracketed names] and words.
    /// </summary>
    internal FilterParser(string text)
    {
      mText = text;
      int i = 0;
      while (i < text.Length)
      {
        char c = text[i];
        int start = i;
        if (char.IsWhiteSpace(c))
        {
          i++;
          continue;
        }
        if (SINGLE.IndexOf(c) >= 0)
          i++;
        else if (c == '\'' || c == '"' || c == '[')
        {
          i = text.IndexOf(c == '[' ? ']' : c, i + 1);
          if (i < 0)
            throw Error("unclosed " + c);
          i++;
        }
        else if (OPERATOR_CHARS.IndexOf(c) >= 0)
        {
          while (i < text.Length && OPERATOR_CHARS.IndexOf(text[i]) >= 0)
            i++;
        }
        else
        {
          while (i < text.Length && !char.IsWhiteSpace(text[i]) && (SINGLE + OPERATOR_CHARS + "'\"[").IndexOf(text[i]) < 0)
            i++;
        }
        mTokens.Add(text.Substring(start, i - start));
      }
    }

    private FormatException Error(string what)
    {
      return new FormatException("Invalid filter expression (" + what + "): " + mText);
    }

    private string Peek()
    {
      return mPos < mTokens.Count ? mTokens[mPos] : null;
    }

    private string Next()
    {
      string token = Peek();
      if (token == null)
        throw Error("unexpected end");
      mPos++;
      return token;
    }

    private bool Accept(string word)
    {
      if (!string.Equals(Peek(), word, StringComparison.OrdinalIgnoreCase))
        return false;
      mPos++;
      return true;
    }

    private void Expect(string word)
    {
      if (!Accept(word))
        throw Error("expected " + word);
    }

    internal void End()
    {
      if (Peek() != null)
        throw Error("unexpected " + Peek());
    }

    internal Filter Or()
    {
      List<Filter> parts = new List<Filter> { And() };
      while (Accept("OR"))
        parts.Add(And());
      return parts.Count == 1 ? parts[0] : new FilterExpressionGroup(false, parts);
    }

    private Filter And()
    {
      List<Filter> parts = new List<Filter> { Primary() };
      while (Accept("AND"))
        parts.Add(Primary());
      return parts.Count == 1 ? parts[0] : new FilterExpressionGroup(true, parts);
    }

    private Filter Primary()
    {
      if (!Accept("("))
        return Comparison();
      Filter inner = Or();
      Expect(")");
      return inner;
    }

    internal FilterExpression Comparison()
    {
      string field = Next().Trim('[', ']');
      string op = Next();
      if (Array.IndexOf(sOperators, op) < 0)
        throw Error("unknown operator " + op);
      return new FilterExpression(field, op, new[] { Value() });
    }

    private object Value()
    {
      string token = Next();
      if (token.Length >= 2 && (token[0] == '\'' || token[0] == '"'))
        return token.Substring(1, token.Length - 2);
      if (SINGLE.IndexOf(token[0]) >= 0 || OPERATOR_CHARS.IndexOf(token[0]) >= 0)
        throw Error("expected a value but found " + token);
      return token;
    }
  }
}
