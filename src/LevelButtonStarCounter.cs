/*
 * Fills in a level button's stars. It finds the child named Potential followed by the star
 * potential, activates it, and moves that child's first stars up to this object. Each star's
 * sprite comes from the buttonstars sheet and is chosen by lock state, rating, style and world.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelButtonStarCounter : MonoBehaviour {

    public void SetStars(int aStarPotential, int aStarRating, WorldsEnum aWorld, bool aButtonLocked, LevelStylesEnum aLevelStyle) {
        
        Sprite[] lButtonSprites = Resources.LoadAll<Sprite>("buttonstars");
        GameObject lRootParent = null;
        
        string lParentName = "Potential" + aStarPotential.ToString();
        foreach (Transform child in gameObject.transform) {
            if (child.name == lParentName) {
                lRootParent = child.gameObject;
                break;
            }
        }

        // If no child has that name, lRootParent stays null and this line throws.
        lRootParent.SetActive(true);
        
        // Children are copied to a list first because the loops below reparent them, which would
        // disturb iterating the transform directly.
        List<GameObject> lStars = new List<GameObject>();
        foreach (Transform child in lRootParent.gameObject.transform) {
            lStars.Add(child.gameObject);
        }

        if (aButtonLocked) {
            for (int i = 0; i < aStarPotential; i++) {
                int lSpriteId = 0;

				if (aLevelStyle == LevelStylesEnum.turbo) {
					lSpriteId = 1; 
				}
                
                lStars[i].GetComponent<Image>().sprite = lButtonSprites[lSpriteId];
                lStars[i].transform.SetParent(gameObject.transform, false);
            }
        } else {
            for (int i = 0; i < aStarPotential; i++) {
                int lSpriteId = 0;

                if (i < aStarRating) { // the number of filled star we have
                    lSpriteId = 3; 
                } else {
					if (aLevelStyle == LevelStylesEnum.turbo) {
						lSpriteId = 2; 
					} else {
 	                   // For example, potential 3, rating 1 and non-turbo world value 2 give
 	                   // sprites 3, 6, 6.
 	                   lSpriteId = (int)aWorld + 4; // get sprite based on world type
					}
                }
                
                lStars[i].GetComponent<Image>().sprite = lButtonSprites[lSpriteId];
                lStars[i].transform.SetParent(gameObject.transform, false);
            }
        }
    }
}
