namespace IXVEVO.ImageAssistant.ImagePal
{
    /// <summary>
    /// The result of comparing one item of the target configuration with the reference. The
    /// values are stored as int in the result tables.
    /// </summary>
    public enum CompareResultType
    {
        None,
        NotCompared,
        BothSame,
        BothDiff,
        OnlyInBase,
        OnlyInTarget,
        OutOfDate,
        Warning,
        YellowBang,
        RedX,
        GrayBang,
        FromKnowledgeBase,
        BaseNotFound,
        InBaseOnly,
        InTargetOnly,
        NotInBaseLine,
        NotInIncomingData,
        NotInstalled,
        Remediable,
        RefOld,
        Same,
        Upgrade,
        Downgrade,
        DowngradeAndIndeterminate,
        /// <summary>
        /// A device with no driver on the target; counted with the yellow-bang results.
        /// </summary>
        Missing = YellowBang,
    }
}
