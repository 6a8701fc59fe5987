/*
 * Enumerations for dialog results, dialog kinds and asynchronous screen-loading progress.
 */
namespace AvatarWordWave.Screens
{
    public enum DlgResult { Cancel, No, Yes, Start, None };

    public enum DialogType { Dialog, Ribbon, Stats ,Tutorial}

    public enum AsyncLoadingState
    {
        NotStarted,
        LoadingScreen,
        Done
    }

}
