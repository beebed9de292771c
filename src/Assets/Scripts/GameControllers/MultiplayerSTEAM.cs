// The Steam versus: MultiPlayerGC under the name the Steam co-op derives from; it needs nothing more.
public class MultiplayerSTEAM : MultiPlayerGC
{
}
