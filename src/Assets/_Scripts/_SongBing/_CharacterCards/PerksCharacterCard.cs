/*
 * Shows perk upgrade progress on a card: six stars and six perk thumbnails reflect the inherited
 * currentLevel, capped at 6, and the upgrade button shows the next perk and its point cost.
 * UpdateProperties clamps the level and sets the texts, then calls SetStarsAndMaterial, which runs
 * SetStarsLevel before it assigns the thumbnail materials.
 */
using UnityEngine;
public class PerksCharacterCard : CharacterCard
{
	public Renderer star4;
	public Renderer star5;
	public Renderer star6;
	public Renderer[] perkThumbsRenderers;

	/// <summary>
	/// Makes all six stars visible, then gives the first starsLevel stars starFullMaterial and the
	/// rest starEmptyMaterial. For example, 4 gives four full stars and two empty ones. A value
	/// outside 0 to 6 matches no case, so the materials are left as they were.
	/// </summary>
	protected override void SetStarsLevel(int starsLevel)
	{
		star1.gameObject.SetActive(true);
		star2.gameObject.SetActive(true);
		star3.gameObject.SetActive(true);
		star4.gameObject.SetActive(true);
		star5.gameObject.SetActive(true);
		star6.gameObject.SetActive(true);
		switch (starsLevel)
		{
		case 0:
			star1.sharedMaterial = starEmptyMaterial;
			star2.sharedMaterial = starEmptyMaterial;
			star3.sharedMaterial = starEmptyMaterial;
			star4.sharedMaterial = starEmptyMaterial;
			star5.sharedMaterial = starEmptyMaterial;
			star6.sharedMaterial = starEmptyMaterial;
			break;
		case 1:
			star1.sharedMaterial = starFullMaterial;
			star2.sharedMaterial = starEmptyMaterial;
			star3.sharedMaterial = starEmptyMaterial;
			star4.sharedMaterial = starEmptyMaterial;
			star5.sharedMaterial = starEmptyMaterial;
			star6.sharedMaterial = starEmptyMaterial;
			break;
		case 2:
			star1.sharedMaterial = starFullMaterial;
			star2.sharedMaterial = starFullMaterial;
			star3.sharedMaterial = starEmptyMaterial;
			star4.sharedMaterial = starEmptyMaterial;
			star5.sharedMaterial = starEmptyMaterial;
			star6.sharedMaterial = starEmptyMaterial;
			break;
		case 3:
			star1.sharedMaterial = starFullMaterial;
			star2.sharedMaterial = starFullMaterial;
			star3.sharedMaterial = starFullMaterial;
			star4.sharedMaterial = starEmptyMaterial;
			star5.sharedMaterial = starEmptyMaterial;
			star6.sharedMaterial = starEmptyMaterial;
			break;
		case 4:
			star1.sharedMaterial = starFullMaterial;
			star2.sharedMaterial = starFullMaterial;
			star3.sharedMaterial = starFullMaterial;
			star4.sharedMaterial = starFullMaterial;
			star5.sharedMaterial = starEmptyMaterial;
			star6.sharedMaterial = starEmptyMaterial;
			break;
		case 5:
			star1.sharedMaterial = starFullMaterial;
			star2.sharedMaterial = starFullMaterial;
			star3.sharedMaterial = starFullMaterial;
			star4.sharedMaterial = starFullMaterial;
			star5.sharedMaterial = starFullMaterial;
			star6.sharedMaterial = starEmptyMaterial;
			break;
		case 6:
			star1.sharedMaterial = starFullMaterial;
			star2.sharedMaterial = starFullMaterial;
			star3.sharedMaterial = starFullMaterial;
			star4.sharedMaterial = starFullMaterial;
			star5.sharedMaterial = starFullMaterial;
			star6.sharedMaterial = starFullMaterial;
			break;
		}
		// The cost shown comes from currentLevel, not from the starsLevel argument. Once
		// currentLevel reaches the length of pointsRequiredPerLevelUpgrade there is no next cost,
		// so the cost display is hidden instead.
		if (currentLevel < pointsRequiredPerLevelUpgrade.Length)
		{
			int num = pointsRequiredPerLevelUpgrade[currentLevel];
			setSongBingCount(num);
		}
		else
		{
			m_upSongBingNeed.SetActive(false);
		}
	}

	public override int MaxLevel
	{
		get
		{
			return 6;
		}
	}

	/// <summary>
	/// thumbsPerks is read at indices 0 through currentLevel, so at level 6 it needs at least seven
	/// entries. perkThumbsRenderers is written at indices 0 to 5, so it needs at least six.
	/// </summary>
	protected override void SetStarsAndMaterial()
	{
		SetStarsLevel(currentLevel);
		thumbImageZoomedOut.sharedMaterial = GamePlayController.Instance.pauseMenuController.thumbsPerks[currentLevel];
		// Unlocked slots are shifted by one. At level 2, slot 0 gets thumbsPerks[1], slot 1 gets
		// thumbsPerks[2], and slots 2 to 5 get thumbLockedMaterial.
		for (int i = 0; i < currentLevel; i++)
		{
			perkThumbsRenderers[i].sharedMaterial = GamePlayController.Instance.pauseMenuController.thumbsPerks[i + 1];
		}
		for (int j = currentLevel; j < 6; j++)
		{
			perkThumbsRenderers[j].sharedMaterial = thumbLockedMaterial;
		}
	}

	protected override void UpdateProperties()
	{
		// Clamping first keeps every index used below, including the star count and the thumbnail
		// and cost lookups, within 0 to 6.
		currentLevel = Mathf.Clamp(currentLevel, 0, 6);
		if (currentLevel <= 5)
		{
			// The caption names the perk the next purchase unlocks, so level 0 shows PERK_NAME_1.
			// The description line passes the key string built from the current level straight to
			// SetText.
			textLevelZoomedIn.SetText(Language.Instance.GetText("NEXT") + ": " + Language.Instance.GetText("PERK_NAME_" + (currentLevel + 1)));
			textCharacterDescription.SetText("PERK_DESCRIPTION_" + currentLevel);
		}
		else
		{
			// At level 6 there is nothing left to buy, so the upgrade button's whole parent group
			// is hidden.
			buttonUpgrade.transform.parent.gameObject.SetActive(false);
		}
		SetStarsAndMaterial();
		if (currentLevel > 5 && buttonUpgrade != null)
		{
			buttonUpgrade.gameObject.SetActive(false);
			StartCoroutine(DeactivateUpgradeButtonsBoundariesDelayed());
		}
		else if (buttonUpgrade != null)
		{
			// The price is indexed by the current level, so pointsRequiredPerLevelUpgrade needs an
			// entry for every level from 0 to 5.
			buttonUpgrade.buttonText.SetText(Language.Instance.GetText("PURCHASE") + "\n" + pointsRequiredPerLevelUpgrade[currentLevel] + " " + Language.Instance.GetText("POINTS"));
		}
	}
}
