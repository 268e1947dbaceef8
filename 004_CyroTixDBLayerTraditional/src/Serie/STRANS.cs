namespace CyroTix.DBLayer.Traditional.Serie
{
    /// <summary>
    /// Field ids of a movement (trans) that a periodic update reads; the same numbers as the
    /// matching FKenns members.
    /// </summary>
    public enum STRANS
    {
        I_TRANSID = 6,
        I_TRANSKIND = 23,
        D_TRANSDATE = 138,
        I_SERIEDEF = 2347,
        D_CALCDATE = 2349,
        C_SERIEGUID = 19999
    }
}
