/*
 * Server kinds with implicit values, so DeprecatedProduction is 4, Production is 5, and Alpha is
 * 12.
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum ServerTypes
    {
        Local = 0,
        PC,
        Test,
        QA,
        DeprecatedProduction,
        Production,
        Steam,
        BattleServerSim,
        Development,
        InstanceServer,
        CPR,
        PRD_GOOG,
        Alpha,
    }
}
