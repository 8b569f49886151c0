// Stand-in for the ScriptNET engine, which no package registry here serves. See Script.cs.
//
// Operators, and member, method and indexer access on .NET objects by reflection.
using System;
using System.Globalization;
using System.Reflection;
using ScriptNET.Runtime;

namespace ScriptNET
{
  internal static class Binder
  {
    private const BindingFlags PUBLIC_INSTANCE = BindingFlags.Public | BindingFlags.Instance;

    #region operators

    internal static bool IsTrue(object value)
    {
      return value is bool ? (bool)value : value != null;
    }

    internal static object Apply(string op, Expr a, Expr b, ScriptContext c, int line)
    {
      if (op == "&&")
        return IsTrue(a.Get(c)) && IsTrue(b.Get(c));
      if (op == "||")
        return IsTrue(a.Get(c)) || IsTrue(b.Get(c));
      object x = a.Get(c), y = b.Get(c);
      switch (op)
      {
        case "==": return AreEqual(x, y);
        case "!=": return !AreEqual(x, y);
        case "<": return Compare(x, y, line) < 0;
        case "<=": return Compare(x, y, line) <= 0;
        case ">": return Compare(x, y, line) > 0;
        case ">=": return Compare(x, y, line) >= 0;
        default: return Arithmetic(op, x, y, line);
      }
    }

    private static bool IsInteger(object v)
    {
      return v is int || v is long || v is short || v is byte || v is sbyte || v is ushort || v is uint;
    }

    private static bool IsNumber(object v)
    {
      return IsInteger(v) || v is double || v is float || v is decimal;
    }

    private static bool AreEqual(object x, object y)
    {
      if (x == null || y == null)
        return x == y;
      if (IsNumber(x) && IsNumber(y))
        return Convert.ToDouble(x) == Convert.ToDouble(y);
      return x.Equals(y);
    }

    private static int Compare(object x, object y, int line)
    {
      if (IsNumber(x) && IsNumber(y))
        return Convert.ToDouble(x).CompareTo(Convert.ToDouble(y));
      if (x is string && y is string)
        return string.CompareOrdinal((string)x, (string)y);
      if (x is IComparable && y != null && x.GetType() == y.GetType())
        return ((IComparable)x).CompareTo(y);
      throw ScriptException.At(line, "Cannot compare these values");
    }

    /// <summary>
    /// + joins text when either side is a string. Two integers give an integer (long if either
    /// is long), anything else numeric gives a double.
    /// </summary>
    internal static object Arithmetic(string op, object x, object y, int line)
    {
      if (op == "+" && (x is string || y is string))
        return Convert.ToString(x, CultureInfo.InvariantCulture) + Convert.ToString(y, CultureInfo.InvariantCulture);
      if (!IsNumber(x) || !IsNumber(y))
        throw ScriptException.At(line, "Operator " + op + " needs numbers");
      if (IsInteger(x) && IsInteger(y))
      {
        long a = Convert.ToInt64(x), b = Convert.ToInt64(y);
        if ((op == "/" || op == "%") && b == 0)
          throw ScriptException.At(line, "Division by zero");
        long r = op == "+" ? a + b : op == "-" ? a - b : op == "*" ? a * b : op == "/" ? a / b : a % b;
        return x is long || y is long ? (object)r : (int)r;
      }
      double d = Convert.ToDouble(x), e = Convert.ToDouble(y);
      return op == "+" ? d + e : op == "-" ? d - e : op == "*" ? d * e : op == "/" ? d / e : d % e;
    }

    #endregion

    #region reflection

    /// <summary>
    /// How well a value fits a parameter type: 3 exact, 2 assignable, 1 converted, -1 not at all.
    /// </summary>
    private static int Fit(object value, Type type, out object converted)
    {
      converted = value;
      if (value == null)
        return !type.IsValueType || Nullable.GetUnderlyingType(type) != null ? 2 : -1;
      if (value.GetType() == type)
        return 3;
      if (type.IsInstanceOfType(value))
        return 2;
      if (value is IConvertible && (type.IsPrimitive || type == typeof(decimal) || type == typeof(string)))
      {
        try
        {
          converted = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
          return 1;
        }
        catch (Exception)
        {
        }
      }
      return -1;
    }

