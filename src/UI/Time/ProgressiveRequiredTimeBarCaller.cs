namespace Jalmeria.UI.Time
{
    /// <summary>
    /// Parent of a ProgressiveRequiredTimeBar, told when the bar's spend-time animation ends.
    /// </summary>
    public interface ProgressiveRequiredTimeBarCaller
    {
        void SpendTimeAnimationFinished();
    }
}
