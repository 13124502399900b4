/// <summary>
/// A button that HandleButtons, Rotate and Bossfight read.
/// </summary>
public interface IButton
{
    bool buttonPressed { get; set; }
}
