/*
 * Visual settings; member order sets VisualEffectsPerformanceManager's entry list order, where
 * cases exist.
 */
namespace PerformanceManager.Enums
{
    public enum VisualEffectsPerformanceEnum
    {
        SmoothTaskbar,
        MinMaximizingAnimation,
        MouseCursorShadow,
        MovingContent,
        Aero,
        WindowsDesign,
        DesignProfile,
    }
}
