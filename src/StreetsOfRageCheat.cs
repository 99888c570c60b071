/// <summary>
/// A Cheat subclass with an empty body, so all its behaviour comes from Cheat.
/// </summary>
public class StreetsOfRageCheat : Cheat
{

}
