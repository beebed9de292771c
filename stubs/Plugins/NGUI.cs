// Stand-in for the NGUI components (a Unity UI plugin) that the menus use: plain components holding what is set on them.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject selectedObject;
	public KeyCode submitKey0;
	public KeyCode submitKey1;
	public string horizontalAxisName;
	public string verticalAxisName;
}

public class UIKeyNavigation : MonoBehaviour
{
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}

public class UILabel : MonoBehaviour
{
	public string text;
}
