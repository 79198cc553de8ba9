namespace Jalmeria.UI
{
    /// <summary>
    /// A row of the left column of a required-material list (name or bars), highlighted while its
    /// material selector on the right is hovered.
    /// </summary>
    public interface RequiredMaterialListLeftColumnElement
    {
        void SetSelected(bool selected);
    }
}
