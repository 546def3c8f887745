/*
 * Holds the data and button state for the level-select menu. A chapter groups its level buttons,
 * and each button toggles its lock, badge and video-ad icons.
 */
using UnityEngine;

public class ChapterHolder : MonoBehaviour {

	public int 			chapterNumber;
	
	public Transform	thisTransform;
	public LevelButton[] 	levels;
	
	public string		chapterName = "Dehavilland Beaver";

}

public class LevelButton : MonoBehaviour {
	
	public int 			levelNumber;
	
	public Transform	thisTransform;
	
	public UILabel		levelText;
	public UISprite		levelBG;
	public UISprite 	lockIcon;
	public UISprite		badgeIcon;
	public UISprite		videoAdIcon;
	
	public UIButton 	levelButton;
	public Collider 	buttonCollider;


	public void UpdateButtons (bool enableLock, bool enableBadge, int badgeType, bool enableVideoIcon) {
		
		levelBG.alpha = 0.85f;

		lockIcon.enabled 	= enableLock;
		badgeIcon.enabled 	= enableBadge;
		// The video-ad icon is hidden on locked levels even when requested.
		videoAdIcon.enabled = enableVideoIcon && !enableLock;

		// badgeType values 1 to 3 choose a badge sprite; any other value keeps the current sprite.
		if (badgeType == 1) {
			badgeIcon.spriteName = "Idealistic";
		}
		else if (badgeType == 2) {
			badgeIcon.spriteName = "Semi-Realistic";
		}
		else if (badgeType == 3) {
			badgeIcon.spriteName = "Realistic";
		}
	}	

	public void ToggleText (bool state) {
		levelText.enabled = state;
	}




}
