namespace SelbeNo
{
    /// <summary>
    /// A form that can switch to a layout for wide screens. While WideMode is true,
    /// Scaling.Scaled(Padding) leaves out the scale factor.
    /// </summary>
    public interface IWideMode
    {
        bool WideMode { get; set; }
    }
}
