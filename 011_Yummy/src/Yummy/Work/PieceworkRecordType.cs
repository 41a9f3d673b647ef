/*
 * Piecework record kinds; Standard is 0, so it is the default.
 */
using System.Data.Common;
using Yummy.Employees;
using Yummy.Types;

namespace Yummy.Work;


public enum PieceworkRecordType
{
  Standard = 0,
  RowDependent = 1
}
