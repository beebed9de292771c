/// <summary>
/// Two empty interfaces; neither declares any member that implementers must provide.
/// </summary>
public interface IGameMode
{
}

public interface IGameModeEventsHandler
{
}
