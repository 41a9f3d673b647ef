/*
 * Empty request type carried by ShedPalletsViewModel's StartNewBuild stream.
 */
namespace ZensaRix.Shed;

public class StartPalletBuildCommand
{
}
