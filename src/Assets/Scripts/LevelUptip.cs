using UnityEngine;

// The "speed up the upgrade" tip of a character card: remembers which card opened it.
public class LevelUptip : MonoBehaviour {
	private string curLevelUpObjName;

	public void SetCurLevelUpObjName(string objName) {
		curLevelUpObjName = objName;
	}
}
