namespace Yummy.Client.Sync
{
}
