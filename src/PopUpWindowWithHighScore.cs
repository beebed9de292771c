/*
 * Window that also shows a star count through its LevelStars component, and logs an error when
 * none is assigned.
 */
using UnityEngine;

public class PopUpWindowWithHighScore : PopUpWindow
{
	public LevelStars levelStars;

	public void SetStars(int starsToSet)
	{
		if(levelStars)
			levelStars.SetStarsCount(starsToSet);
		else
			DebugMuffin.LogError("missing component: LevelStars");
	}

	
	public void setTitleCSize()
	{
	}


}
