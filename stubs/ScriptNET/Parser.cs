// Stand-in for the ScriptNET engine, which no package registry here serves. See Script.cs.
//
// The language: statements ending in ';', { } blocks, assignment, if (...) ... else ...,
// foreach (name in expr) ..., return expr; string and number literals, true, false and null;
// names from the context; member access, method calls and indexing on .NET objects by
// reflection; + - * / %, comparisons, == !=, && || !, unary minus, parentheses and // comments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ScriptNET.Runtime;

namespace ScriptNET
{
  /// <summary>
  /// A parsed expression: Get reads its value, and Set, for a name, assigns one.
  /// </summary>
  internal class Expr
  {
    internal readonly Func<ScriptContext, object> Get;
    internal readonly Action<ScriptContext, object> Set;

    internal Expr(Func<ScriptContext, object> get, Action<ScriptContext, object> set = null)
    {
      Get = get;
      Set = set;
    }
  }

  internal class Token
  {
    internal char Kind;   // 'n' number, 's' string, 'i' name, 'p' punctuation, 'e' end
    internal string Text;
    internal object Value;
    internal int Line;
  }

  /// <summary>
  /// Turns script text into delegates, reporting the line of any syntax error.
  /// </summary>
  internal class Parser
  {
    private static readonly string[] sOperators = { "==", "!=", "<=", ">=", "&&", "||" };
    private const string PUNCTUATION = "{}()[];,.=<>+-*/%!";

    private readonly List<Token> mTokens = new List<Token>();
    private int mPos;

    internal Parser(string code)
    {
      Tokenize(code);
    }

    #region tokens

