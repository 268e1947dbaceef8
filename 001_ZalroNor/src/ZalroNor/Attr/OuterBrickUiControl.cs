namespace ZalroNor.Attr
{
    /// <summary>
    /// outer brick control type
    /// </summary>
    public enum OuterBrickUiControl
    {
        /// <summary>
        /// NotSet is 0, the default value of an unassigned field, so a brick with no outer control
        /// reads as NotSet. The other members follow as 1, 2 and 3.
        /// </summary>
        NotSet = 0,
        /// <summary>
        /// used for outer Switch brick in evalgraph
        /// </summary> 
        EvalGraphElementSwitch,
        /// <summary>
        /// used for outer Let brick in evalgraph
        /// </summary>
        EvalGraphElementLet,
        /// <summary>
        /// used for outer Sequence brick in evalgraph
        /// </summary>
        EvalGraphElementSequence
    }
}