    /// <summary>
    /// Sum of the fits of all arguments, or -1 when the count differs or one does not fit.
    /// </summary>
    private static int Fit(ParameterInfo[] ps, object[] args, out object[] converted)
    {
      converted = new object[args.Length];
      if (ps.Length != args.Length)
        return -1;
      int total = 0;
      for (int i = 0; i < args.Length; i++)
      {
        int fit = Fit(args[i], ps[i].ParameterType, out converted[i]);
        if (fit < 0)
          return -1;
        total += fit;
      }
      return total;
    }

    private static object Invoke(Func<object> call, int line)
    {
      try
      {
        return call();
      }
      catch (Exception ex) when (!(ex is ScriptException))
      {
        Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
        throw new ScriptException(string.Format("Line {0}: {1}", line, inner.Message), inner);
      }
    }

    private static void CheckTarget(object target, string what, int line)
    {
      if (target == null)
        throw ScriptException.At(line, "Cannot use " + what + " on null");
    }

    internal static object Call(object target, string name, object[] args, int line)
    {
      CheckTarget(target, name, line);
      MethodInfo best = null;
      object[] bestArgs = null;
      int bestFit = -1;
      foreach (MethodInfo m in target.GetType().GetMethods(PUBLIC_INSTANCE))
      {
        object[] converted;
        if (m.Name != name)
          continue;
        int fit = Fit(m.GetParameters(), args, out converted);
        if (fit > bestFit)
        {
          best = m;
          bestArgs = converted;
          bestFit = fit;
        }
      }
      if (best == null)
        throw ScriptException.At(line, "Unknown method " + target.GetType().Name + "." + name + " with " + args.Length + " argument(s)");
      return Invoke(() => best.Invoke(target, bestArgs), line);
    }

    internal static object GetMember(object target, string name, int line)
    {
      CheckTarget(target, name, line);
      PropertyInfo p = FindProperty(target, name);
      if (p != null)
        return Invoke(() => p.GetValue(target, null), line);
      FieldInfo f = target.GetType().GetField(name, PUBLIC_INSTANCE);
      if (f != null)
        return f.GetValue(target);
      throw ScriptException.At(line, "Unknown member " + target.GetType().Name + "." + name);
    }

    private static PropertyInfo FindProperty(object target, string name)
    {
      foreach (PropertyInfo p in target.GetType().GetProperties(PUBLIC_INSTANCE))
      {
        if (p.Name == name && p.GetIndexParameters().Length == 0)
          return p;
      }
      return null;
    }

    /// <summary>
    /// Reads target[args]: arrays by position, anything else through its best fitting indexer
    /// (lists, dictionaries, strings, records).
    /// </summary>
    internal static object Index(object target, object[] args, int line)
    {
      CheckTarget(target, "[]", line);
      Array array = target as Array;
      if (array != null)
      {
        int[] at = Array.ConvertAll(args, a => Convert.ToInt32(a));
        return Invoke(() => array.GetValue(at), line);
      }
      PropertyInfo best = null;
      object[] bestArgs = null;
      int bestFit = -1;
      foreach (PropertyInfo p in target.GetType().GetProperties(PUBLIC_INSTANCE))
      {
        object[] converted;
        int fit = Fit(p.GetIndexParameters(), args, out converted);
        if (args.Length > 0 && fit > bestFit && p.CanRead)
        {
          best = p;
          bestArgs = converted;
          bestFit = fit;
        }
      }
      if (best == null)
        throw ScriptException.At(line, target.GetType().Name + " has no indexer for these arguments");
      return Invoke(() => best.GetValue(target, bestArgs), line);
    }

    #endregion
  }
}
