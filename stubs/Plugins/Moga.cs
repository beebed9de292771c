// Stand-in for the MOGA gamepad plugin: no MOGA controller is ever connected.
public class MogaController
{
	public static bool connected;
	public static readonly MogaController Instance = new MogaController();
	public bool Pro;
}

public class MogaButtonState
{
}
