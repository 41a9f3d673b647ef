/*
 * Fixed GUID identifiers, one per aggregate name, parsed from literals when the class is first
 * used.
 */
namespace Yummy.Types;

public static class YummyAggregates
{
    public static Guid YummyUser = Guid.Parse("{7FC87805-D853-4C96-8268-B63547AA232D}");
    public static Guid Pallet = Guid.Parse("{DF850654-EDDF-4C7C-8DD7-D9852C43D4DB}");
    public static Guid Sale = Guid.Parse("{5A7C8545-A1A1-4578-9DDE-C181E22769B7}");
    public static Guid TrayPricing = Guid.Parse("{86962E59-FE6E-4BC6-A6FD-2D0CA400928F}");
}
