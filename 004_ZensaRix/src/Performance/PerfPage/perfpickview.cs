namespace ZensaRix.Performance.PerfPage
{
}
