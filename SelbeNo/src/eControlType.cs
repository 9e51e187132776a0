namespace SelbeNo
{
    /// <summary>
    /// The kind of control a ControlChain entry is.
    /// </summary>
    public enum eControlType
    {
        Other = 0,
        TextBox,
        Button,
        CheckBox,
        RadioButton,
        DateTimePicker
    }
}
