namespace SylaLia.V2.Views.Fabs
{
    /// <summary>
    /// What makes a fab active: only Activate calls, its command's CanExecute, or both.
    /// </summary>
    public enum FabActivationType
    {
        Manual,
        CommandCanExecute,
        Combined
    }

    public enum FabPosition
    {
        Left,
        Right
    }
}
