/*
 * Builds Resources paths under CharacterThumbs from a character type and loads textures, or loads
 * textures and audio clips by a given path, giving null when nothing is found.
 */
using UnityEngine;
	
public class ResourceLoader {
	public static Texture LoadCharacterTexture(PlayerType.CharacterType characterType, bool sketchImage) {
		
		// The enum value is written by its name, so a value named X gives
		// "CharacterThumbs/X_sketch" when sketchImage is true and "CharacterThumbs/X_color"
		// otherwise.
		string textureName = 
		"CharacterThumbs/"
		+ characterType
		+ "_";

		if (sketchImage){
			textureName += "sketch";
		}
		else{
			textureName += "color";
		}
		
		UnityEngine.Object actorTexture = Resources.Load(textureName, typeof(Texture));
	
		if (actorTexture != null) {
			return (Texture) actorTexture;
		} else {
			return null;
		}
	}

	public static Texture LoadLvlUpCharacterThumbSketch(PlayerType.CharacterType characterType) {
		// A value named X gives "CharacterThumbs/Thumb_X_Sketch", with a capital S unlike the
		// suffix used above.
		string textureName =
		"CharacterThumbs/"
		+ "Thumb_"
		+ characterType
		+ "_Sketch";
		
		UnityEngine.Object actorTexture = Resources.Load(textureName, typeof(Texture));
		
		if (actorTexture != null) {
			return (Texture) actorTexture;
		} else {
			return null;
		}
	}
	
	public static Texture LoadTexture(string textureName) {
		return (Texture) Resources.Load(textureName, typeof(Texture));
	}
	
	public static AudioClip LoadAudioClip(string audioClip) {
		return (AudioClip) Resources.Load(audioClip, typeof(AudioClip));
	}
}
