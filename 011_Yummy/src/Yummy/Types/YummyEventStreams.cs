/*
 * Fixed numbers for event streams; all are distinct, and declared order is not numeric order.
 */
namespace Yummy.Types
{
  public static class YummyEventStreams
  {
    /// <summary>
    /// These are const, so their values are copied into callers at compile time; changing one needs
    /// those callers rebuilt.
    /// </summary>
    public const int App = 5;
    public const int User = 7;
    public const int Employee = 10;
    public const int Contractor = 20;
    public const int Work = 30;
    public const int Picking = 40;
    public const int Packing = 50;
    public const int Sales = 60;
    public const int Payroll = 90;
    public const int PunnetIssue = 53;
    public const int Weather = 56;
    public const int Equipment = 92;
    public const int PunnetTray = 101;
    public const int Cultivar = 102;
    public const int Grade = 103;
    public const int Size = 104;
    public const int Agronomy = 105;
    public const int QuabeTo = 900;
  }
}
