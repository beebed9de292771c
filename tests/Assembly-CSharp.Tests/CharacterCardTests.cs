using System;
using UnityEngine;
using Xunit;

// The character cards of the pause menu's upgrade screen, in the GamePlay scene. A card's object is named after
// its upgrade (the timer is kept under that name).
public partial class CharacterTests
{
	// the upgrade menu opened from the start screen, past the first-run guide to the extra life's card
	CharacterCard Card(PlayerType.CharacterType type)
	{
		gc = GamePlayScene.Boot(2);
		// With the guide state cleared, the upgrade button below leads to the cards and not to the
		// first-run guide.
		ToolsFun.GetInstance().SetGuideLifeState(0);
		gc.pauseMenuController.buttonLevelUpCharacters.ButtonClicked();
		// The menu opens one frame after the click, so the cards are read only after this step.
		Engine.Step();
		return gc.pauseMenuController.characterUpgradeMenus[(int)type];
	}

	[Fact]
	public void ALockedCardShowsItsLockAndTellsWhenClicked()
	{
		CharacterCard card = Card(PlayerType.CharacterType.Zombie);
		// The test only means something if the Zombie is still locked, so the muffins saved must
		// fall short of its price.
		Assert.True(gc.PrefKeeper.MuffinCount < card.muffinsRequiredToUnlock);
		object told = null;
		card.clickedWhenLocked += (sender, args) => told = sender;

		card.buttonSlot.ButtonClicked();
		// The card stays zoomed out because a locked card raises its event instead of zooming in.
		Engine.Run(5);

		Assert.Same(card.thumbLockedMaterial, card.thumbImageZoomedOut.sharedMaterial);
		Assert.False(card.star1.gameObject.activeSelf);
		Assert.Same(card, told);
		Assert.Equal(CharacterCard.UpgradeMenuState.ZoomedOut, card.CurrentState);
	}

	[Fact]
	public void UpgradingSpendsItsPointsAndStartsTheTimedUpgradeWhichSavesTheLevelWhenDone()
	{
		CharacterCard card = Card(PlayerType.CharacterType.Gnome);
		ToolsFun tools = ToolsFun.GetInstance();
		// a click on the card zooms it in, with its upgrade button
		Click(card.buttonSlot);
		Engine.Run(60);
		Assert.Equal(CharacterCard.UpgradeMenuState.ZoomedIn, card.CurrentState);

		// With no points the upgrade does nothing but raise the points tip.
		tools.SetSongBing(0);
		Click(card.buttonUpgrade);
		Assert.Equal(0, tools.GetSongBing());
		Assert.Equal(0, tools.GetCurrentLevelUpState(card.name));
		Assert.True(gc.pauseMenuController.ShowSongBingTipEnable);
		// The tip flag is cleared so the next click's tip is not mistaken for this one's.
		gc.pauseMenuController.ShowSongBingTipEnable = false;

		tools.SetSongBing(5);
		Click(card.buttonUpgrade);
		// Starting the upgrade costs one point, so 5 becomes 4.
		Assert.Equal(4, tools.GetSongBing());
		Assert.Equal(1, tools.GetCurrentLevelUpState(card.name));
		// The timer may have run up to ten seconds of its hour before the text is read.
		Assert.Matches("^(1:00:00|0:59:5[0-9])$", card.m_levelUpTimeText.text);

		// the hour has passed
		tools.SetAddSecondNewTime(card.name, -3601);
		// Seventy frames give the card time to see that its time is up.
		Engine.Run(70);
		Assert.Equal(1, card.CurrentLevel);
		Assert.Equal(0, tools.GetCurrentLevelUpState(card.name));
		Assert.Equal(1, gc.PrefKeeper.GetValueCSPM("Gnome", 0));
		// The text now shows the next level's wait, which is three hours here.
		Assert.Equal("3:00:00", card.m_levelUpTimeText.text);
	}

	[Fact]
	public void SpeedingUpAnUpgradeCostsTenPointsAndNeedsThem()
	{
		CharacterCard card = Card(PlayerType.CharacterType.Mage);
		ToolsFun tools = ToolsFun.GetInstance();
		tools.SetSongBing(2);
		card.buttonUpgrade.ButtonClicked();
		Assert.Equal(1, tools.GetCurrentLevelUpState(card.name));

		// a click on the card in its upgrade offers the speed-up
		card.buttonSlot.ButtonClicked();
		Assert.True(card.m_levelUpTipObj.activeSelf);
		// The speed-up costs 10 points, so 9 is not enough: the shop tip opens and the level stays
		// at 0.
		gc.PrefKeeper.SetValueCS("L.U.P.", 9);
		card.m_buttonLevelUpOk.ButtonClicked();
		Assert.Equal(0, card.CurrentLevel);
		Assert.True(card.m_shopTipObj.activeSelf);
		card.m_buttonShopTipCancel.ButtonClicked();

		gc.PrefKeeper.SetValueCS("L.U.P.", 12);
		card.m_buttonLevelUpOk.ButtonClicked();
		Assert.Equal(1, card.CurrentLevel);
		// These points are separate from the upgrade's: 12 minus the 10 it costs leaves 2.
		Assert.Equal(2, tools.GetPointCount());
		Assert.Equal(1, gc.PrefKeeper.GetValueCSPM("Mage", 0));
		Assert.False(card.m_levelUpTipObj.activeSelf);
	}
}
