namespace QUALAREL_DL
{
    /// <summary>
    /// The folders a data file passes through: CONF:TriggerFolder, InProgressFolder, AchieveFolder
    /// and ErrorFolder.
    /// </summary>
    public enum EnumMoveType
    {
        Inbox,
        InProgress,
        Achieve,
        Error
    }
}