    private void Tokenize(string s)
    {
      int i = 0, line = 1;
      while (i < s.Length)
      {
        char c = s[i];
        Token t = new Token { Line = line };
        if (c == '\n')
        {
          line++;
          i++;
          continue;
        }
        if (char.IsWhiteSpace(c))
        {
          i++;
          continue;
        }
        if (c == '/' && i + 1 < s.Length && s[i + 1] == '/')
        {
          while (i < s.Length && s[i] != '\n')
            i++;
          continue;
        }
        int start = i;
        if (char.IsDigit(c))
        {
          while (i < s.Length && (char.IsDigit(s[i]) || (s[i] == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1]))))
            i++;
          t.Kind = 'n';
          t.Text = s.Substring(start, i - start);
          long whole;
          if (t.Text.Contains("."))
            t.Value = double.Parse(t.Text, CultureInfo.InvariantCulture);
          else if (long.TryParse(t.Text, out whole))
            t.Value = whole >= int.MinValue && whole <= int.MaxValue ? (object)(int)whole : whole;
          else
            throw ScriptException.At(line, "Number too large: " + t.Text);
        }
        else if (char.IsLetter(c) || c == '_')
        {
          while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_'))
            i++;
          t.Kind = 'i';
          t.Text = s.Substring(start, i - start);
        }
        else if (c == '"' || c == '\'')
        {
          StringBuilder sb = new StringBuilder();
          for (i++; ; i++)
          {
            if (i >= s.Length)
              throw ScriptException.At(t.Line, "Unterminated string");
            if (s[i] == c)
              break;
            if (s[i] == '\n')
              line++;
            if (s[i] == '\\' && i + 1 < s.Length)
            {
              i++;
              int k = "nrt0".IndexOf(s[i]);
              sb.Append(k < 0 ? s[i] : "\n\r\t\0"[k]);
            }
            else
              sb.Append(s[i]);
          }
          i++;
          t.Kind = 's';
          t.Value = t.Text = sb.ToString();
        }
        else
        {
          string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
          if (Array.IndexOf(sOperators, two) >= 0)
            i += 2;
          else if (PUNCTUATION.IndexOf(c) >= 0)
            i++;
          else
            throw ScriptException.At(line, "Unexpected character '" + c + "'");
          t.Kind = 'p';
          t.Text = s.Substring(start, i - start);
        }
        mTokens.Add(t);
      }
      mTokens.Add(new Token { Kind = 'e', Text = "end of script", Line = line });
    }

    private Token Peek()
    {
      return mTokens[mPos];
    }

    private Token Next()
    {
      Token t = mTokens[mPos];
      if (t.Kind != 'e')
        mPos++;
      return t;
    }

    /// <summary>
    /// True when the next token is the given punctuation or keyword.
    /// </summary>
    private bool At(string text)
    {
      Token t = Peek();
      return (t.Kind == 'p' || t.Kind == 'i') && t.Text == text;
    }

    private bool Accept(string text)
    {
      if (!At(text))
        return false;
      Next();
      return true;
    }

    private Token Expect(string text)
    {
      Token t = Peek();
      if (!At(text))
        throw ScriptException.At(t.Line, "Expected '" + text + "' but found '" + t.Text + "'");
      return Next();
    }

    private string ExpectName()
    {
      Token t = Next();
      if (t.Kind != 'i')
        throw ScriptException.At(t.Line, "Expected a name but found '" + t.Text + "'");
      return t.Text;
    }

    #endregion

    #region statements

    internal Func<ScriptContext, object> ParseProgram()
    {
      List<Func<ScriptContext, object>> list = new List<Func<ScriptContext, object>>();
      while (Peek().Kind != 'e')
        list.Add(Statement());
      return Sequence(list);
    }

    private static Func<ScriptContext, object> Sequence(List<Func<ScriptContext, object>> list)
    {
      return c =>
      {
        object last = null;
        foreach (Func<ScriptContext, object> statement in list)
        {
          last = statement(c);
          if (c.Returning)
            break;
        }
        return last;
      };
    }

    private Func<ScriptContext, object> Statement()
    {
      Token t = Peek();
      if (Accept("{"))
      {
        List<Func<ScriptContext, object>> list = new List<Func<ScriptContext, object>>();
        while (!Accept("}"))
        {
          if (Peek().Kind == 'e')
            throw ScriptException.At(t.Line, "Block is not closed with '}'");
          list.Add(Statement());
        }
        return Sequence(list);
      }
      if (Accept(";"))
        return c => null;
      if (Accept("if"))
      {
        Expect("(");
        Expr condition = Expression();
        Expect(")");
        Func<ScriptContext, object> then = Statement();
        Func<ScriptContext, object> otherwise = Accept("else") ? Statement() : c => null;
        return c => Binder.IsTrue(condition.Get(c)) ? then(c) : otherwise(c);
      }
      if (Accept("foreach"))
      {
        Expect("(");
        string name = ExpectName();
        Expect("in");
        Expr source = Expression();
        Expect(")");
        Func<ScriptContext, object> body = Statement();
        return c =>
        {
          IEnumerable items = source.Get(c) as IEnumerable;
          if (items == null)
            throw ScriptException.At(t.Line, "foreach needs a collection");
          object last = null;
          foreach (object item in items)
          {
            c.SetItem(name, item);
            last = body(c);
            if (c.Returning)
              break;
          }
          return last;
        };
      }
      if (Accept("return"))
      {
        Expr value = At(";") ? null : Expression();
        Expect(";");
        return c =>
        {
          object result = value == null ? null : value.Get(c);
          c.Returning = true;
          return result;
        };
      }
      Expr e = Expression();
      Expect(";");
      return e.Get;
    }

    #endregion

    #region expressions

    private Expr Expression()
    {
      Expr left = Binary(0);
      if (!At("="))
        return left;
      int line = Next().Line;
      Expr right = Expression();
      if (left.Set == null)
        throw ScriptException.At(line, "Cannot assign to this expression");
      return new Expr(c =>
      {
        object value = right.Get(c);
        left.Set(c, value);
        return value;
      });
    }

    // Binary operators by precedence, loosest first.
    private static readonly string[][] sLevels =
    {
      new[] { "||" }, new[] { "&&" }, new[] { "==", "!=" }, new[] { "<", "<=", ">", ">=" },
      new[] { "+", "-" }, new[] { "*", "/", "%" }
    };

    private Expr Binary(int level)
    {
      if (level == sLevels.Length)
        return Unary();
      Expr left = Binary(level + 1);
      for (;;)
      {
        string op = Array.Find(sLevels[level], At);
        if (op == null)
          return left;
        int line = Next().Line;
        Expr a = left, b = Binary(level + 1);
        left = new Expr(c => Binder.Apply(op, a, b, c, line));
      }
    }

    private Expr Unary()
    {
      int line = Peek().Line;
      if (Accept("!"))
      {
        Expr e = Unary();
        return new Expr(c => !Binder.IsTrue(e.Get(c)));
      }
      if (Accept("-"))
      {
        Expr e = Unary();
        return new Expr(c => Binder.Arithmetic("-", 0, e.Get(c), line));
      }
      return Postfix();
    }

    private Expr Postfix()
    {
      Expr e = Primary();
      for (;;)
      {
        Expr target = e;
        int line = Peek().Line;
        if (Accept("."))
        {
          string name = ExpectName();
          if (At("("))
          {
            List<Expr> args = Arguments("(", ")");
            e = new Expr(c => Binder.Call(target.Get(c), name, Evaluate(args, c), line));
          }
          else
            e = new Expr(c => Binder.GetMember(target.Get(c), name, line));
        }
        else if (At("["))
        {
          List<Expr> args = Arguments("[", "]");
          e = new Expr(c => Binder.Index(target.Get(c), Evaluate(args, c), line));
        }
        else
          return e;
      }
    }

    private List<Expr> Arguments(string open, string close)
    {
      List<Expr> args = new List<Expr>();
      Expect(open);
      if (Accept(close))
        return args;
      do
        args.Add(Expression());
      while (Accept(","));
      Expect(close);
      return args;
    }

    private static object[] Evaluate(List<Expr> args, ScriptContext c)
    {
      return args.ConvertAll(a => a.Get(c)).ToArray();
    }

    private Expr Primary()
    {
      Token t = Next();
      if (t.Kind == 'n' || t.Kind == 's')
        return new Expr(c => t.Value);
      if (t.Kind == 'i')
      {
        switch (t.Text)
        {
          case "true": return new Expr(c => true);
          case "false": return new Expr(c => false);
          case "null": return new Expr(c => null);
          case "if": case "else": case "foreach": case "in": case "return":
            break;
          default:
            return new Expr(c => c.GetItem(t.Text, t.Line), (c, v) => c.SetItem(t.Text, v));
        }
      }
      else if (t.Text == "(")
      {
        Expr e = Expression();
        Expect(")");
        return e;
      }
      throw ScriptException.At(t.Line, "Unexpected '" + t.Text + "'");
    }

    #endregion
  }
}
