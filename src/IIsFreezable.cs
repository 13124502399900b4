/// <summary>
/// Anything the time-freeze weapon can stop: timeStopFloat is 1 in normal time and 0 while frozen,
/// timeFreezerRadius is how far the field grows around it.
/// </summary>
public interface IIsFreezable
{
    float timeStopFloat { get; set; }
    float timeFreezerRadius { get; set; }
}
