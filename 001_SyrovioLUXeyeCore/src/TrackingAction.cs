namespace Syrovio.LUXeye.Core
{
    /// <summary>
    /// Names of tracked actions, reported as the method name.
    /// </summary>
    public enum TrackingAction
    {
        SetProperty,
        ApplyProfileAsync,
        StartAutoCalibrationAsync,
        LoadParametersAsync,
        OnCloseSaveAsPresetConfiguration
    }
}
