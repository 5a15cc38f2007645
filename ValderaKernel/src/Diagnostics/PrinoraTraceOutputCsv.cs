/*
 * Builds a text trace of nested calls with a stack of StringBuilders. Push opens a buffer for a
 * nested scope, FlushData puts a formatted call line at the top of the current buffer, Pop appends
 * the finished buffer to its parent, and Save writes the top buffer as UTF-8. The constructor
 * pushes a root buffer so that Peek has a buffer before the first Push.
 */
#region Using Clauses
using System.Collections;
using System.Text;

using Valdera.Kernel.Core;
using Valdera.Kernel.IO;
#endregion

namespace Valdera.Kernel.Diagnostics
{
  internal class PrinoraTraceOutputCsv : PrinoraTraceOutput
  {
    /// <summary>
    /// Top of the stack is the buffer that FlushData writes to; the bottom one is the root created
    /// by the constructor.
    /// </summary>
    private System.Collections.Generic.Stack<StringBuilder> _outputBuilder = new System.Collections.Generic.Stack<StringBuilder>();
    /// <summary>
    /// Counts consecutive Pops since the last Push. Every second one adds an empty line to the
    /// parent.
    /// </summary>
    private int _popCount = 0;
    private string _sep = "    ";

    public PrinoraTraceOutputCsv(string sep)
    {
      _sep = sep;
      Push("root");
      _getCurrentBuilder().AppendLine("Root");
    }

    public void Save(string filePath)
    {
      VallaraFile.SaveText(filePath, _getCurrentBuilder().ToString(), Encoding.UTF8);
    }
    public void Push(string category)
    {
      StringBuilder builder = new StringBuilder();
      _outputBuilder.Push(builder);
      _popCount = 0;
    }
    public void Pop()
    {
      StringBuilder builder = _outputBuilder.Pop();
      _getCurrentBuilder().Append(builder.ToString());
      // Two Pops in a row with no Push between them end with a line break, which separates sibling
      // groups.
      _popCount++;
      if (_popCount >= 2)
      {
        _getCurrentBuilder().AppendLine();
        _popCount = 0;
      }
    }
    private StringBuilder _getCurrentBuilder()
    {
      return _outputBuilder.Peek();
    }

    /// <summary>
    /// Writes level separators, then category.method(args) and the return value, then 15 - level
    /// separators. It then writes level + 1 separators, the elapsed time rounded to 2 decimals, and
    /// 15 - level separators again. For level 2 that is 2, 13, 3 and 13 separators. Above level 15
    /// the padding loops do not run.
    /// </summary>
    public void FlushData(int level, string category, string methodName, object[] argVals, object retValue, VallaraSystemTimer timer)
    {
      StringBuilder siteBuilder = _getCurrentBuilder();
      string ch = "";
      for (int i = 0; i < level; i++)
        ch = ch + _sep;
      ch += category + "." + methodName + "(";
      if (argVals != null)
      {
        for (int i = 0; i < argVals.Length; i++)
        {
          if (i > 0)
            ch += ", " + argVals[i];
          else
            ch += argVals[i];
        }
      }
      ch += ") = Résultat(";
      ch += retValue;
      ch += ")";
      for (int i = 0; i < (15 - level); i++)
        ch += _sep;
      for (int i = 0; i < level; i++)
        ch = ch + _sep;
      ch = ch + _sep + VallaraDouble.Round(timer.EllapseTime, 2);
      for (int i = 0; i < (15 - level); i++)
        ch = ch + _sep;
      // Inserting at index 0 puts later calls above earlier ones in the same buffer.
      siteBuilder.Insert(0, "\n" + ch);
    }
  }

  public class PrinoraTraceArgumentAttribute : Valdera.Kernel.Diagnostics.PrinoraTraceParamAttribute
  {
    #region Constructors

    public PrinoraTraceArgumentAttribute(PrinoraTraceParamTypeEnum paramType, string arg) : base(paramType, arg) { }

    #endregion
  }
}
