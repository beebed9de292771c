/*
 * Shows one selectable character's card. On enable it reads the character's saved level and unlock
 * state, then sets the thumbnail material and up to three star renderers to match. Clicking the
 * upgrade button switches the active role to this character, unless the character is locked or a
 * guide state blocks it. Start and OnEnable both unsubscribe before subscribing, so the click
 * handler stays attached only once.
 */
using UnityEngine;

public class SetStarCout : MonoBehaviour
{
	public Renderer star1;
	public Renderer star2;
	public Renderer star3;
	public Button buttonUpgrade;
	public Material starFullMaterial;
	public Material starEmptyMaterial;
	public Material thumbLockedMaterial;
	public Material characterMaterial;
	 public GameObject m_dianmingGuide;
	 
	protected int currentLevel;
	int maxLevel;
	public PlayerType.CharacterType playerType;
	public Renderer thumbImageZoomedOut;	
	public int muffinsRequiredToUnlock;
	public int requiredPlayerLevelToUnlock = 1;
	private CharacterStatus characterStatus;
	
	public int CurrentLevel {

				get { return currentLevel; }
		}
	
	protected enum CharacterStatus
	{
		Locked,
		Unlocked
	}
	
	/// <summary>
	/// Level 0 hides all three stars. Levels 1 to 3 fill that many stars from the left and show the
	/// rest empty. Any other value changes nothing. Stars are not reactivated here, so callers must
	/// SetActive them before passing a nonzero level.
	/// </summary>
	protected void SetStarsLevel(int starsLevel)
	{
		switch (starsLevel)
		{
			case 0:
				star1.gameObject.SetActive(false);
				star2.gameObject.SetActive(false);
				star3.gameObject.SetActive(false);
			break;
			
			case 1:
				star1.sharedMaterial = starFullMaterial;
				star2.sharedMaterial = starEmptyMaterial;
				star3.sharedMaterial = starEmptyMaterial;
			break;
			
			case 2:
				star1.sharedMaterial = starFullMaterial;
				star2.sharedMaterial = starFullMaterial;
			star3.sharedMaterial = starEmptyMaterial;
			break;
			
			case 3:
				star1.sharedMaterial = starFullMaterial;
				star2.sharedMaterial = starFullMaterial;
		star3.sharedMaterial = starFullMaterial;
			break;
			
			default:
				break;				
		}
	}
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start ()
	{	      
		buttonUpgrade.clicked -= OnButtonUpgradeClicked;
		buttonUpgrade.clicked += OnButtonUpgradeClicked;
	}
	
	// im here to provide feed back to the player on selecting a character
	void OnEnable()
	{
		// The saved level is keyed by the character type's name and defaults to 0 when nothing is
		// stored.
		currentLevel = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>(playerType.ToString(),0);
		
		bool bUnlock = ToolsFun.GetInstance ().GetPlayerUnLock (playerType);
		if (bUnlock)
		{
			characterStatus = CharacterStatus.Unlocked;
			buttonUpgrade.m_enabled = true;
			buttonUpgrade.clicked -= OnButtonUpgradeClicked;
			buttonUpgrade.clicked += OnButtonUpgradeClicked;
        }
		else
		{
			characterStatus = CharacterStatus.Locked;
		}
		
         if (characterStatus == CharacterStatus.Locked && buttonUpgrade != null)
            buttonUpgrade.m_enabled = false;
            
	    SetStarsAndMaterial ();
	}
	
	protected virtual void SetStarsAndMaterial()
	{
		if(characterStatus == CharacterStatus.Locked)
		{
			thumbImageZoomedOut.sharedMaterial = thumbLockedMaterial;
			SetStarsLevel(0);
		}
		else
		{
		    thumbImageZoomedOut.sharedMaterial = characterMaterial;
		    star1.gameObject.SetActive(true);
		    star2.gameObject.SetActive(true);
		    star3.gameObject.SetActive(true);
		    // The saved level is shown offset by one: a saved 0 gives one full star and a saved 2
		    // gives three. A saved 3 or more reaches the default case and leaves the previous
		    // materials.
		    SetStarsLevel(currentLevel + 1);
		}
	}
	
	protected void OnButtonUpgradeClicked(object sender, System.EventArgs args)
	{
		// Locked characters ignore clicks, even if the button raises the event.
		if (characterStatus == CharacterStatus.Locked)
		{
			return;
		}
		//main route 
		if(m_dianmingGuide)
	   {
	        // When a guide object is assigned, the click hides it, sets guide item 0 to state 0
	        // and saves player data, then goes on to switch roles.
	        m_dianmingGuide.SetActive(false);
	        ToolsFun.GetInstance().SetGuideItemState(0,0);
            ToolsFun.GetInstance ().SavePlayerData ();
	   }
	   else
	   {
	        // With no guide object, a stored state of 1 for guide item 0 stops the role change.
	        int bInit = ToolsFun.GetInstance().GetGuideItemState(0);
	        if(bInit == 1)
	        {
	            return;
	        }
		}
		GamePlayController.Instance.ChangeRoleByType(playerType);
	}
	public void showTip()
	{
	    
	}
}
