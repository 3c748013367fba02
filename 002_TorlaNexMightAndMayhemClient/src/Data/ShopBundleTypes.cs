/*
 * Shop bundles numbered from StarterPack (0) up to BeastPack (8).
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum ShopBundleTypes
    {
        StarterPack,
        RatPack,
        MasterPack,
        WolfPack,
        RoboPack,
        OrcPack,
        DragonPack,
        VoidPack,
        BeastPack
    }
}
